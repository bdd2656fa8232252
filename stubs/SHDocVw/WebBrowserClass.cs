// Stands in for Internet Explorer's browser object SHDocVw.WebBrowserClass and its events
// (DWebBrowserEvents2 BeforeNavigate2 and NavigateComplete2): navigating sets the location and
// raises the events in Internet Explorer's order.
using System;

namespace SHDocVw
{
	/// <summary>
	/// Raised before a navigation; a handler sets Cancel to stop it.
	/// </summary>
	public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object pDisp, ref object URL,
		ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers,
		ref bool Cancel);

	/// <summary>
	/// Raised once the browser has reached the new location.
	/// </summary>
	public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object pDisp, ref object URL);

	/// <summary>
	/// An Internet Explorer window's browser. It keeps the location and the busy state; it does not
	/// fetch or show pages.
	/// </summary>
	public class WebBrowserClass : IWebBrowser2
	{
		private string locationURL = string.Empty;
		private bool busy;
		private int toolBar = 1;

		public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
		public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;

		/// <summary>
		/// Internet Explorer's window is its own application object.
		/// </summary>
		public object Application
		{
			get { return this; }
		}

		public string LocationURL
		{
			get { return locationURL; }
		}

		public bool Busy
		{
			get { return busy; }
		}

		/// <summary>
		/// Internet Explorer's own window shows its toolbars, so this starts at 1.
		/// </summary>
		public int ToolBar
		{
			get { return toolBar; }
			set { toolBar = value; }
		}

		/// <summary>
		/// Makes the URL absolute (a file path becomes a file: URL), raises BeforeNavigate2 while
		/// the browser is still idle, and unless a handler cancels, becomes busy, moves to the URL,
		/// raises NavigateComplete2 and is idle again once the page is complete.
		/// </summary>
		public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData,
			ref object Headers)
		{
			object url = new Uri(URL).AbsoluteUri;
			bool cancel = false;
			if (BeforeNavigate2 != null)
			{
				BeforeNavigate2(this, ref url, ref Flags, ref TargetFrameName, ref PostData, ref Headers,
					ref cancel);
			}
			if (cancel)
			{
				return;
			}
			busy = true;
			try
			{
				locationURL = url.ToString();
				if (NavigateComplete2 != null)
				{
					NavigateComplete2(this, ref url);
				}
			}
			finally
			{
				busy = false;
			}
		}
	}
}
