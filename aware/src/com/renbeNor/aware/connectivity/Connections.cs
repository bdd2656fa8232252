using System;
using System.IO;
using System.Net;
using System.Xml;
using Autoproxy;
using com.renbeNor.aware.domain;

namespace com.renbeNor.aware.connectivity
{
	/// <summary>
	/// The proxy server that the program's web requests go through: none, a manual HTTP proxy, or
	/// the one that a proxy auto-config (PAC) script names for each address. The choice is kept in
	/// the data folder and handed to every web request as the default proxy.
	/// </summary>
	public class Connections
	{
		public enum ProxyServerTypes
		{
			CONNECTION_TYPE_UNDEFINED,
			CONNECTION_TYPE_NONE,
			CONNECTION_TYPE_MANUAL_HTTP,
			CONNECTION_TYPE_AUTO_PAC
		}

		/// <summary>
		/// Handles a change of the proxy choice.
		/// </summary>
		public delegate void ProxyServerChangedHandler();

		private const string SETTINGS_FILE = "Connections.xml";
		private const string TYPE = "type";
		private const string ADDRESS = "address";
		private const string USER_AGENT = "userAgent";

		private static Connections instance;
		private static readonly object syncRoot = new object();

		private ProxyServerTypes proxyServerType = ProxyServerTypes.CONNECTION_TYPE_UNDEFINED;
		private object proxyServerInfo;
		private PacProxy pacProxy;

		public event ProxyServerChangedHandler ProxyServerChanged;

		/// <summary>
		/// Takes up the kept choice; until a choice is made, web requests keep the system's proxy.
		/// </summary>
		internal Connections()
		{
			if (!File.Exists(SettingsFile))
			{
				return;
			}
			try
			{
				XmlDocument document = new XmlDocument();
				document.Load(SettingsFile);
				XmlElement kept = document.DocumentElement;
				ProxyServerTypes type = (ProxyServerTypes) Enum.Parse(typeof(ProxyServerTypes), kept.GetAttribute(TYPE));
				string address = kept.GetAttribute(ADDRESS);
				Apply(type, type == ProxyServerTypes.CONNECTION_TYPE_MANUAL_HTTP ? (object) new WebProxy(address) : address,
					kept.GetAttribute(USER_AGENT));
			}
			catch (Exception e) when (e is XmlException || e is ArgumentException || e is UriFormatException)
			{
				TraceLogger.GetInstance().LogWarning("Proxy settings not read from " + SettingsFile + ": " + e.Message);
			}
		}

		public static Connections Instance
		{
			get
			{
				lock (syncRoot)
				{
					if (instance == null)
					{
						instance = new Connections();
					}
					return instance;
				}
			}
		}

		internal static string SettingsFile
		{
			get { return Path.Combine(AwareEnvironment.DataDir, SETTINGS_FILE); }
		}

		public ProxyServerTypes ProxyServerType
		{
			get { return proxyServerType; }
		}

		/// <summary>
		/// The manual proxy (a WebProxy), the address of the PAC script (a string), or null.
		/// </summary>
		public object ProxyServerInfo
		{
			get { return proxyServerInfo; }
		}

		public void UseProxyNone()
		{
			Use(ProxyServerTypes.CONNECTION_TYPE_NONE, null, null);
		}

		public void UseProxyManualHttp(string proxyAddress, int portNo)
		{
			Use(ProxyServerTypes.CONNECTION_TYPE_MANUAL_HTTP, new WebProxy(proxyAddress, portNo), null);
		}

		/// <summary>
		/// A manual proxy at an address that may carry its port ("host:port"); port 80 otherwise.
		/// </summary>
		public void UseProxyManualHttp(string proxyAddress)
		{
			Use(ProxyServerTypes.CONNECTION_TYPE_MANUAL_HTTP, new WebProxy(proxyAddress), null);
		}

		/// <summary>
		/// The proxy for each address comes from the PAC script at the URL, fetched under the user agent.
		/// </summary>
		public void UseProxyPacUrl(string pacUrl, string userAgent)
		{
			Use(ProxyServerTypes.CONNECTION_TYPE_AUTO_PAC, pacUrl, userAgent);
		}

		private void Use(ProxyServerTypes type, object info, string agent)
		{
			lock (this)
			{
				Apply(type, info, agent);
				XmlDocument document = new XmlDocument();
				XmlElement kept = document.CreateElement("connection");
				kept.SetAttribute(TYPE, type.ToString());
				kept.SetAttribute(ADDRESS, info is WebProxy ? ((WebProxy) info).Address.ToString() : (string) info);
				kept.SetAttribute(USER_AGENT, agent);
				document.AppendChild(kept);
				document.Save(SettingsFile);
			}
			ProxyServerChangedHandler handler = ProxyServerChanged;
			if (handler != null)
			{
				handler();
			}
		}

		private void Apply(ProxyServerTypes type, object info, string agent)
		{
			PacProxy previous = pacProxy;
			pacProxy = null;
			switch (type)
			{
				case ProxyServerTypes.CONNECTION_TYPE_NONE:
					WebRequest.DefaultWebProxy = new WebProxy();
					break;
				case ProxyServerTypes.CONNECTION_TYPE_MANUAL_HTTP:
					WebRequest.DefaultWebProxy = (WebProxy) info;
					break;
				case ProxyServerTypes.CONNECTION_TYPE_AUTO_PAC:
					pacProxy = new PacProxy((string) info, agent);
					WebRequest.DefaultWebProxy = pacProxy;
					break;
			}
			if (previous != null)
			{
				previous.Close();
			}
			proxyServerType = type;
			proxyServerInfo = info;
		}

		/// <summary>
		/// A web proxy that asks the PAC script through AutoProxy which proxy serves each address.
		/// </summary>
		private class PacProxy : IWebProxy
		{
			private readonly AutoProxy autoProxy = new AutoProxy();
			private ICredentials credentials;

			public PacProxy(string pacUrl, string userAgent)
			{
				autoProxy.OpenSession(userAgent, pacUrl);
			}

			public ICredentials Credentials
			{
				get { return credentials; }
				set { credentials = value; }
			}

			/// <summary>
			/// The first proxy that the script lists for the address, or the address itself to go direct.
			/// </summary>
			public Uri GetProxy(Uri destination)
			{
				string proxies;
				lock (autoProxy)
				{
					proxies = autoProxy.GetProxyForUrl(destination.AbsoluteUri);
				}
				if (proxies == null)
				{
					return destination;
				}
				string proxy = proxies.Split(';')[0].Trim();
				return new Uri(proxy.IndexOf("://") >= 0 ? proxy : "http://" + proxy);
			}

			public bool IsBypassed(Uri host)
			{
				return GetProxy(host) == host;
			}

			public void Close()
			{
				lock (autoProxy)
				{
					autoProxy.CloseSession();
				}
			}
		}
	}
}
