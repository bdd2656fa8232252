using System;

namespace com.renbeNor.aware.presentation.toolbar
{
	/// <summary>
	/// This class provides many of the constants identifing certain
	/// GUIDs.  The actual values are taken from Platform SDK: Windows
	/// Internet Extensions.
	/// </summary>
	internal abstract class ExplorerGUIDs
	{

		/// <summary>
		/// Public constants for various IIDs.
		/// </summary>
		public static readonly Guid IID_IWebBrowserApp
			= new Guid("{0002DF05-0000-0000-C000-000000000046}");

		/// <summary>
		/// The official, global IID for IUnknown. 
		/// </summary>
		public static readonly Guid IID_IUnknown
			= new Guid("{00000000-0000-0000-C000-000000000046}");
	}
}
