using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using com.renbeNor.aware.exceptions;
using com.renbeNor.aware.domainFacade;
using com.renbeNor.aware.presentation.toolbar;
using Diag = System.Diagnostics;
using SHDocVw;
using Microsoft.Win32;
using WarningException = com.renbeNor.aware.exceptions.WarningException;

namespace com.renbeNor.aware.presentation.toolbar
{
	/// <summary>
	/// An Internet Explorer Bar is used to extend the functionality of the 
	/// browser.  This class provides methods for communicating with Aware.
	/// </summary>
	[Guid("065D7364-EF01-4b41-A326-C1D1A0C91149")]
	[BandObject("Aware",
			BandObjectStyle.ExplorerToolbar  | 
			BandObjectStyle.Horizontal,
			HelpText = "Import and rate pages")]
	public class AwareBar : BandObject
	{
		/// <summary>
		/// The name of the aware executable file
		/// </summary>
		private const string AWARE_EXE = "aware.exe";

		/// <summary>
		/// This is the time to wait in milli-seconds to wait after attempting to
		/// start Aware.
		/// </summary>
		private const int RATING_TIMEOUT = 30000;

		/// <summary>
		/// This is the polling interval, in milli-seconds, to check if aware ahs started.
		/// </summary>
		private const int POLLING_INTERVAL = 1000;

		/// <summary>
		/// This contains the list of destinations for the current location.
		/// </summary>
		private ComboBox _destCombo;

		/// <summary>
		/// This tool bar allows the user to rate the current document.
		/// </summary>
		private ToolBar _ratingToolBar;

		/// <summary>
		/// The container for the child components.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// This picture box displays the rating for the current page.
		/// </summary>
		private PictureBox _ratingPicture;

		/// <summary>
		/// The viewer launch for the document we're viewing.
		/// </summary>
		private ViewerLaunch _match;

		/// <summary>
		/// This sends the given message to the hWnd provided.
		/// </summary>
		/// <param name="hWnd">The window to be notified.</param>
		/// <param name="msg">The message to send.</param>
		/// <param name="wParam">Any individual information for the message.</param>
		/// <param name="lParam">Any individual information for the message.</param>
		/// <returns>The result of the sending the messages.</returns>
		[DllImport("User32.dll")]
		private static extern System.IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, 
			ref BrowserRating.COPYDATASTRUCT lParam);

		/// <summary>
		/// Allow subclasses to initialize the data members.
		/// </summary>
		public AwareBar()
		{
			// Required designer setup for windows forms.
			InitializeComponent();

			// The following code sets up the tool bar which is used to rate a page.
			ConstructRatingToolbar();

			// The size mode puts the image in the middle of the picture control.
			_ratingPicture = new PictureBox();
			// The picture box is not added to Controls here; OnButtonClick swaps it in for the
			// toolbar after a successful rating, and NavigateComplete swaps it back out.
			_ratingPicture.SizeMode = PictureBoxSizeMode.CenterImage;
			_ratingPicture.Anchor = AnchorStyles.Left;

			// Sets the default index to be Current.
			_destCombo.SelectedIndex = 0;

			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			BackColor = Color.Transparent;
			// Stays disabled until NavigateComplete sees this band's own browser, because the
			// child controls need a valid window handle before they can be enabled.
			Enabled = false;
		}

		/// <summary>
		/// The viewer launch of the page shown, taken from the queue when the browser went there;
		/// null when the program did not open that page.
		/// </summary>
		public ViewerLaunch MatchedLaunch
		{
			get
			{
				return _match;
			}
		}

		/// <summary>
		/// The band hears its browser's navigations from the moment its site is set, and no longer
		/// once the site is taken away or replaced.
		/// </summary>
		public override void SetSite(object pUnkSite)
		{
			if (Explorer != null)
			{
				Explorer.BeforeNavigate2 -= new DWebBrowserEvents2_BeforeNavigate2EventHandler(BeforeNavigate);
				Explorer.NavigateComplete2 -= new DWebBrowserEvents2_NavigateComplete2EventHandler(NavigateComplete);
			}
			base.SetSite(pUnkSite);
			if (Explorer != null)
			{
				Explorer.BeforeNavigate2 += new DWebBrowserEvents2_BeforeNavigate2EventHandler(BeforeNavigate);
				Explorer.NavigateComplete2 += new DWebBrowserEvents2_NavigateComplete2EventHandler(NavigateComplete);
			}
		}

