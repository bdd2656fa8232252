using System;
using System.Collections;
using System.IO;
using com.renbeNor.aware.domainFacade;
using Xunit;

namespace aware.Tests
{
	public class PhraseTests
	{
		[Fact]
		public void RecurringPhrasesAreScoredForTheDocumentsTheyCameFrom()
		{
			string path = Path.GetTempFileName();
			File.WriteAllText(path, TermTests.LikedText);
			ArrayList texts = new ArrayList();
			foreach (WeightedPhrase phrase in new PhraseExtractor(path).DocPhrases)
			{
				texts.Add(phrase.GetText());
			}
			Assert.True(texts.Contains(TermTests.Words("the quick brown fox")));
			Assert.False(texts.Contains(TermTests.Words("lazy dog")));

			SearchQuery search = TermTests.NewSearch();
			TermTests.AddText(search.UID, TermTests.LikedText, DocumentRatingConsts.POSITIVE_RATING);
			TermTests.AddText(search.UID, TermTests.DislikedText, DocumentRatingConsts.NEGATIVE_RATING);
			TermIndex2 store = search.GetTermStore();
			Assert.True(store.GetScore(TermTests.Words("the quick brown fox")).Score > 0);
			Assert.True(store.GetScore(TermTests.Words("slow green turtles")).Score < 0);
			Assert.Equal(0, store.GetScore("blue whale").Score);
			Assert.Equal(1u, store.NumNegativeDocs);

			TermIndex index = search.TermCollection;
			Assert.True(index.GetLevel("the quick brown fox") > index.CenterLevel);
			Assert.True(index.GetLevel("slow green turtles") < index.CenterLevel);

			CommandHistory.Instance().Undo(0);
			Assert.Null(TermTests.Term(search, "slow green turtles"));
			Assert.Equal(0u, store.NumNegativeDocs);
			CommandHistory.Instance().Redo(0);
			Assert.True(index.GetLevel("slow green turtles") < index.CenterLevel);
		}
	}
}
