using System;
using System.Collections;
using System.IO;
using com.renbeNor.aware.domainFacade;
using Xunit;

namespace aware.Tests
{
	public class TermTests
	{
		public const string LikedText = "The quick brown fox jumps over the lazy dog. The quick brown fox is quick. Brown fox, brown fox.";
		public const string DislikedText = "Slow green turtles sleep. Slow green turtles eat. The slow green turtle.";

		/// <summary>A new search of the first project, added the way the program adds one.</summary>
		public static SearchQuery NewSearch()
		{
			AnnotatedDocument project = ConnectionState.GetInstance().GetProfile()[0];
			SearchGroup group = project.GetSearchGroup();
			CommandHistory.Instance().Record(new SearchGroup.AddSearchCommand(group, project, null), "add search");
			return group.GetChildAt(group.Count - 1);
		}

		/// <summary>Adds a local text file to the documents of a search (those it learns its terms from) or of a folder.</summary>
		public static void AddText(ulong uid, string text, int rating)
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(path, text);
			DocumentService.GetInstance().ApplyChanges(0, new ArrayList(new object[] {
				new DocumentService.AddDocumentChange(uid, new Uri(path), rating, "test") }));
		}

		/// <summary>The words of a text, as the terms keep them.</summary>
		public static string Words(string text)
		{
			return new WordPair(text).GetPrimaryText();
		}

		public static TermManager.TermItem Term(SearchQuery search, string text)
		{
			foreach (TermManager.TermItem item in TermManager.GetInstance().GetTerms(search.UID))
			{
				if (Words(item.Text) == Words(text))
				{
					return item;
				}
			}
			return null;
		}

		private static IList List(params object[] items)
		{
			return new ArrayList(items);
		}

		[Fact]
		public void AddedTermsAreRatedUpAndDownAndEveryChangeUndoes()
		{
			SearchQuery search = NewSearch();
			TermIndex index = search.TermCollection;
			TermManager manager = TermManager.GetInstance();
			manager.AddTerms(search.UID, new ArrayList(new object[] { new TermManager.TermItem("Lazy  Dog"), new TermManager.TermItem("red fox") }));
			TermManager.TermItem lazy = Term(search, "lazy dog");
			Assert.Equal(TermKind.Custom, lazy.MatchType);
			Assert.Equal(index.MaxLevel, lazy.Rating);

			manager.DecrementAndMatchRatings(search.UID, List(lazy, Term(search, "red fox")), lazy);
			Assert.Equal(index.MaxLevel - 1, index.GetLevel("lazy dog"));
			Assert.Equal(index.MaxLevel - 1, index.GetLevel("red fox"));
			CommandHistory.Instance().Undo(0);
			Assert.Equal(index.MaxLevel, index.GetLevel("red fox"));
			CommandHistory.Instance().Redo(0);
			Assert.Equal(index.MaxLevel - 1, index.GetLevel("red fox"));

			manager.IncrementAndMatchRatings(search.UID, List(Term(search, "red fox")), Term(search, "red fox"));
			Assert.Equal(index.MaxLevel, index.GetLevel("red fox"));
			manager.SetTermRating(search.UID, List(Term(search, "lazy dog")), index.MinLevel);
			Assert.Equal(index.MinLevel, Term(search, "lazy dog").Rating);
			CommandHistory.Instance().Undo(0);
			Assert.Equal(index.MaxLevel - 1, index.GetLevel("lazy dog"));

			CommandHistory.Instance().Undo(0);
			CommandHistory.Instance().Undo(0);
			CommandHistory.Instance().Undo(0);
			Assert.Equal(0, index.TermCount);
			CommandHistory.Instance().Redo(0);
			Assert.Equal(index.MaxLevel, index.GetLevel("lazy dog"));
		}

		[Fact]
		public void OnlyACustomTermIsRemoved()
		{
			SearchQuery search = NewSearch();
			AddText(search.UID, LikedText, DocumentRatingConsts.POSITIVE_RATING);
			TermManager manager = TermManager.GetInstance();
			TermManager.TermItem fox = Term(search, "the quick brown fox");
			Assert.Equal(TermKind.Automatic, fox.MatchType);
			Assert.False(fox.IsCustomTerm());

			string lastChange = CommandHistory.Instance().UndoDescription(0);
			manager.RemoveExistingTerms(search.UID, List(fox));
			Assert.Equal(lastChange, CommandHistory.Instance().UndoDescription(0));

			manager.AddMissingTerms(search.UID, List(fox));
			Assert.True(Term(search, "the quick brown fox").IsCustomTerm());
			manager.RemoveExistingTerms(search.UID, List(Term(search, "the quick brown fox")));
			Assert.False(Term(search, "the quick brown fox").IsCustomTerm());
			CommandHistory.Instance().Undo(0);
			Assert.True(Term(search, "the quick brown fox").IsCustomTerm());
			CommandHistory.Instance().Redo(0);
			Assert.False(Term(search, "the quick brown fox").IsCustomTerm());
		}

