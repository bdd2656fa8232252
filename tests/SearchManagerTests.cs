using System;
using System.Collections;
using System.IO;
using System.Xml;
using com.renbeNor.aware.domain;
using Xunit;

namespace aware.Tests
{
	public class SearchManagerTests : IDisposable
	{
		private string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("AWARE_SEARCH_UPDATES", null);
		}

		/// <summary>
		/// Makes the stand-in engine and a configuration the next full update of the program.
		/// </summary>
		internal static string PublishEngine(string root, string stream)
		{
			string full = Path.Combine(root, "full", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(full);
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LocalSearchEngine.dll"), Path.Combine(full, "LocalSearchEngine.dll"));
			string version = Guid.NewGuid().ToString("N");
			UpdateServer.WriteConfiguration(Path.Combine(full, "SearchSources.xml"), version, stream);
			Environment.SetEnvironmentVariable("AWARE_SEARCH_UPDATES", root);
			return version;
		}

		[Fact]
		public void RefreshLoadsTheEngineAndReportsAChangedConfiguration()
		{
			string version;
			SearchManager manager = LoadEngine(root, out version);
			Assert.True(manager.ContainsGroup("Web"));
			Assert.Equal("Local documents", manager.GetDisplayNames()["Local"]);
			Assert.Equal("Web", CacheService.Instance.GetDefaultKey());
			Assert.Equal(new object[] { "Local" }, CacheService.Instance.LookupValues("Web").ToArray());

			int notes = BackendService.GetInstance().GetNotifications().Count;
			int told = 0;
			BackendService.NotificationHandler tell = delegate() { told++; };
			BackendService.GetInstance().AddNotificationHandler(tell);
			string delta = Path.Combine(root, "delta", version);
			Directory.CreateDirectory(delta);
			UpdateServer.WriteConfiguration(Path.Combine(delta, "SearchSources.xml"), Guid.NewGuid().ToString("N"), "News");
			bool offered = false;
			SearchManager.UpdateCallback handler = delegate(SearchManager.UpdateEventArgs args) { offered = true; args.Callback(); };
			manager.AddUpdateHandler(handler);
			try { manager.Refresh(); } finally { manager.RemoveUpdateHandler(handler); }
			Assert.True(offered);
			Assert.True(manager.ContainsGroup("News"));
			Assert.False(manager.ContainsGroup("Web"));
			BackendService.GetInstance().RemoveNotificationHandler(tell);
			Assert.Equal(notes + 1, BackendService.GetInstance().GetNotifications().Count);
			Assert.Equal(1, told);
		}
			/// <summary>Loads the stand-in engine into the search configuration.</summary>
		internal static SearchManager LoadEngine(string root, out string version)
		{
			SearchManager manager = SearchManager.Instance;
			version = PublishEngine(root, "Web");
			SearchManager.UpdateCallback apply = delegate(SearchManager.UpdateEventArgs args) { args.Callback(); };
			manager.AddUpdateHandler(apply);
			try { manager.Refresh(); } finally { manager.RemoveUpdateHandler(apply); }
			return manager;
		}

		[Fact]
		public void QueriesReturnTheEngineResultsForTheWordsAsked()
		{
			string version;
			SearchManager manager = LoadEngine(root, out version);
			string documents = Path.Combine(root, "documents");
			Directory.CreateDirectory(documents);
			File.WriteAllText(Path.Combine(documents, "a.txt"), "Solar panels on a roof.");
			File.WriteAllText(Path.Combine(documents, "b.txt"), "Wind turbines.");
			Environment.SetEnvironmentVariable("AWARE_SEARCH_DOCUMENTS", documents);
			try
			{
				AnchoredQuery solar = new AnchoredQuery(new EngineRegistry(), "solar");
				AnchoredQuery absent = new AnchoredQuery(new EngineRegistry(), "zebra");
				ArrayList answers = manager.RunQueries(new ArrayList { solar, absent }, new ArrayList { "Local" });
				Assert.Equal(new object[] { "a.txt" }, Titles((Hashtable)answers[0]).ToArray());
				Assert.Empty(Titles((Hashtable)answers[1]));

				Assert.Throws<CategorizedException>(() => manager.RunQueries(new ArrayList { solar }, new ArrayList()));
				Assert.Throws<ValidationException>(() => manager.RunQueries(new ArrayList { solar }, new ArrayList { "Nowhere" }));
			}
			finally
			{
				Environment.SetEnvironmentVariable("AWARE_SEARCH_DOCUMENTS", null);
			}
		}

		private static ArrayList Titles(Hashtable answer)
		{
			ArrayList titles = new ArrayList();
			foreach (DictionaryEntry entry in answer)
			{
				titles.AddRange(SearchEngineTests.Titles((com.renbeNor.aware.ifSearchEng.ISearchEngine)entry.Key, (com.renbeNor.aware.ifSearchEng.QueryState)entry.Value));
			}
			return titles;
		}
	}
}
