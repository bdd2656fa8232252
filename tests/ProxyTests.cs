using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Autoproxy;
using com.renbeNor.aware.connectivity;
using Xunit;
using ProxyServerTypes = com.renbeNor.aware.connectivity.Connections.ProxyServerTypes;

namespace aware.Tests
{
	public class ProxyTests : IDisposable
	{
		// The parts of ProxySettingsControl by their tab index.
		private const int NoProxy = 0, ManualProxy = 1, Address = 3, Port = 5;
		private const string Page = "http://docs.example.test/page.html";

		private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		private readonly byte[] keptSettings;
		private readonly IWebProxy systemProxy = WebRequest.DefaultWebProxy;

		public ProxyTests()
		{
			Directory.CreateDirectory(dir);
			keptSettings = File.Exists(Connections.SettingsFile) ? File.ReadAllBytes(Connections.SettingsFile) : null;
		}

		public void Dispose()
		{
			WebRequest.DefaultWebProxy = systemProxy;
			if (keptSettings != null)
			{
				File.WriteAllBytes(Connections.SettingsFile, keptSettings);
			}
			else
			{
				File.Delete(Connections.SettingsFile);
			}
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// A web proxy on this machine: it notes each request line and answers every request itself,
		/// with the PAC script for /proxy.pac.
		/// </summary>
		private sealed class LocalProxy : IDisposable
		{
			private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			public readonly ArrayList Requests = ArrayList.Synchronized(new ArrayList());
			public readonly string Pac;

			public LocalProxy()
			{
				listener.Start();
				Pac = "// the tests' proxies\nfunction FindProxyForURL(url, host) {\n"
					+ "  if (isPlainHostName(host) || dnsDomainIs(host, \".intranet.test\"))\n    return \"DIRECT\";\n"
					+ "  else if (shExpMatch(url, \"http://docs.example.test/*\")) {\n"
					+ "    return \"PROXY 127.0.0.1:" + Port + "; DIRECT\";\n  }\n  return \"DIRECT\";\n}\n";
				Thread server = new Thread(Serve);
				server.IsBackground = true;
				server.Start();
			}

			public int Port
			{
				get { return ((IPEndPoint) listener.LocalEndpoint).Port; }
			}

			private void Serve()
			{
				while (true)
				{
					TcpClient client;
					try { client = listener.AcceptTcpClient(); }
					catch (Exception) { return; }
					using (client)
					{
						NetworkStream stream = client.GetStream();
						StreamReader reader = new StreamReader(stream, Encoding.ASCII);
						string request = reader.ReadLine();
						while (!string.IsNullOrEmpty(reader.ReadLine())) { }
						Requests.Add(request);
						string body = request.StartsWith("GET /proxy.pac ") ? Pac : "<html>via proxy</html>";
						byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: text/html\r\nContent-Length: "
							+ body.Length + "\r\nConnection: close\r\n\r\n" + body);
						stream.Write(answer, 0, answer.Length);
					}
				}
			}

			public void Dispose()
			{
				listener.Stop();
			}
		}

		private static T Part<T>(Control parent, int tabIndex) where T : Control
		{
			foreach (Control part in parent.Controls)
			{
				if (part is T && part.TabIndex == tabIndex)
				{
					return (T) part;
				}
			}
			throw new ArgumentException("no such part");
		}

		/// <summary>
		/// Shows the dialog as ShowDialogCommand does, edits its settings control once it shows, and
		/// closes it with OK or Cancel.
		/// </summary>
		private static DialogResult ShowOptions(OptionsDialog2 dialog, Action<ProxySettingsControl> edit, bool ok)
		{
			Exception failure = null;
			MethodInvoker edited = delegate
			{
				try
				{
					foreach (Control part in dialog.Controls)
					{
						if (part is ProxySettingsControl)
						{
							edit((ProxySettingsControl) part);
						}
					}
				}
				catch (Exception e)
				{
					failure = e;
					ok = false;
				}
				((Button) (ok ? dialog.AcceptButton : dialog.CancelButton)).PerformClick();
			};
			// Shown comes at the first showing only; each showing makes the dialog visible.
			EventHandler shown = delegate
			{
				if (dialog.Visible)
				{
					dialog.BeginInvoke(edited);
				}
			};
			dialog.VisibleChanged += shown;
			DialogResult result = dialog.ShowDialog();
			dialog.VisibleChanged -= shown;
			if (failure != null)
			{
				ExceptionDispatchInfo.Capture(failure).Throw();
			}
			return result;
		}

		private static void ChooseManual(ProxySettingsControl control, string address, string port)
		{
			Part<RadioButton>(control, ManualProxy).Checked = true;
			Part<TextBox>(control, Address).Text = address;
			Part<TextBox>(control, Port).Text = port;
		}

