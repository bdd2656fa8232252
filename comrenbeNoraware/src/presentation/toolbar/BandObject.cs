using System;
using System.Drawing;
using System.Windows.Forms;
using SHDocVw;

namespace com.renbeNor.aware.presentation.toolbar
{
	/// <summary>
	/// The base of a band that Internet Explorer shows in its toolbar area: a user control that
	/// answers the desk-band COM interfaces. The browser hands the band its site, and the band
	/// asks the site for the browser it belongs to.
	/// </summary>
	public class BandObject : UserControl, IObjectWithSite, IDeskBand, IDockingWindow, IOleWindow,
		IInputObject, IPersistStream
	{
		/// <summary>
		/// Answer of IInputObject's methods: done, or not done.
		/// </summary>
		private const int S_OK = 0;
		private const int S_FALSE = 1;

		/// <summary>
		/// The key-down message, in which Internet Explorer hands over the keys that move between
		/// controls.
		/// </summary>
		private const uint WM_KEYDOWN = 0x100;

		private IInputObjectSite _site;
		private WebBrowserClass _explorer;
		private Size _minSize = new Size(-1, -1);
		private Size _maxSize = new Size(-1, -1);
		private string _title = string.Empty;

		/// <summary>
		/// The browser this band belongs to, taken from the site; null while the band has none.
		/// </summary>
		protected WebBrowserClass Explorer
		{
			get { return _explorer; }
		}

		/// <summary>
		/// The smallest size the browser may give the band.
		/// </summary>
		public Size MinSize
		{
			get { return _minSize; }
			set { _minSize = value; }
		}

		/// <summary>
		/// The largest size the browser may give the band; -1 leaves a side unlimited.
		/// </summary>
		public Size MaxSize
		{
			get { return _maxSize; }
			set { _maxSize = value; }
		}

		/// <summary>
		/// The title the browser shows beside the band.
		/// </summary>
		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

		#region IObjectWithSite

		/// <summary>
		/// Keeps the site and asks it for the browser (the service IID_IWebBrowserApp); a null site
		/// detaches the band from both.
		/// </summary>
		public virtual void SetSite(object pUnkSite)
		{
			_site = pUnkSite as IInputObjectSite;
			_explorer = null;
			_IServiceProvider services = pUnkSite as _IServiceProvider;
			if (services != null)
			{
				Guid service = ExplorerGUIDs.IID_IWebBrowserApp;
				Guid riid = ExplorerGUIDs.IID_IUnknown;
				object browser;
				services.QueryService(ref service, ref riid, out browser);
				_explorer = (WebBrowserClass)browser;
			}
		}

		public virtual void GetSite(ref Guid riid, out object ppvSite)
		{
			ppvSite = _site;
		}

		#endregion

		#region IOleWindow, IDockingWindow, IDeskBand

		public virtual void GetWindow(out IntPtr phwnd)
		{
			phwnd = Handle;
		}

		/// <summary>
		/// The band has no context-sensitive help mode of its own, so entering or leaving the
		/// browser's changes nothing here.
		/// </summary>
		public virtual void ContextSensitiveHelp(bool fEnterMode)
		{
		}

		public virtual void ShowDW(bool fShow)
		{
			Visible = fShow;
		}

		/// <summary>
		/// The browser closes the band for good: its window and controls are released.
		/// </summary>
		public virtual void CloseDW(uint dwReserved)
		{
			Dispose();
		}

		/// <summary>
		/// The shell never calls this for a band object; the band's size comes from GetBandInfo.
		/// </summary>
		public virtual void ResizeBorderDW(IntPtr prcBorder, object punkToolbarSite, bool fReserved)
		{
		}

		/// <summary>
		/// Fills in the members that dwMask asks for: the sizes, the title and the normal mode;
		/// the background colour is left to the browser.
		/// </summary>
		public virtual void GetBandInfo(uint dwBandID, uint dwViewMode, ref DESKBANDINFO pdbi)
		{
			if ((pdbi.dwMask & DBIM.MINSIZE) != 0)
			{
				pdbi.ptMinSize = new Point(MinSize.Width, MinSize.Height);
			}
			if ((pdbi.dwMask & DBIM.MAXSIZE) != 0)
			{
				pdbi.ptMaxSize = new Point(MaxSize.Width, MaxSize.Height);
			}
			if ((pdbi.dwMask & DBIM.ACTUAL) != 0)
			{
				pdbi.ptActual = new Point(Size.Width, Size.Height);
			}
			if ((pdbi.dwMask & DBIM.TITLE) != 0)
			{
				pdbi.wszTitle = Title;
			}
			if ((pdbi.dwMask & DBIM.MODEFLAGS) != 0)
			{
				pdbi.dwModeFlags = 0;
			}
			pdbi.dwMask &= ~DBIM.BKCOLOR;
		}

		#endregion

		#region IInputObject

		/// <summary>
		/// On activation the first control takes the focus, or the last one when the user came
		/// back with Shift+Tab.
		/// </summary>
		public virtual void UIActivateIO(int fActivate, ref MSG msg)
		{
			if (fActivate != 0)
			{
				Control control = GetNextControl(this, true);
				if (ModifierKeys == Keys.Shift)
				{
					control = GetNextControl(control, false);
				}
				if (control != null)
				{
					control.Select();
				}
				Focus();
			}
		}

		public virtual int HasFocusIO()
		{
			return ContainsFocus ? S_OK : S_FALSE;
		}

		/// <summary>
		/// Tab and F6 move between the band's controls; at the last control the key goes back to
		/// the browser.
		/// </summary>
		public virtual int TranslateAcceleratorIO(ref MSG msg)
		{
			if (msg.message == WM_KEYDOWN && (msg.wParam == (uint)Keys.Tab || msg.wParam == (uint)Keys.F6))
			{
				if (SelectNextControl(ActiveControl, ModifierKeys != Keys.Shift, true, true, false))
				{
					return S_OK;
				}
			}
			return S_FALSE;
		}

		/// <summary>
		/// The site learns when the band gains the focus, so the browser routes keys to it.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			if (_site != null)
			{
				_site.OnFocusChangeIS(this, 1);
			}
		}

		/// <summary>
		/// The site learns when the focus has left the band and all its controls.
		/// </summary>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			if (_site != null && ActiveControl == null)
			{
				_site.OnFocusChangeIS(this, 0);
			}
		}

		#endregion

		#region IPersistStream

		/// <summary>
		/// The class id the band is registered under.
		/// </summary>
		void IPersistStream.GetClassID(out Guid pClassID)
		{
			pClassID = GetType().GUID;
		}

		/// <summary>
		/// The band keeps no state between sessions: loading reads nothing, saving writes nothing
		/// and the saved size is zero.
		/// </summary>
		void IPersistStream.IsDirty()
		{
		}

		void IPersistStream.Load(object pStm)
		{
		}

		void IPersistStream.Save(object pStm, bool fClearDirty)
		{
		}

		void IPersistStream.GetSizeMax(out ulong pcbSize)
		{
			pcbSize = 0;
		}

		#endregion
	}
}
