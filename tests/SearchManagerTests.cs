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

		// A configuration with one stand-in engine and one stream holding it.
		internal static void WriteConfig(string path, string version, string stream)
		{
			using (XmlTextWriter writer = new XmlTextWriter(path, null))
			{
				writer.WriteStartElement(StringDecoder.Decode("\t?;(92\t5/(9?)"));
				writer.WriteAttributeString(StringDecoder.Decode(",?()354"), version);
				writer.WriteStartElement(StringDecoder.Decode("\t?;(92\u001F4=34?)"));
				WriteEngine(writer);
				writer.WriteEndElement();
				writer.WriteStartElement(StringDecoder.Decode("\t?;(92\u001D(5/*34=)"));
				writer.WriteStartElement(StringDecoder.Decode("=(5/*34="));
				writer.WriteAttributeString(StringDecoder.Decode("4;7?"), stream);
				writer.WriteAttributeString(StringDecoder.Decode(">?<;/6."), StringDecoder.Decode("#?)"));
				WriteEngine(writer);
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
		}

		private static void WriteEngine(XmlTextWriter writer)
		{
			writer.WriteStartElement(StringDecoder.Decode("?4=34?"));
			writer.WriteAttributeString(StringDecoder.Decode("4;7?"), "Local");
			writer.WriteAttributeString(StringDecoder.Decode(">3)*6;#\u0014;7?"), "Local documents");
			writer.WriteEndElement();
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
			WriteConfig(Path.Combine(full, "SearchSources.xml"), version, stream);
			Environment.SetEnvironmentVariable("AWARE_SEARCH_UPDATES", root);
			return version;
		}

		[Fact]
		public void RefreshLoadsTheEngineAndReportsAChangedConfiguration()
		{
			SearchManager manager = SearchManager.Instance;
			string version = PublishEngine(root, "Web");
			manager.Refresh();
			if (!manager.ContainsGroup("Web"))
			{
				// engines were loaded by an earlier refresh: the full update is offered instead
				SearchManager.ErrorCallback apply = delegate(SearchManager.ErrorEventArgs args) { args.Callback(); };
				manager.AddErrorHandler(apply);
				try { manager.Refresh(); } finally { manager.RemoveErrorHandler(apply); }
			}
			Assert.True(manager.ContainsGroup("Web"));
			Assert.Equal("Local documents", manager.GetDisplayNames()["Local"]);
			Assert.Equal("Web", CacheService.Instance.a());
			Assert.Equal(new object[] { "Local" }, CacheService.Instance.LookupValues("Web").ToArray());

			int notes = BackendService.GetInstance().a().Count;
			string delta = Path.Combine(root, "delta", version);
			Directory.CreateDirectory(delta);
			WriteConfig(Path.Combine(delta, "SearchSources.xml"), Guid.NewGuid().ToString("N"), "News");
			bool offered = false;
			SearchManager.ErrorCallback handler = delegate(SearchManager.ErrorEventArgs args) { offered = true; args.Callback(); };
			manager.AddErrorHandler(handler);
			try { manager.Refresh(); } finally { manager.RemoveErrorHandler(handler); }
			Assert.True(offered);
			Assert.True(manager.ContainsGroup("News"));
			Assert.False(manager.ContainsGroup("Web"));
			Assert.Equal(notes + 1, BackendService.GetInstance().a().Count);
		}
	}
}
