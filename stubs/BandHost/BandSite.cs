// Stands in for Internet Explorer's band site: the toolbar host that a band gets in SetSite, which
// hands out the window's browser (service IID_IWebBrowserApp) and hears the band's focus changes.
using System;
using System.Runtime.InteropServices;
using com.renbeNor.aware.presentation.toolbar;
using SHDocVw;

/// <summary>
/// The site of the bands in one browser window.
/// </summary>
public class BandSite : IInputObjectSite, _IServiceProvider
{
	private static readonly Guid WebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
	private const int E_NOINTERFACE = unchecked((int)0x80004002);

	private readonly WebBrowserClass browser;

	public BandSite(WebBrowserClass browser)
	{
		this.browser = browser;
	}

	/// <summary>
	/// The window's browser for IID_IWebBrowserApp; any other service is refused as Internet
	/// Explorer refuses it.
	/// </summary>
	public void QueryService(ref Guid guid, ref Guid riid, out object Obj)
	{
		if (guid != WebBrowserApp)
		{
			throw new COMException("No such service.", E_NOINTERFACE);
		}
		Obj = browser;
	}

	/// <summary>
	/// Internet Explorer sends keys to the band that has the focus; this window holds one band,
	/// so the keys already go there.
	/// </summary>
	public int OnFocusChangeIS(object punkObj, int fSetFocus)
	{
		return 0;
	}
}
