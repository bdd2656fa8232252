using System.Collections;
using System.Threading;
using System.Runtime.CompilerServices;

/// <summary>	 
/// This is a standard thread-safe sychronizer. 
/// The underlying data structure is an ArrayList
/// </summary>
public class BlockingQueue
{
	ArrayList queue ;
	/// <summary>
	/// Initialize the array list
	/// </summary>
	public BlockingQueue(){
		queue = new ArrayList();
	}
	/// <summary>
	/// Push an object to the queue, sorted by order of addition
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public void  Enqueue( object o )
	{
		ValidationException.RequireNonNull( new object[] { o } );
		queue.Add( o );
		Monitor.Pulse(this);
	}
	/// <summary>
	/// pull function - fetch an object at the head of the queue
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public object Dequeue()  {
    
		while ( queue.Count == 0 ) {
			Monitor.Wait(this);
		}
		object o = queue[ 0];
		queue.RemoveAt( 0);
		if ( queue.Count == 0 ) {
			Monitor.Pulse(this);
		}
		return o; 
	} 
	/// <summary>
	/// removes the specified object from the queue
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public void Remove( object o )
	{
		ValidationException.RequireNonNull( new object[] { o } );
		queue.Remove( o );
	}

	/// <summary>
	/// Provides an enumerator to iterate through the contents of the queue
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public IEnumerator GetItems( )
	{
		return queue.GetEnumerator();
	}
	/// <summary>
	/// empties the contents of the queue
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public void Clear( )
	{
		queue.Clear();
	}
}
