using System;
using System.IO;
using com.renbeNor.aware.domainFacade;
using com.renbeNor.aware.presentation.toolbar;
using SHDocVw;
using Xunit;

namespace aware.Tests
{
	public class ToolbarBandTests
	{
		/// <summary>
		/// Queues a launch of a new page as the program does when it opens a document, and
		/// navigates a browser with a band there.
		/// </summary>
		private static AwareBar NavigateQueued(ulong uid, string navigateTo, out ViewerLaunch queued)
		{
			queued = new ViewerLaunch(new Uri(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".html")));
			queued.UID = uid;
			new SharableQueue(EnvironmentFacade.QueueFile).Enqueue(queued);

			WebBrowserClass browser = new WebBrowserClass();
			AwareBar band = new AwareBar();
			band.SetSite(new BandSite(browser));
			object none = null;
			browser.Navigate(navigateTo ?? queued.StartLocation.LocalPath, ref none, ref none, ref none, ref none);
			return band;
		}

		[Fact]
		public void BandTakesTheLaunchOfThePageItsBrowserGoesTo()
		{
			ViewerLaunch queued;
			using (AwareBar band = NavigateQueued(77, null, out queued))
			{
				Assert.Equal(77UL, band.MatchedLaunch.UID);
				Assert.True(band.Enabled);
				Assert.Null(new SharableQueue(EnvironmentFacade.QueueFile).Remove(queued));
			}
		}

		[Fact]
		public void LaunchOfAnotherPageStaysQueued()
		{
			ViewerLaunch queued;
			using (AwareBar band = NavigateQueued(78, "http://example.org/other.html", out queued))
			{
				Assert.Null(band.MatchedLaunch);
				Assert.Equal(78UL, ((ViewerLaunch)new SharableQueue(EnvironmentFacade.QueueFile).Remove(queued)).UID);
			}
		}
	}
}