		[Fact]
		public void EachProxyChoiceIsKeptAcrossARestartAndAnnounced()
		{
			int changes = 0;
			Connections.ProxyServerChangedHandler counter = delegate { changes++; };
			Connections.Instance.ProxyServerChanged += counter;
			try
			{
				Connections.Instance.UseProxyNone();
				Assert.Equal(ProxyServerTypes.CONNECTION_TYPE_NONE, new Connections().ProxyServerType);

				Connections.Instance.UseProxyManualHttp("proxy.example.test", 3128);
				Assert.Equal(new Uri("http://proxy.example.test:3128/"), ((WebProxy) new Connections().ProxyServerInfo).Address);
				Connections.Instance.UseProxyManualHttp("proxy.example.test");
				Assert.Equal(80, ((WebProxy) new Connections().ProxyServerInfo).Address.Port);

				Connections.Instance.UseProxyPacUrl("http://pac.example.test/proxy.pac", "aware tests");
				Connections kept = new Connections();
				Assert.Equal(ProxyServerTypes.CONNECTION_TYPE_AUTO_PAC, kept.ProxyServerType);
				Assert.Equal("http://pac.example.test/proxy.pac", kept.ProxyServerInfo);
				Assert.Equal(4, changes);
			}
			finally
			{
				Connections.Instance.ProxyServerChanged -= counter;
			}
		}

		[Fact]
		public void OkAppliesTheDialogsSettingsCancelDoesNotAndEachShowingStartsFromThem()
		{
			Connections.Instance.UseProxyNone();
			OptionsDialog2 dialog = new OptionsDialog2();
			Assert.Equal(DialogResult.OK, ShowOptions(dialog, control => ChooseManual(control, "proxy.example.test", "3128"), true));
			Assert.Equal(ProxyServerTypes.CONNECTION_TYPE_MANUAL_HTTP, Connections.Instance.ProxyServerType);

			string shownPort = null;
			Assert.Equal(DialogResult.Cancel, ShowOptions(dialog, control =>
			{
				shownPort = Part<TextBox>(control, Port).Text;
				Part<RadioButton>(control, NoProxy).Checked = true;
			}, false));
			Assert.Equal("3128", shownPort);
			Assert.Equal(ProxyServerTypes.CONNECTION_TYPE_MANUAL_HTTP, Connections.Instance.ProxyServerType);
			dialog.Dispose();
		}

		[Fact]
		public void AnEmptyAddressIsRefusedWithTheControlsMessage()
		{
			Connections.Instance.UseProxyNone();
			ShowOptions(new OptionsDialog2(), control =>
			{
				ChooseManual(control, " ", "3128");
				Assert.Throws<CategorizedException>(() => control.ApplySettings());
			}, false);
			Assert.Equal(ProxyServerTypes.CONNECTION_TYPE_NONE, Connections.Instance.ProxyServerType);
		}

		[Fact]
		public void APortThatIsNotANumberIsRefused()
		{
			Connections.Instance.UseProxyNone();
			ShowOptions(new OptionsDialog2(), control => ChooseManual(control, "proxy.example.test", "31z8"), true);
			Assert.Equal(ProxyServerTypes.CONNECTION_TYPE_NONE, Connections.Instance.ProxyServerType);
		}

		[Fact]
		public void ADownloadGoesThroughTheManualProxy()
		{
			using (LocalProxy proxy = new LocalProxy())
			{
				Connections.Instance.UseProxyManualHttp("127.0.0.1", proxy.Port);
				string type, path = Path.Combine(dir, "page.html");
				DownloadHelper.DownloadToFile(new Uri(Page), path, out type);

				Assert.Equal("<html>via proxy</html>", File.ReadAllText(path));
				Assert.Equal(new object[] { "GET " + Page + " HTTP/1.1" }, proxy.Requests.ToArray());
			}
		}

		[Fact]
		public void APacScriptNamesTheProxyForEachAddress()
		{
			using (LocalProxy proxy = new LocalProxy())
			{
				string file = Path.Combine(dir, "proxy.pac");
				File.WriteAllText(file, proxy.Pac);
				AutoProxy autoProxy = new AutoProxy();
				foreach (string pacUrl in new string[] { new Uri(file).AbsoluteUri, "http://127.0.0.1:" + proxy.Port + "/proxy.pac" })
				{
					autoProxy.OpenSession("aware tests", pacUrl);
					Assert.Equal("127.0.0.1:" + proxy.Port, autoProxy.GetProxyForUrl(Page));
					Assert.Null(autoProxy.GetProxyForUrl("http://wiki.intranet.test/"));
					Assert.Null(autoProxy.GetProxyForUrl("http://elsewhere.example.test/"));
				}
				autoProxy.OpenSession("aware tests", new Uri(Path.Combine(dir, "missing.pac")).AbsoluteUri);
				Assert.Null(autoProxy.GetProxyForUrl(Page));
				autoProxy.CloseSession();

				Connections.Instance.UseProxyPacUrl(new Uri(file).AbsoluteUri, "aware tests");
				string type, path = Path.Combine(dir, "page.html");
				DownloadHelper.DownloadToFile(new Uri(Page), path, out type);
				Assert.Equal("<html>via proxy</html>", File.ReadAllText(path));
				Assert.Contains("GET " + Page + " HTTP/1.1", proxy.Requests.ToArray());
			}
		}
	}
}
