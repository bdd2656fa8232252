using System;
using System.Collections;
using System.IO;
using Xunit;

namespace aware.Tests
{
	public class SearchIndexTests : IDisposable
	{
		readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

		public SearchIndexTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		static ArrayList Ids(params ulong[] ids)
		{
			return new ArrayList(ids);
		}

		SearchIndex Filled()
		{
			SearchIndex index = new SearchIndex(dir);
			index.Add("apple banana cherry", 1, 10);
			index.Add("banana grape melon", 2, 20);
			index.Add("banana lemon", 2, 21);
			return index;
		}

		[Fact]
		public void DocumentsAreFoundByAnyWordTheyHoldWithinTheIdsAsked()
		{
			SearchIndex index = Filled();
			Assert.Equal(Ids(10), index.FindInDocuments("apple", Ids(10, 20)));
			Assert.Equal(Ids(10), index.FindInDocuments("cherry", Ids(10, 20)));
			Assert.Equal(Ids(20), index.FindInDocuments("banana", Ids(20)));
			Assert.Equal(Ids(20), index.FindInContext("melon", Ids(1, 2)));
		}

		[Fact]
		public void RemovedDocumentsAreNoLongerFound()
		{
			SearchIndex index = Filled();
			index.Remove(10UL);
			Assert.Empty(index.FindInDocuments("apple", Ids(10, 20, 21)));
			index.Remove(Ids(2));
			Assert.Empty(index.FindInContext("banana", Ids(1, 2)));
		}

		[Fact]
		public void IndexSurvivesFlushAndReopening()
		{
			SearchIndex index = Filled();
			index.Remove(20UL);
			index.Flush();

			SearchIndex reopened = new SearchIndex(dir);
			Assert.Equal(Ids(10), reopened.FindInDocuments("cherry", Ids(10, 20, 21)));
			Assert.Empty(reopened.FindInDocuments("melon", Ids(10, 20, 21)));
			reopened.Add("plum", 3, 30);
			reopened.Flush();
			SearchIndex again = new SearchIndex(dir);
			Assert.Equal(Ids(30), again.FindInContext("plum", Ids(3)));
			Assert.Equal(Ids(10), again.FindInDocuments("cherry", Ids(10, 30)));
		}

		[Fact]
		public void SixHundredDocumentsIndexedOneByOneAreAllFound()
		{
			SearchIndex index = new SearchIndex(dir);
			ArrayList ids = new ArrayList();
			for (ulong id = 1; id <= 600; id++)
			{
				// as Document2.UpdateIndex does: the document's old entry goes before its text is added
				index.Remove(id);
				index.Add("report " + id, 1, id);
				ids.Add(id);
			}
			Assert.Equal(600, index.FindInDocuments("report", ids).Count);
		}
	}
}
