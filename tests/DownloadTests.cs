using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using com.renbeNor.aware.collections;
using Xunit;

namespace aware.Tests
{
	public class DownloadTests : IDisposable
	{
		private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

		public DownloadTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		[Fact]
		public void FileUriIsCopiedUnderAFreeNameAndMovedIntoAFolder()
		{
			string source = Path.Combine(dir, "note.txt");
			File.WriteAllText(source, "hello");
			string target = Directory.CreateDirectory(Path.Combine(dir, "folder")).FullName;
			CaseInsensitiveHashlist names = new CaseInsensitiveHashlist();
			string type;

			string first = DownloadHelper.DownloadResource(new Uri(source), target, names, out type);
			string second = DownloadHelper.DownloadResource(new Uri(source), target, names, out type);

			Assert.Equal(Path.Combine(target, "note.txt"), first);
			Assert.NotEqual(first, second);
			Assert.Equal("hello", File.ReadAllText(second));
			Assert.Equal(".txt", type);

			string moved = DownloadHelper.MoveFileToDirectory(target, source, names);
			Assert.False(File.Exists(source));
			Assert.Equal("hello", File.ReadAllText(moved));
			Assert.Equal(3, Directory.GetFiles(target).Length);

			FailedUriException missing = Assert.Throws<FailedUriException>(() =>
				DownloadHelper.DownloadResource(new Uri(source), target, names, out type));
			Assert.Equal(new Uri(source), missing.FailedURI);
			Assert.Equal(3, Directory.GetFiles(target).Length);
		}

		/// <summary>A web server on this machine serving /page.html and nothing else.</summary>
		internal static HttpListener StartServer(out string prefix)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint) probe.LocalEndpoint).Port;
			probe.Stop();
			prefix = "http://127.0.0.1:" + port + "/";

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(prefix);
			listener.Start();
			Thread server = new Thread(() =>
			{
				while (true)
				{
					HttpListenerContext context;
					try { context = listener.GetContext(); }
					catch (Exception) { return; }
					byte[] body = Encoding.UTF8.GetBytes("<html>page</html>");
					context.Response.StatusCode = context.Request.Url.AbsolutePath == "/page.html" ? 200 : 404;
					context.Response.ContentType = "text/html; charset=utf-8";
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
			});
			server.IsBackground = true;
			server.Start();
			return listener;
		}

		[Fact]
		public void HttpPageLandsWithItsContentTypeAndA404Fails()
		{
			string prefix;
			HttpListener listener = StartServer(out prefix);
			try
			{
				CaseInsensitiveHashlist names = new CaseInsensitiveHashlist();
				string type;
				string page = DownloadHelper.DownloadResource(new Uri(prefix + "page.html"), dir, names, out type);

				Assert.Equal(Path.Combine(dir, "page.html"), page);
				Assert.Equal("<html>page</html>", File.ReadAllText(page));
				Assert.Equal("text/html", type);

				Assert.Throws<FailedUriException>(() =>
					DownloadHelper.DownloadResource(new Uri(prefix + "gone.html"), dir, names, out type));
				Assert.Single(Directory.GetFiles(dir));
			}
			finally
			{
				listener.Close();
			}
		}

		[Fact]
		public void RunJobsRunsEveryJobAndReportsFailures()
		{
			ArrayList jobs = new ArrayList();
			for (int i = 0; i < 10; i++)
			{
				jobs.Add(i);
			}

			IDictionary results = new JobCoordinator().RunJobs(3, delegate(object job)
			{
				return (int) job % 4 == 0 ? null : (object) ((int) job * 2);
			}, jobs);

			Assert.Equal(10, results.Count);
			Assert.Null(results[0]);
			Assert.Null(results[8]);
			Assert.Equal(14, results[7]);

			Assert.Throws<ValidationException>(() => new JobCoordinator().RunJobs(0, delegate(object job)
			{
				if ((int) job == 5)
				{
					throw new ValidationException("bad");
				}
				return job;
			}, jobs));
		}

		[Fact]
		public void WorkerThreadsOutliveAFailingJobAndStopWhileAJobWaits()
		{
			WorkerPool pool = new WorkerPool(1);
			ManualResetEvent ran = new ManualResetEvent(false);
			pool.Enqueue(1, delegate(ulong uid, object[] args) { throw new InvalidOperationException("job failed"); });
			pool.Enqueue(2, delegate(ulong uid, object[] args) { ran.Set(); });
			Assert.True(ran.WaitOne(10000));
			pool.Stop();

			ThreadInvoker invoker = new ThreadInvoker("invoker");
			ManualResetEvent running = new ManualResetEvent(false);
			IAsyncResult waiting = invoker.BeginInvoke(new ThreadStart(delegate { running.Set(); Thread.Sleep(Timeout.Infinite); }), null);
			running.WaitOne();
			Thread disposer = new Thread(invoker.Dispose);
			disposer.IsBackground = true;
			disposer.Start();
			Assert.True(disposer.Join(10000));
			Assert.Throws<ThreadInterruptedException>(() => invoker.EndInvoke(waiting));
		}
	}
}
