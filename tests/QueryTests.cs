using System;
using System.Collections;
using System.IO;
using System.Reflection;
using com.renbeNor.aware.domainFacade;
using Xunit;

namespace aware.Tests
{
	public class QueryTests : IDisposable
	{
		private readonly string results = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

		public QueryTests()
		{
			Directory.CreateDirectory(results);
			File.WriteAllText(Path.Combine(results, "a.txt"), "A quick brown fox.");
			File.WriteAllText(Path.Combine(results, "b.txt"), "Quick green turtles.");
			File.WriteAllText(Path.Combine(results, "c.txt"), "A lazy dog.");
			Environment.SetEnvironmentVariable("AWARE_SEARCH_DOCUMENTS", results);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("AWARE_SEARCH_DOCUMENTS", null);
			Directory.Delete(results, true);
		}

		/// <summary>The names of the result documents the query finds.</summary>
		private static ArrayList Found(AnchoredQuery query)
		{
			return SearchEngineTests.Search(new LocalSearchEngine(), query.GetQuery());
		}

		[Fact]
		public void IncludedAndExcludedTermsDecideWhichResultsMatch()
		{
			SearchQuery search = TermTests.NewSearch();
			TermTests.AddText(search.UID, TermTests.LikedText, DocumentRatingConsts.POSITIVE_RATING);
			TermTests.AddText(search.UID, TermTests.DislikedText, DocumentRatingConsts.NEGATIVE_RATING);
			CommandHistory.Instance().Record(new SearchQuery.QueryFieldCommand(search, "Quick -\"green turtles\"", null), "query");
			CommandHistory.Instance().Record(new SearchQuery.SearchCommand(search, true, null), "search");

			AnchoredQuery typed = (AnchoredQuery)search.GetPendingResults()[0];
			Assert.Equal(new object[] { "a.txt" }, Found(typed).ToArray());
			Assert.Equal(new object[] { "a.txt", "b.txt" }, Found(new AnchoredQuery(search.GetTermRegistry(), "quick")).ToArray());

			TermIndex index = search.TermCollection;
			Assert.Equal(index.MaxLevel, index.GetLevel("quick"));
			Assert.Equal(index.MinLevel, index.GetLevel("green turtles"));
			foreach (AnchoredQuery candidate in search.GetPendingResults())
			{
				Assert.Equal(typed.LeftItems()[0], candidate.LeftItems()[0]);
				Assert.Equal(typed.RightItems()[0], candidate.RightItems()[0]);
			}

			ArrayList terms = search.GetLastIndex().GetMatcher().Match("The quick brown fox met green turtles");
			Assert.Equal(2, terms.Count);
			Assert.Contains(new WordPair("the quick brown fox"), terms.ToArray());
			Assert.Contains(new WordPair("green turtles"), terms.ToArray());
		}

		[Fact]
		public void AQueryNeedsATermToLookForAndTermsNameOneTermEach()
		{
			SearchQuery search = TermTests.NewSearch();
			Assert.Throws<ValidationException>(() => new AnchoredQuery(search.GetTermRegistry(), "-turtles"));
			Assert.Throws<ValidationException>(() =>
				CommandHistory.Instance().Record(new SearchQuery.SearchCommand(search, true, null), "search"));

			TermManager.GetInstance().AddTerms(search.UID, new ArrayList(new object[] { new TermManager.TermItem("green turtles") }));
			Assert.Equal(1, search.TermCollection.BuildTermMap(new ArrayList(new object[] { "Green  Turtles" })).Count);
			Assert.Throws<ValidationException>(() => search.TermCollection.BuildTermMap(new ArrayList(new object[] { "blue whale" })));

			Item wind = new Item("wind");
			search.GetTermRegistry().SetEngine("wind", wind);
			Assert.Same(wind, search.GetTermRegistry().GetEngine("wind"));
		}

		[Fact]
		public void CandidateQueriesTakeEveryTermCountOfTheDistribution()
		{
			// the search run draws the term count of each random candidate query from its count source
			object source = Activator.CreateInstance(typeof(SearchQuery).GetNestedType("RandomCount", BindingFlags.NonPublic));
			PropertyInfo count = source.GetType().GetProperty("Count");
			ArrayList drawn = new ArrayList();
			for (int i = 0; i < 1000; i++)
			{
				drawn.Add(count.GetValue(source, null));
			}
			for (int i = 1; i <= 9; i++)
			{
				Assert.Contains(i, drawn.ToArray());
			}
		}
	}
}
