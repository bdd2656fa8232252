using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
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

		[Fact]
		public void LaunchWaitsForTheQueueThatAnotherHolds()
		{
			ViewerLaunch launch = new ViewerLaunch(new Uri("http://example.org/held.html"));
			launch.UID = 79;
			SharableQueue queue = new SharableQueue(EnvironmentFacade.QueueFile);
			Task enqueue;
			using (new FileStream(EnvironmentFacade.QueueFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
			{
				enqueue = Task.Run(() => queue.Enqueue(launch));
				Thread.Sleep(300);
			}
			enqueue.Wait();
			Assert.Equal(79UL, ((ViewerLaunch)queue.Remove(launch)).UID);
		}

		private static IntPtr Receive(BrowserRating rating)
		{
			BrowserRating.COPYDATASTRUCT data = rating.Encode();
			try
			{
				return MainForm.ReceiveRating(ref data);
			}
			finally
			{
				Marshal.FreeHGlobal(data.lpData);
			}
		}

		[Fact]
		public void ProgramRatesTheDocumentOfTheUidItReceives()
		{
			ResourceFolder folder = DomainTests.AddFolder(ConnectionState.GetInstance().GetProfile()[0]);
			string page = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".html");
			File.WriteAllText(page, "<html>solar</html>");
			DocumentService.GetInstance().ApplyChanges(0, new ArrayList { new DocumentService.AddDocumentChange(folder.UID, new Uri(page), DocumentRatingConsts.UNRATED_RATING, "test") });
			Document2 document = (Document2)folder.GetDocumentFolder().Documents[0];

			BrowserRating rating = new BrowserRating();
			rating.Location = new Uri(page).AbsoluteUri;
			rating.UID = document.UID;
			rating.PageRating = DocumentRatingConsts.NEGATIVE_RATING;
			rating.PageDestination = BrowserRating.Destination.CURRENT;

			Assert.Equal(BrowserRating.TRUE, Receive(rating));
			Assert.Equal(Document2.RatingLevel.Negative, document.Rating);
		}

		[Fact]
		public void ProgramFilesAPageItDoesNotHoldForLaterAndRefusesWhatItCannotRead()
		{
			string page = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".html");
			File.WriteAllText(page, "<html>wind</html>");
			BrowserRating rating = new BrowserRating();
			rating.Location = new Uri(page).AbsoluteUri;
			rating.PageRating = DocumentRatingConsts.POSITIVE_RATING;
			rating.PageDestination = BrowserRating.Destination.FILE_LATER;
			DocumentFolder later = ConnectionState.GetInstance().GetConnectionSettings().GetTermIndex();

			Assert.Equal(BrowserRating.TRUE, Receive(rating));
			Assert.Contains(later.Documents.Cast<Document2>(), document => document.GetFileLocation() == new Uri(page));

			string accented = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "-caf\u00e9.html");
			File.WriteAllText(accented, "<html>snow</html>");
			rating.Location = new Uri(accented).ToString();
			Assert.Equal(BrowserRating.TRUE, Receive(rating));
			Assert.Contains(later.Documents.Cast<Document2>(), document => document.GetFileLocation() == new Uri(accented));

			BrowserRating.COPYDATASTRUCT data = rating.Encode();
			Marshal.FreeHGlobal(data.lpData);
			data.lpData = Marshal.StringToHGlobalAnsi("not a rating");
			data.cbData = 12;
			try
			{
				Assert.Equal(BrowserRating.FALSE, MainForm.ReceiveRating(ref data));
			}
			finally
			{
				Marshal.FreeHGlobal(data.lpData);
			}
		}
	}
}
