/*
 * Runs delegates one at a time on a background thread that the constructor starts. BeginInvoke
 * wraps each call in a PendingInvocation and, when called from any other thread, queues it for
 * ProcessQueue to run in order. EndInvoke waits on that invocation's handle, then returns its
 * result or throws what the delegate threw. Dispose ends the thread.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Threading;

public class ThreadInvoker: ISynchronizeInvoke, IDisposable
{
	BlockingQueue					queue			= new BlockingQueue();
	
	Thread 					thread;
	
	// set by Dispose: an interrupt that a running delegate took still ends the queue's thread
	volatile bool			disposed		= false;
	
	public ThreadInvoker(): this(StringDecoder.Decode(""))
	{
	}
	
	public ThreadInvoker(string channelName)
	{        
		object[] required	=	new object[1] {channelName};
		
		ValidationException.RequireNonNull(required);

		thread = new Thread(new ThreadStart(ProcessQueue));
		thread.IsBackground = true;
		thread.Name = channelName;
		thread.Start();
	}
	
	public void Dispose()
	{
		if (!thread.IsAlive)
		{
			return;
		}

		disposed = true;
		thread.Interrupt();
		// Join waits until ProcessQueue has left its loop, so no queued delegate runs after
		// Dispose returns.
		thread.Join();
	}
	
	class PendingInvocation: IAsyncResult
	{	
		bool 							completed	= false;
		Delegate 						method;
		object[] 						args	= null;
		ManualResetEvent 				waitHandle = null;
		object 							result = null;
		
		Exception						exception	= null;
	
		public PendingInvocation(Delegate method, object[] args)
		{
			object[] required = new object[1] {method};
			ValidationException.RequireNonNull(required);
		
			this.method = method;
			this.args = args;
			waitHandle = new ManualResetEvent(false);
		}

		public void Execute()
		{
			try
			{
				// DynamicInvoke wraps whatever the delegate throws in a TargetInvocationException,
				// so the inner exception is stored and EndInvoke rethrows the delegate's own
				// error.
				SetResult(method.DynamicInvoke(args));
			}
			catch (TargetInvocationException ex)
			{
				SetException(ex.InnerException);
			}
			catch (Exception ex)
			{
				SetException(ex);
			}
		}
		
		public object GetResult()
		{
			// Blocks until SetResult or SetException has signalled the handle; the lock then reads
			// the fields those methods wrote under the same lock.
			AsyncWaitHandle.WaitOne();
		
			object value;
			
			lock (this)
			{
				if (exception != null)
				{
					throw exception;
				}
					
				value = result;
			}

			return value;
		}

		void SetException(Exception error)
		{
			lock (this)
			{
				exception = error;
				completed = true;
				waitHandle.Set();
			}
		}
		
		void SetResult(object value)
		{
			lock (this)
			{
				result = value;
				completed = true;
				waitHandle.Set();
			}
		}

						
#region IAsyncResult Members

		public object AsyncState
		{
			get
			{
				return null;
			}
		}

		public WaitHandle AsyncWaitHandle
		{
			get
			{
				return waitHandle;
			}
		}

		public bool CompletedSynchronously
		{
			get
			{
				return false;
			}
		}

		public bool IsCompleted
		{
			get
			{
				lock (this)
				{
					return completed;
				}
			}
		}

#endregion
	}


	public bool InvokeRequired
	{
		get
		{
			// True on every thread but the queue's own, judged by comparing the hash codes of the
			// two Thread objects.
			return !(Thread.CurrentThread.GetHashCode() == thread.GetHashCode());
		}
	}


	public IAsyncResult BeginInvoke(Delegate method, object[] args)
	{
		PendingInvocation invocation = new PendingInvocation(method, args);
		
		// On the queue's own thread the delegate runs at once: if queued, only this same thread
		// could run it, and Invoke would block it in EndInvoke.
		if (!InvokeRequired)
		{
			invocation.Execute();
		}
		else	
		{
			queue.Enqueue(invocation);
		}

		return invocation;
	}

	public object EndInvoke(IAsyncResult result)
	{
		PendingInvocation t = result as PendingInvocation;
		
		if (t == null)
		{
			throw new ValidationException(StringDecoder.Decode(""));
		}
		
		return t.GetResult();
	}

	public object Invoke(Delegate method, object[] args)
	{
		IAsyncResult result = BeginInvoke(method, args);
		return EndInvoke(result);
	}

	private void ProcessQueue()
	{
		try
		{
			while(!disposed)
			{			
				PendingInvocation t = (PendingInvocation) queue.Dequeue();
				t.Execute();
			}
		}
		catch (ThreadInterruptedException)
		{
		}
	}
}
