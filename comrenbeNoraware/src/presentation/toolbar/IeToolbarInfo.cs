namespace com.renbeNor.aware.presentation.toolbar
{
	/// <summary>
	/// Values of Internet Explorer's browser properties that the toolbar band checks.
	/// </summary>
	public static class IeToolbarInfo
	{
		/// <summary>
		/// Values of the browser's ToolBar property.
		/// </summary>
		public enum ToolBar
		{
			/// <summary>
			/// Internet Explorer's own window, which shows its toolbars (and so the band); a
			/// browser control hosted by another program reports 0.
			/// </summary>
			Primary = 1
		}
	}
}
