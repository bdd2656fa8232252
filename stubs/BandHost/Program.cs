// The host's part for the toolbar band, as Internet Explorer plays it: a browser window loads the
// band, gives it its site, goes to a page that the program queued and lets the user press a
// rating button.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using com.renbeNor.aware.domainFacade;
using com.renbeNor.aware.presentation.toolbar;
using SHDocVw;

public static class Program
{
	/// <summary>
	/// BandHost page: goes to a page that the program queued when it opened the document in the browser.
	/// BandHost [page uid]: queues the page (default: a new page in the temp folder) with the UID (default
	/// 1) itself first, as the program does.
	/// </summary>
	[STAThread]
	public static int Main(string[] args)
	{
		string page = args.Length > 0 ? Path.GetFullPath(args[0]) : WritePage();

		if (args.Length != 1)
		{
			// The program's part (OpenDocumentCommand): the launch goes into the shared queue.
			ViewerLaunch launch = new ViewerLaunch(new Uri(page));
			launch.UID = args.Length > 1 ? ulong.Parse(args[1]) : 1;
			new SharableQueue(EnvironmentFacade.QueueFile).Enqueue(launch);
			Console.WriteLine("queued: {0} as UID {1} in {2}", launch.StartLocation, launch.UID, EnvironmentFacade.QueueFile);
		}

		// Internet Explorer loads the band, sizes it from its band info and gives it its site.
		WebBrowserClass browser = new WebBrowserClass();
		Form window = new Form();
		window.Text = "Internet Explorer";
		AwareBar band = new AwareBar();
		DESKBANDINFO info = new DESKBANDINFO();
		info.dwMask = DBIM.MINSIZE | DBIM.ACTUAL | DBIM.TITLE;
		band.GetBandInfo(0, 0, ref info);
		band.SetSite(new BandSite(browser));
		window.Controls.Add(band);
		band.Size = new System.Drawing.Size(info.ptActual.X, info.ptActual.Y);
		window.Show();
		band.ShowDW(true);
		Console.WriteLine("band: {0}, {1}x{2}, enabled {3}", info.wszTitle, info.ptActual.X, info.ptActual.Y, band.Enabled);

		object none = null;
		browser.Navigate(page, ref none, ref none, ref none, ref none);
		Console.WriteLine("navigated: {0}, enabled {1}, launch taken: {2}", browser.LocationURL, band.Enabled,
			band.MatchedLaunch == null ? "none" : "UID " + band.MatchedLaunch.UID);

		// The user presses the first rating button and closes the warning the band may show.
		ToolBar ratings = FindToolBar(band);
		Timer closer = new Timer();
		closer.Interval = 200;
		closer.Tick += delegate { CloseWarning(window); };
		closer.Start();
		typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.Instance | BindingFlags.NonPublic)
			.Invoke(ratings, new object[] { new ToolBarButtonClickEventArgs(ratings.Buttons[0]) });
		closer.Stop();
		Console.WriteLine("rating delivered: {0}", band.Controls.Contains(ratings) ? "no, the rating buttons stay" : "yes");

		band.ShowDW(false);
		band.SetSite(null);
		band.CloseDW(0);
		window.Close();
		return 0;
	}

	private static string WritePage()
	{
		string page = Path.Combine(Path.GetTempPath(), "aware-band-page.html");
		File.WriteAllText(page, "<html><body>A page the program opened.</body></html>");
		return page;
	}

	private static ToolBar FindToolBar(Control band)
	{
		foreach (Control control in band.Controls)
		{
			if (control is ToolBar)
			{
				return (ToolBar)control;
			}
		}
		throw new InvalidOperationException("The band shows no rating buttons.");
	}

	/// <summary>
	/// Closes the first window other than the browser's, saying its caption.
	/// </summary>
	private static void CloseWarning(Form browserWindow)
	{
		foreach (Form form in Application.OpenForms)
		{
			if (form != browserWindow && form.Visible)
			{
				Console.WriteLine("warning shown: {0}", form.Text);
				form.Close();
				return;
			}
		}
	}
}
