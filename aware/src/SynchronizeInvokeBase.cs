/*
 * Implements ISynchronizeInvoke by passing every call to one ThreadInvoker held in a static field,
 * so every instance of every subclass shares the single worker thread that ThreadInvoker starts
 * when this type is initialized.
 */
using System;
using System.ComponentModel;

public abstract class SynchronizeInvokeBase: ISynchronizeInvoke
{	
	public IAsyncResult BeginInvoke(Delegate method, object[] args)
	{
		return invoker.BeginInvoke(method, args);
	}
	
	public object EndInvoke(IAsyncResult result)
	{
		return invoker.EndInvoke(result);
	}
	
	public object Invoke(Delegate method, object[] args)
	{
		return invoker.Invoke(method, args);
	}
	
	public bool InvokeRequired
	{
		get
		{
			return invoker.InvokeRequired;
		}
	}


	private static readonly ISynchronizeInvoke				invoker		= new ThreadInvoker(StringDecoder.Decode(""));
}
