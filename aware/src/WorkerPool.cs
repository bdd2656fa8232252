/*
 * Runs queued callbacks on a fixed set of background threads that share one job queue, with as
 * many threads as the constructor is given. Enqueue adds a WorkItem holding an id, a callback and
 * its arguments, and each worker in Run takes items in turn and calls the callback with the id and
 * arguments. RemoveJobs drops items still queued under one id. Stop sets a shared flag, then
 * interrupts and joins each worker in turn.
 */
using System;
using System.Collections;
using System.Threading;

public class WorkerPool
{
	public struct WorkItem
	{
		private ulong				id;
		private WorkCallback							callback;
		private object[]						args;
		
		public WorkItem(ulong uid, WorkCallback service, params object[] args)
		{
			id   = uid;
			callback = service;
			this.args    = args;
		}
		
		public ulong GetId()
		{
			return id;
		}
		
		public WorkCallback GetCallback()
		{
			return callback;
		}
		
		public object[] GetArgs()
		{
			return args;
		}
	}

	BlockingQueue					jobs			= new BlockingQueue();
	
	ArrayList				workers			= new ArrayList();
	
	public WorkerPool(int numWorkerThreads)
	{
		// A count of zero or less starts no workers.
		for (int l = 0; l < numWorkerThreads; l++)
		{
			AddWorker(l);
		}
	}
	
	public delegate void WorkCallback(ulong uid, params object[] args);
	
	public void Enqueue(ulong uid, WorkCallback callback, params object[] args)
	{
		object[] required	=	new object[1] {callback};
		
		ValidationException.RequireNonNull(required);
	
		WorkItem item = new WorkItem(uid, callback, args);
		
		jobs.Enqueue(item);
	}

	public void RemoveJobs(ulong uid)
	{   
		lock (jobs)
		{		
			IList matches = new ArrayList();

			// Matches are gathered first and removed afterwards, so the queue is not changed while
			// its enumerator walks it.
			IEnumerator items = jobs.GetItems();

			while (items.MoveNext())
			{
				WorkItem item = (WorkItem) items.Current;

				if (uid == item.GetId())
				{
					matches.Add(item);             		
				}
			}
		   
			foreach(WorkItem match in matches)
			{
				jobs.Remove(match);
			}
		}
	}
	
	private volatile bool stopped = false;
	
	private void AddWorker(int index)
	{
		Thread worker = new Thread(new ThreadStart(this.Run));
		worker.Name = StringDecoder.Decode("")+ index;
		worker.IsBackground = true;
		workers.Add(worker);
		
		worker.Start();			
	}
	
	public void Stop()
	{
		stopped = true;

		foreach(Thread worker in workers)
		{
			// A worker that has already ended is neither interrupted nor waited for.
			if (ThreadState.Stopped == worker.ThreadState)
			{
				continue;
			}
			
			worker.Interrupt();
			// under Mono an interrupt can be lost while the worker goes into its wait: it is asked again
			while (!worker.Join(100))
			{
				worker.Interrupt();
			}
		}
	}

	private void Run()
	{
		try
		{
			while (!stopped)
			{
				try 
				{
					if (stopped)
					{
						break;
					}
				
					WorkItem item = (WorkItem) jobs.Dequeue();

					// Checked again after Dequeue returns, so an item taken while Stop runs is
					// dropped instead of called.
					if (stopped)
					{
						break;
					}
					
					item.GetCallback()(item.GetId(), item.GetArgs());
				}
				catch (ThreadInterruptedException)
				{
				}
				catch (ThreadAbortException)
				{
				}
				catch (Exception ex)
				{
					// a job that failed ends only itself: the worker goes on with the next job
					if (ex is CriticalException)
					{
						throw;
					}
				}
			}
		}
		catch (Exception ex)
		{
			if (ex is CriticalException)
			{
				throw ex;
			}
		}
	}
}