		/// <summary>
		/// Cleans up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components also owns the image list created in ConstructRatingToolbar, so disposing
			// it releases the rating images' list too.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		/// <summary>
		/// This constructs and initializes the component overlayed on the
		/// toolbar to rate a page.
		/// </summary>
		private void ConstructRatingToolbar()
		{
			_ratingToolBar = new ToolBar();
			_ratingToolBar.Anchor = AnchorStyles.Left;
			_ratingToolBar.Appearance = ToolBarAppearance.Flat;
			_ratingToolBar.ButtonSize = new Size(24, 17);
			_ratingToolBar.Divider = false;
			_ratingToolBar.Dock = DockStyle.None;
			_ratingToolBar.DropDownArrows = true;
			_ratingToolBar.Location = new System.Drawing.Point(144, 1);
			_ratingToolBar.Name = "_ratingToolBar";
			_ratingToolBar.ShowToolTips = true;
			_ratingToolBar.Size = new System.Drawing.Size(64, 27);
			_ratingToolBar.TabIndex = 6;
			_ratingToolBar.Wrappable = false;
			_ratingToolBar.EnabledChanged += new EventHandler(ToolbarEnabled);
			_ratingToolBar.ButtonClick += new ToolBarButtonClickEventHandler(OnButtonClick);

			// Images comes back in the map's sorted order, positive first, so button i shows image
			// i; OnButtonClick maps ImageIndex back through the same list to find the rating.
			IList images = RatingImageMap.GetInstance().Images;
			// InitializeComponent has already created components, because the constructor calls it
			// before this method.
			_ratingToolBar.ImageList = new ImageList(components);
			_ratingToolBar.ImageList.ColorDepth = ColorDepth.Depth16Bit;
			// The size is set before any image is added, so every image is fitted to the largest
			// one.
			_ratingToolBar.ImageList.ImageSize = 
				new Size(RatingImageMap.GetInstance().MaxWidth,
				RatingImageMap.GetInstance().MaxHeight);
			_ratingToolBar.ImageList.TransparentColor = Color.Transparent;
			for (int index = 0; index < images.Count; ++index)
			{
				ToolBarButton button = new ToolBarButton();
				button.ImageIndex = index;
				_ratingToolBar.ImageList.Images.Add((Image)images[index]);
				_ratingToolBar.Buttons.Add(button);
			}
			Controls.Add(_ratingToolBar);
		}
		
		/// <summary> 
		/// Indicates the event order:
		/// BeforeNavigate2->NavigateComplete1->
		/// DocumentComplete.
		/// </summary>
		private void NavigateComplete(object sender, ref Object args)
		{
			// Check to see if it is the main document is complete
			// and if it is us.
			IWebBrowser2 app = (IWebBrowser2)sender;
			// Only navigations in this band's own browser with the primary toolbar count; events
			// from other browsers are ignored.
			if ((app.ToolBar == (int) IeToolbarInfo.ToolBar.Primary) &&
				(app == Explorer.Application))
			{
				// The controls depend on a valid window for their
				// handle, so if WM_SHOWWINDOW is received before the navigation
				// complete we need to make sure to enable after the navigate
				// complete message is recieved.
				Enabled = true;
				// If the previous page was rated, the toolbar returns to the picture's place so
				// the new page can be rated.
				if (Controls.Contains(_ratingPicture))
				{
					SuspendLayout();
					Controls.Remove(_ratingPicture);
					Controls.Add(_ratingToolBar);
					_ratingToolBar.Bounds = _ratingPicture.Bounds;
					ResumeLayout(false);
				}
			}
		}
		
		/// <summary>
		/// Indicates the event order:
		/// BeforeNavigate2->NavigateComplete1->
		/// DocumentComplete.
		/// </summary> 
		private void BeforeNavigate(Object pDisp, ref Object url, ref Object flags,
			ref Object targetFrameName, ref Object postData, ref Object headers,
			ref Boolean cancel)
		{
			// Not entirely accurate check to see if the location
			// is changing. BeforeNavigate fires for frames but this
			// is a workaround. Its rumored that IE6 corrects this.
			IWebBrowser2 app = (IWebBrowser2)pDisp;
			// Each qualifying navigation replaces _match, possibly with null, so a rating carries
			// the UID of the last page reached this way; removal also means each queued launch is
			// matched only once.
			if ((app.ToolBar == (int) IeToolbarInfo.ToolBar.Primary) &&
				(app == Explorer.Application) &&
				(!app.Busy))
			{
				_match = RemoveViewerLaunch(url.ToString());
			}
		}

