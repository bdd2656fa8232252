using System;
using System.Collections;
using System.IO;
using System.Xml;
using com.renbeNor.aware.ifSearchEng;
using Xunit;

namespace aware.Tests
{
	public class SearchEngineTests : IDisposable
	{
		private string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("AWARE_SEARCH_UPDATES", null);
			Environment.SetEnvironmentVariable("AWARE_SEARCH_DOCUMENTS", null);
			Directory.Delete(root, true);
		}

		private string Folder(string name)
		{
			return Directory.CreateDirectory(Path.Combine(root, name)).FullName;
		}

		private static void WriteConfig(string path, string version)
		{
			using (XmlTextWriter writer = new XmlTextWriter(path, null))
			{
				writer.WriteStartElement(StringDecoder.Decode("\t?;(92\t5/(9?)"));
				writer.WriteAttributeString(StringDecoder.Decode(",?()354"), version);
				writer.WriteEndElement();
			}
		}

		internal static ArrayList Search(ISearchEngine engine, QueryNode query)
		{
			return Titles(engine, engine.SubmitQuery(query));
		}

		/// <summary>The titles of the results the engine gives for a submitted query.</summary>
		internal static ArrayList Titles(ISearchEngine engine, QueryState state)
		{
			ArrayList found = new ArrayList();
			while (!state.Finished)
			{
				foreach (SearchResult result in engine.GetResults(state, out state))
				{
					found.Add(result.Title);
				}
			}
			return found;
		}

		[Fact]
		public void UpdatesInTheUpdateSourceAreCountedAppliedAndCommitted()
		{
			string config = Folder("SE");
			string configFile = Path.Combine(config, "SearchSources.xml");
			WriteConfig(configFile, "1");
			string full = Folder(Path.Combine("updates", "full", "1"));
			WriteConfig(Path.Combine(full, "SearchSources.xml"), "2");
			WriteConfig(Path.Combine(Folder(Path.Combine("updates", "delta", "2")), "SearchSources.xml"), "3");

			bool accessible;
			ConfigStore store = new ConfigStore(config);
			Assert.False(store.IsAvailable());
			Assert.Equal(0, store.GetNumUpdates(out accessible));
			Assert.False(accessible);

			Environment.SetEnvironmentVariable("AWARE_SEARCH_UPDATES", Path.Combine(root, "updates"));
			store.Load();
			Assert.Equal(1, store.GetNumUpdates(out accessible));
			Assert.True(store.ApplyUpdate(0));
			Assert.NotEqual(File.ReadAllText(Path.Combine(full, "SearchSources.xml")), File.ReadAllText(configFile));
			Assert.True(store.Commit());
			Assert.Equal(File.ReadAllText(Path.Combine(full, "SearchSources.xml")), File.ReadAllText(configFile));
			ConfigStore reopened = new ConfigStore(config);
			reopened.Load();
			Assert.Equal(0, reopened.GetNumUpdates(out accessible));

			Hashtable versions = new Hashtable();
			versions.Add("SearchSources.xml", "1");
			Assert.Equal(0, new ChangeTracker(versions, config).GetNumUpdates(out accessible));
			versions["SearchSources.xml"] = "2";
			ChangeTracker tracker = new ChangeTracker(versions, config);
			Assert.Equal(1, tracker.GetNumUpdates(out accessible));
			Assert.True(tracker.ApplyUpdate(0));
			Assert.Equal(File.ReadAllText(Path.Combine(root, "updates", "delta", "2", "SearchSources.xml")), File.ReadAllText(configFile));
		}
	}
}