		[Fact]
		public void AnAutomaticTermNeverTakesOverATermOfTheUser()
		{
			SearchQuery search = NewSearch();
			AddText(search.UID, LikedText, DocumentRatingConsts.POSITIVE_RATING);
			TermIndex index = search.TermCollection;
			Assert.True(TermIndex.AddTermCommand.CanAdd(index, "blue whale", WordPair.PairKind.Automatic));
			Assert.True(TermIndex.AddTermCommand.CanAdd(index, "the quick brown fox", WordPair.PairKind.Automatic));
			Assert.True(TermIndex.AddTermCommand.CanAdd(index, "the quick brown fox", WordPair.PairKind.User));

			TermManager.GetInstance().AddMissingTerms(search.UID, List(Term(search, "the quick brown fox")));
			TermManager.GetInstance().AddTerms(search.UID, new ArrayList(new object[] { new TermManager.TermItem("The Quick Brown Fox") }));
			TermManager.TermItem fox = Term(search, "the quick brown fox");
			Assert.Equal(TermKind.Custom, fox.MatchType);
			Assert.False(fox.IsCustomTerm());
			Assert.Equal(index.MaxLevel, fox.Rating);
			Assert.False(TermIndex.AddTermCommand.CanAdd(index, "the quick brown fox", WordPair.PairKind.Automatic));
			Assert.Throws<ValidationException>(() => CommandHistory.Instance().Record(
				new TermIndex.AddTermCommand(index, "the quick brown fox", WordPair.PairKind.Automatic, -1, null), "add term"));
		}

		[Fact]
		public void RatingsOutsideTheLevelsAndTermFilesAreRefused()
		{
			SearchQuery search = NewSearch();
			TermIndex index = search.TermCollection;
			TermManager manager = TermManager.GetInstance();
			manager.AddTerms(search.UID, new ArrayList(new object[] { new TermManager.TermItem("red fox") }));

			Assert.Throws<ValidationException>(() => new TermIndex.AddTermCommand(index, "blue fox", WordPair.PairKind.User, index.MaxLevel + 1, null));
			Assert.Throws<ValidationException>(() => manager.SetTermRating(search.UID, List(Term(search, "red fox")), -1));
			Assert.Throws<ValidationException>(() => manager.SetTermRating(search.UID, List(Term(search, "red fox")), index.MaxLevel + 1));
			Assert.Equal(index.MaxLevel, index.GetLevel("red fox"));

			Assert.Throws<CategorizedException>(() => manager.ImportTerms(search.UID, "terms.txt"));
			Assert.Throws<CategorizedException>(() => manager.ExportTerms(search.UID, "terms.txt"));
		}

		[Fact]
		public void AReplacedTermKeepsItsRatingAndTakesThePlaceOfOneWithItsText()
		{
			SearchQuery search = NewSearch();
			TermIndex index = search.TermCollection;
			TermManager manager = TermManager.GetInstance();
			manager.AddTerms(search.UID, new ArrayList(new object[] { new TermManager.TermItem("red fox"), new TermManager.TermItem("blue fox") }));
			manager.SetTermRating(search.UID, List(Term(search, "red fox")), index.MinLevel);

			manager.ReplaceTerm(search.UID, "red fox", "blue fox");
			Assert.Null(Term(search, "red fox"));
			Assert.Equal(index.MinLevel, index.GetLevel("blue fox"));
			Assert.Equal(1, index.TermCount);
			CommandHistory.Instance().Undo(0);
			Assert.Equal(index.MinLevel, index.GetLevel("red fox"));
			Assert.Equal(index.MaxLevel, index.GetLevel("blue fox"));
		}

		[Fact]
		public void EnablingOrDisablingATextNotInTheIndexChangesNothing()
		{
			SearchQuery search = NewSearch();
			TermIndex index = search.TermCollection;
			new TermIndex.EnableTermCommand(index, "blue whale", null).Execute();
			new TermIndex.DisableTermCommand(index, "blue whale", null).Execute();
			Assert.Equal(0, index.TermCount);
		}

		[Fact]
		public void ATermEqualsNoObjectOfAnotherKind()
		{
			WordPair term = new WordPair("red fox");
			Assert.False(term.Equals("red fox"));
			Hashtable keys = new Hashtable();
			keys[term] = term;
			Assert.False(keys.ContainsKey("red fox"));
			Assert.True(keys.ContainsKey(new WordPair("Red Fox")));
		}

		[Fact]
		public void LevelsAreSpreadByTenthsWhoseSumIsOneOnlyWhenRounded()
		{
			double[] tenths = new double[10];
			for (int i = 0; i < tenths.Length; i++)
			{
				tenths[i] = 0.1;
			}
			RatingSplit split = new RatingSplit(tenths, new SortedList(new TermIndex.TermScore.TermScoreComparer()), true);
			Assert.Equal(9, split.Classify(new TermIndex.TermScore(0d, ScoredPhrase.ScoreLevel.Neither)));
		}
	}
}