		/// <summary>
		/// This method finds an already running instance of Aware
		/// with the specified window title.
		/// </summary>
		/// <returns>The handle of the running Aware instance.  Causes an
		/// error if there is an aware process but not a pricnical window.</returns>
		private IntPtr GetRunningAwareHwnd()
		{
			// Process names carry no extension while ModuleName does, hence "aware" here and
			// AWARE_EXE below.
			Diag.Process[] procs = Diag.Process.GetProcessesByName("aware");
			if (procs == null)
			{
				// This should never happen.
				throw new FatalException("Procs array is null.");
			}

			// For each process that is a main module and an aware.exe,
			// we get its window hWnd.
			try
			{
				foreach (System.Diagnostics.Process proc in procs)
				{
					// This checks to see if the process has a main module.
					if (proc.Id != 0)
					{
						if (proc.MainModule.ModuleName.ToLower().Equals(AWARE_EXE))
						{
							// The first aware.exe found wins; MainWindowHandle is zero while it has no
							// main window yet, which callers treat the same as no process.
							return proc.MainWindowHandle;
						}
					}
				}
			}
			finally
			{
				// Each process object holds a native handle, so all of them are released, the one
				// whose window is returned as well.
				foreach (Diag.Process proc in procs)
				{
					proc.Dispose();
				}
			}

			// Could not find the window as a valid open proc, return null
			// to allow the caller to try launching another instance.
			return IntPtr.Zero;
		}

		/// <summary>
		/// This finds a valid Aware window.  If no aware process is open it
		/// attempts to start the aware process.
		/// </summary>
		/// <returns>The window messages should be sent to.</returns>
		private IntPtr GetAwareHwnd()
		{
			// Try and find an aware process that is already open
			IntPtr hWnd = GetRunningAwareHwnd();

			// If the aware process was not found, try to start another
			if (hWnd == IntPtr.Zero)
			{
				// Without the install directory there is no path to start aware.exe from.
				string installDir = EnvironmentFacade.InstallDirectory;
				if (installDir == null)
				{
					// If the install dir is null, we will be unable
					// to find aware.exe so we can't start it.
					throw new WarningException("Unable to find the Aware installation directory.");
				}

				try
				{
					// Start the process
					Diag.Process proc = Diag.Process.Start(Path.Combine(installDir, AWARE_EXE));

					// check its existance, because Aware exits when it
					// finds another instance of itself running, we can't
					// sit around and wait for it to exit, we wait for
					// it to find a running instance within a timeout period.
					for (int totalWaitTime = 0;
						 totalWaitTime < RATING_TIMEOUT &&
						 !proc.HasExited &&
						 hWnd == IntPtr.Zero;
						 totalWaitTime += POLLING_INTERVAL)
					{
						// At most 30000 / 1000 = 30 polls, about 30 seconds; the loop ends early
						// once a window appears or the started process exits.
						Thread.Sleep(POLLING_INTERVAL);
						hWnd = GetRunningAwareHwnd();
					}
					// Release the process object and its handle once the wait is over.
					proc.Dispose();
				}
				catch (Exception e)
				{
					// Any failure while starting or polling becomes a warning, so OnButtonClick
					// reports it in a message box instead of letting it escape.
					throw new WarningException("Failed to launch Aware.", e);
				}
			}

			if (hWnd == IntPtr.Zero)
			{
				throw new WarningException(
					"Aware must be running in order to rate pages.");
			}

			return hWnd;
		}

		/// <summary>
		/// This method checks each button in the toolbar and disables all
		/// enables all the buttons if the toolbar is enabled.
		/// </summary>
		/// <param name="sender">The toolbar which is changing state.</param>
		/// <param name="args">The arguments from the event.</param>
		private void ToolbarEnabled(object sender, EventArgs args)
		{
			// Wired to EnabledChanged, so the buttons always follow the toolbar's own enabled
			// state.
			ToolBar toolbar = (ToolBar) sender;
			foreach (ToolBarButton button in toolbar.Buttons)
			{
				button.Enabled = toolbar.Enabled;
			}
		}

