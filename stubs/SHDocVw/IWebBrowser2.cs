// Stands in for Internet Explorer's browser interface SHDocVw.IWebBrowser2: the members the
// toolbar band and the band's host call.
namespace SHDocVw
{
	/// <summary>
	/// The browser as its toolbar bands see it.
	/// </summary>
	public interface IWebBrowser2
	{
		/// <summary>
		/// The browser application object; bands compare it to tell their own browser's events
		/// from other browsers'.
		/// </summary>
		object Application { get; }

		/// <summary>
		/// The URL of the page shown.
		/// </summary>
		string LocationURL { get; }

		/// <summary>
		/// True while a navigation is under way.
		/// </summary>
		bool Busy { get; }

		/// <summary>
		/// Whether the browser window shows its toolbars: nonzero in Internet Explorer's own
		/// window, zero in a browser control hosted by another program.
		/// </summary>
		int ToolBar { get; set; }

		/// <summary>
		/// Navigates to the given URL or file path.
		/// </summary>
		void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData,
			ref object Headers);
	}
}
