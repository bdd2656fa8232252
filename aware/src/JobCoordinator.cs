using System;
using System.Collections;
using System.Threading;

/// <summary>
/// Runs a handler over a list of jobs on a pool of worker threads and
/// collects the result of each job.
/// </summary>
public class JobCoordinator
{
	public delegate object JobHandler(object job);

	private JobHandler				handler;
	private IList					jobs;
	private Hashtable				results;
	private int						pending;
	private Exception				error;

	/// <summary>
	/// Runs the handler once for each job and waits until all have ended.
	/// </summary>
	/// <param name="numWorkerThreads">the most jobs run at once; 0 runs all at once</param>
	/// <returns>each job mapped to what the handler returned for it; null where it threw</returns>
	/// <remarks>When a handler threw, the first such exception is thrown here once all jobs have ended.</remarks>
	public IDictionary RunJobs(int numWorkerThreads, JobHandler handler, IList jobs)
	{
		ValidationException.RequireNonNull(handler, jobs);

		this.handler = handler;
		this.jobs = jobs;
		results = new Hashtable();
		pending = jobs.Count;
		error = null;

		if (pending == 0)
		{
			return results;
		}
		if (numWorkerThreads <= 0 || numWorkerThreads > pending)
		{
			numWorkerThreads = pending;
		}

		WorkerPool pool = new WorkerPool(numWorkerThreads);
		lock (this)
		{
			for (int index = 0; index < jobs.Count; index++)
			{
				pool.Enqueue((ulong) index, new WorkerPool.WorkCallback(RunJob));
			}
			while (pending > 0)
			{
				Monitor.Wait(this);
			}
		}
		pool.Stop();

		if (error != null)
		{
			throw error;
		}
		return results;
	}

	private void RunJob(ulong index, params object[] args)
	{
		object job = jobs[(int) index];
		object result = null;
		Exception failure = null;
		try
		{
			result = handler(job);
		}
		catch (Exception ex)
		{
			failure = ex;
		}

		lock (this)
		{
			results[job] = result;
			if (error == null)
			{
				error = failure;
			}
			pending--;
			Monitor.Pulse(this);
		}
	}
}