		/// <summary>
		/// This is the event thrown when someone clicks the toolbar.  This gets
		/// whatever is in the URL field and encodes that and the index of the toolbar
		/// as a COPYDATA message.
		/// </summary>
		/// <param name="sender">The toolbar which was clicked.</param>
		/// <param name="e">The toolbar button which was clicked.</param>
		private void OnButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			try
			{
				// Aware is located or started first; if that fails, nothing has been allocated
				// yet.
				IntPtr hWnd = GetAwareHwnd();
				BrowserRating rating = new BrowserRating();
				// This adds the viewer launch information.
				if (_match != null)
				{
					rating.UID = _match.UID;
				}
				rating.Location = Explorer.LocationURL;
				// ImageToRating compares by reference, which works because Images holds the map's
				// own instances; the first button gives rating 2.
				rating.PageRating = RatingImageMap.GetInstance().ImageToRating((Image)
					RatingImageMap.GetInstance().Images[e.Button.ImageIndex]);
				// Combo index 0 "Current" becomes CURRENT (1) and index 1 "File Later" becomes
				// FILE_LATER (2); the +1 skips INVALID, so the item order must match the enum.
				rating.PageDestination = (BrowserRating.Destination)
					(_destCombo.SelectedIndex + 1);
				BrowserRating.COPYDATASTRUCT copyData = rating.Encode();
				IntPtr result = SendMessage(hWnd, BrowserRating.WM_COPYDATA, Handle,
					ref copyData);
				// WM_COPYDATA is sent synchronously, so the receiver is done with the buffer when
				// SendMessage returns; Encode allocated it with AllocHGlobal, which
				// FreeHGlobal releases.
				Marshal.FreeHGlobal(copyData.lpData);
				// A zero reply means Aware refused the rating, and the toolbar stays in place.
				if (result == BrowserRating.FALSE)
				{
					throw new WarningException("Aware was unable to rate the document");
				}

				// Set the picture box with the image at the correct location and
				// swap it in for the tool bar.
				SuspendLayout();
				// The picture takes the toolbar's exact bounds so it occupies the same spot; this
				// happens only after Aware accepted the rating.
				_ratingPicture.Bounds = _ratingToolBar.Bounds;
				Controls.Remove(_ratingToolBar);
				Controls.Add(_ratingPicture);
				_ratingPicture.Image = (Image)
					RatingImageMap.GetInstance().Images[e.Button.ImageIndex];
				ResumeLayout(false);
			}
			catch (WarningException exception)
			{
				MessageBox.Show(this, exception.Message, exception.Category,
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// This removes the given URL if it is stored in the viewer launch queue.
		/// </summary>
		/// <param name="url">The URL which should be removed.</param>
		/// <returns>The URL if it is present and removed, null otherwise.</returns>
		private ViewerLaunch RemoveViewerLaunch(String url)
		{
			try
			{
				// ViewerLaunch equality uses only the start location, so this probe without a UID
				// finds the queued entry, and the returned object carries the importer's UID.
				ViewerLaunch launch = new ViewerLaunch(new Uri(url));
				// Remove waits on the queue file lock, so this navigation handler can block while
				// another process holds the file.
				return (ViewerLaunch) new SharableQueue(EnvironmentFacade.QueueFile).Remove(launch);
			}
			catch (IOException)
			{
				// The URL is not likely missing from the queue file because it wasn't
				// imported.  All IO exceptions are irrelevant, and this method returns
				// a null either way.
				return null;
			}
		}

		#region Windows Forms Designer Generated Code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._destCombo = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// _destCombo
			// 
			this._destCombo.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this._destCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._destCombo.ItemHeight = 13;
			this._destCombo.Items.AddRange(new object[] {
															"Current",
															"File Later"});
			this._destCombo.Location = new System.Drawing.Point(8, 3);
			this._destCombo.Name = "_destCombo";
			this._destCombo.Size = new System.Drawing.Size(121, 21);
			this._destCombo.TabIndex = 1;
			this.Controls.Add(this._destCombo);
			this.MaxSize = new System.Drawing.Size(248, 26);
			this.MinSize = new System.Drawing.Size(248, 26);
			this.Name = "AwareBar";
			this.Size = new System.Drawing.Size(248, 26);
			this.Title = "Aware";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
