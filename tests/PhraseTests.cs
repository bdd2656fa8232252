using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using com.renbeNor.aware.domain;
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

		[Fact]
		public void AnEmptyPhraseAndOneReadFromBeforeVersionOneTwoTwoHaveNoScores()
		{
			ScoredPhrase empty = ScoredPhrase.FromText("", null);
			Assert.False(empty.HasScores);

			MemoryStream stream = new MemoryStream();
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Serialize(stream, empty);
			stream.Position = 0;
			AwareEnvironment.LoadedVersion = new Version("1.2.0");
			try
			{
				Assert.False(((ScoredPhrase)formatter.Deserialize(stream)).HasScores);
			}
			finally
			{
				AwareEnvironment.LoadedVersion = null;
			}
		}

		[Fact]
		public void TheWordIndexTakesAnyNumberOfWordsAndSkipsBlankNoiseLines()
		{
			string[] words = new string[100001];
			for (int i = 0; i < words.Length; i++)
			{
				words[i] = "many" + i;
			}
			WordIndex shared = WordIndex.GetInstance();
			int[] ids = shared.ToIds(words);
			Assert.Equal("many100000", shared.GetWord(ids[100000]));
			Assert.False(shared.IsStopWord(ids[100000]));

			string noise = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringDecoder.Decode("\t.5*\u00163).t.\"."));
			File.WriteAllText(noise, "the\n\nof\n");
			try
			{
				WordIndex fresh = (WordIndex)Activator.CreateInstance(typeof(WordIndex), true);
				Assert.True(fresh.IsStopWord(fresh.ToIds("of")[0]));
				Assert.False(fresh.IsStopWord(fresh.ToIds("fox")[0]));
			}
			finally
			{
				File.Delete(noise);
			}
		}
	}
}
