using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.Runtime.Serialization;

/// <summary>
/// The text of a query together with three groups of items resolved from it.
/// Do not manipulate any IList items after you have passed them on as parameters.
/// </summary>
[Serializable]
public partial class AnchoredQuery : ISerializable
{

	/// <summary>
	/// Reads a query text: its words and its quoted phrases are the left items, those
	/// with a leading minus the right items.
	/// </summary>
	public AnchoredQuery(EngineRegistry termRegistry, String query)
	{
		ValidationException.RequireNonNull(new object[] { termRegistry, query });

		this.queryText = query.Trim();
		ArrayList included = new ArrayList();
		ArrayList excluded = new ArrayList();
		ReadItems(termRegistry, this.queryText, included, excluded);

		IList mustResult;
		AssignGroups(included, included.Count, excluded, excluded.Count, new ArrayList(), new ArrayList(), out mustResult, false);
	}

	/// <summary>
	/// Makes a candidate query from the terms of a search: count less termsUsed of the
	/// phrases are its left items, one of the high IF terms its right item and up to five
	/// of the relevant terms its extra items, each picked at random by the score of its
	/// item; no banned term is taken. The items of the query text, when there is one, come
	/// first in their groups.
	/// </summary>
	public AnchoredQuery(EngineRegistry termRegistry, String queryText, IList phraseStrings, int count, IList bannedTerms, int termsUsed, IList relevantTerms, IList highIfTerms)
	{
		ValidationException.RequireNonNull(new object[] { termRegistry, phraseStrings, bannedTerms, relevantTerms, highIfTerms });

		this.queryText = (queryText == null) ? "" : queryText.Trim();
		ArrayList included = new ArrayList();
		ArrayList excluded = new ArrayList();
		ReadItems(termRegistry, this.queryText, included, excluded);

		IList banned = FindItems(termRegistry, bannedTerms, new ArrayList());
		IList mustResult;
		AssignGroups(FindItems(termRegistry, phraseStrings, banned), count - termsUsed,
			FindItems(termRegistry, highIfTerms, banned), 1,
			FindItems(termRegistry, relevantTerms, banned), new ArrayList(), out mustResult, included.Count > 0);
		PutFirst(this.rightItems, excluded);
		PutFirst(this.leftItems, included);
	}

	/// <summary>
	/// The levels of the index whose terms a query draws on for the given kind of terms:
	/// the last level for the special terms, those between the middle and the last one for
	/// the relevant terms and the first level for the high IF terms.
	/// </summary>
	public static int[] GetDomainTypes(TermIndex termCollection, TermDomainType type)
	{
		ValidationException.RequireNonNull(new object[] { termCollection });

		switch (type)
		{
			case TermDomainType.Special:
				return new int[] { termCollection.MaxLevel };
			case TermDomainType.HighIf:
				return new int[] { termCollection.MinLevel };
			default:
				int[] levels = new int[termCollection.MaxLevel - termCollection.CenterLevel - 1];
				for (int i = 0; i < levels.Length; i++)
				{
					levels[i] = termCollection.CenterLevel + 1 + i;
				}
				return levels;
		}
	}

	/// <summary>
	/// For each level of the index, from its first one, how many of the kinds of terms up to
	/// the given TermDomainType draw on it.
	/// </summary>
	public static int[] GetMatchCounts(TermIndex index, int lastType)
	{
		int[] matchCounts = new int[index.LevelCount];
		for (int type = (int)TermDomainType.Special; type <= lastType; type++)
		{
			foreach (int level in GetDomainTypes(index, (TermDomainType)type))
			{
				matchCounts[level - index.MinLevel]++;
			}
		}
		return matchCounts;
	}

	/// <summary>
	/// The query tree the search engines take: every left item must be found, one of the
	/// extra items should be and no right item may be.
	/// </summary>
	public QueryNode GetQuery()
	{
		ArrayList nodes = new ArrayList();
		foreach (Item item in LeftItems())
		{
			nodes.Add(new TermNode(item.ToString(), TermNode.MustTerm));
		}
		if (this.extraItems.Count == 1)
		{
			nodes.Add(new TermNode(this.extraItems[0].ToString()));
		}
		else if (this.extraItems.Count > 1)
		{
			OrNode anyExtra = new OrNode();
			foreach (Item item in ExtraItems())
			{
				anyExtra.Add(new TermNode(item.ToString()));
			}
			nodes.Add(anyExtra);
		}
		foreach (Item item in RightItems())
		{
			nodes.Add(new NotNode(new TermNode(item.ToString())));
		}

		if (nodes.Count == 1)
		{
			return (QueryNode)nodes[0];
		}
		AndNode query = new AndNode();
		foreach (QueryNode node in nodes)
		{
			query.Add(node);
		}
		return query;
	}

	/// <summary>To satisfy the ISerializable interface</summary>
	protected AnchoredQuery(System.Runtime.Serialization.SerializationInfo info, 
		System.Runtime.Serialization.StreamingContext context)
	{
		resultSet = null;
		this.leftItems = null;
		this.rightItems = null;
		this.extraItems = null;
		this.queryText = "";

		this.queryText = info.GetString(StringDecoder.Decode("\u001B4925(?>\u000B/?(#\u0005+/?(#\t.(34="));
		this.leftItems = (ArrayList)info.GetValue(StringDecoder.Decode("\u001B4925(?>\u000B/?(#\u0005*5)\u001B4925(\u000E?(7)"), typeof(ArrayList));
		this.rightItems = (ArrayList)info.GetValue(StringDecoder.Decode("\u001B4925(?>\u000B/?(#\u00054?=\u001B4925(\u000E?(7)"), typeof(ArrayList));
		this.extraItems = (ArrayList)info.GetValue(StringDecoder.Decode("\u001B4925(?>\u000B/?(#\u0005*5)\u001954.?\".\u000E?(7)"), typeof(ArrayList));
	}

	/// <summary>To satisfy the ISerializable interface</summary>
	public void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
		System.Runtime.Serialization.StreamingContext context)
	{
		info.AddValue(StringDecoder.Decode("\u001B4925(?>\u000B/?(#\u0005+/?(#\t.(34="), this.queryText);
		info.AddValue(StringDecoder.Decode("\u001B4925(?>\u000B/?(#\u0005*5)\u001B4925(\u000E?(7)"), this.leftItems);
		info.AddValue(StringDecoder.Decode("\u001B4925(?>\u000B/?(#\u00054?=\u001B4925(\u000E?(7)"), this.rightItems);
		info.AddValue(StringDecoder.Decode("\u001B4925(?>\u000B/?(#\u0005*5)\u001954.?\".\u000E?(7)"), this.extraItems);
	}
	///<summary>
	/// Return the string representation of the anchored query.
	///</summary>
	///<returns></returns>
	public override String ToString()
	{
		return this.queryText;
	}


	/// <summary>
	/// Returns a readonly collection of the right items.  Useful for iteration.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public ArrayList RightItems()
	{
		return ArrayList.ReadOnly(this.rightItems);
	}


	/// <summary>
	/// Returns a readonly collection of the left items.  Useful for iteration.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public ArrayList LeftItems()
	{
		return ArrayList.ReadOnly(this.leftItems);
	}


	/// <summary>
	/// Returns a readonly collection of the extra items.  Useful for iteration.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public ArrayList ExtraItems()
	{
		return ArrayList.ReadOnly(this.extraItems);
	}


	/// <summary>
	/// Returns false when the pair is flagged. Otherwise returns true iff the match
	/// count for the given level, taken relative to the index's minimum level, is positive.
	/// </summary>
	public static bool IsSelected(TermIndex index, WordPair pair, int level)
	{
		if (pair.GetFlagged()) 
		{
			return false;
		}

		int[] matchCounts = GetMatchCounts(index, 2);

		return (matchCounts[level - index.MinLevel] > 0);
	}

	/// <summary>
	/// Picks weighted items from those in the list that are not yet in the tree,
	/// adds the picked items to the tree and returns them.
	/// </summary>
	private IList ResolveItems(IList strList, int weight, SplayTree known)
	{
		IDictionary unqStrings = new SortedList();
		foreach (Item str in strList)
		{
			if (!known.Contains(str))
			{
				unqStrings[str] = str.Score();
			}
		}

		{
			IList items = Item.PickWeighted(weight, unqStrings);
			foreach (Item item in items)
			{
				if (!known.Add(item))
				{
					throw new ValidationException("Try to conver an anchored query with unknown word(s).");
				}
			}

			return items;
		}
	}

	/// <summary>
	/// Resolves the four lists into the left, right and extra groups and the result
	/// list, so that no item lands in more than one of them.
	/// </summary>
	/// <param name="add">
	/// false to throw when the left group is empty; true to allow an empty left group
	/// </param>
	private void AssignGroups(IList mustList, int mustListMinWordCount, IList shouldList, int shouldListMinWordCount, IList mustNotList, IList shouldNotList, out IList mustResult, bool add)
	{
		SplayTree context = new SplayTree();

		this.leftItems = new ArrayList(ResolveItems(mustList, mustListMinWordCount, context));
		if (!add && this.leftItems.Count == 0)
		{
			throw new ValidationException("Can't uniquefy a query without MUST_CONTAIN list.");
		}

		this.rightItems = new ArrayList(ResolveItems(shouldList, shouldListMinWordCount, context));
		this.extraItems = (ArrayList)ResolveItems(mustNotList, 5, context);
		mustResult = ResolveItems(shouldNotList, 5, context);

		return;
	}

	/// <summary>
	/// Adds the items of the words and quoted phrases of the text to included, or to
	/// excluded for those with a leading minus.
	/// </summary>
	private static void ReadItems(EngineRegistry termRegistry, String qs, IList included, IList excluded)
	{
		int pos = 0;
		while (pos < qs.Length)
		{
			bool exclude = (qs[pos] == '-');
			int start = exclude ? pos + 1 : pos;
			int stop = start;
			String token = "";
			if (start < qs.Length && qs[start] == '"')
			{
				stop = qs.IndexOf('"', start + 1);
				if (stop < 0)
				{
					stop = qs.Length;
				}
				token = qs.Substring(start + 1, stop - start - 1);
			}
			else if (start < qs.Length && " ,()".IndexOf(qs[start]) < 0)
			{
				token = ReadToken(qs, start, out stop);
			}

			if (SearchTerm.SplitAndNormalize(token, false).Length > 0)
			{
				(exclude ? excluded : included).Add(termRegistry.FindItem(token));
			}
			pos = stop + 1;
		}
	}

	/// <summary>
	/// The items of the terms, leaving out those in except.
	/// </summary>
	private static IList FindItems(EngineRegistry termRegistry, IList terms, IList except)
	{
		ArrayList items = new ArrayList();
		foreach (String term in terms)
		{
			Item item = termRegistry.FindItem(term);
			if (!except.Contains(item))
			{
				items.Add(item);
			}
		}
		return items;
	}

	/// <summary>
	/// Puts the items first in the group and takes them out of the other groups.
	/// </summary>
	private void PutFirst(ArrayList group, IList items)
	{
		for (int i = items.Count - 1; i >= 0; i--)
		{
			this.leftItems.Remove(items[i]);
			this.rightItems.Remove(items[i]);
			this.extraItems.Remove(items[i]);
			group.Insert(0, items[i]);
		}
	}

	private static String NormalizeQuery(String str)
	{
		ValidationException.RequireNonNull(new object[] { str });
		str = str.Trim();
		if (str.Length == 0)
		{
			return str;
		}

		ArrayList savedPhrases = new ArrayList();
		String savedPhrase;
		String newStr = ExtractQuotedPhrases(str, ref savedPhrases, out savedPhrase);

		newStr = newStr.Replace(',', ' ');
		newStr = newStr.Replace(StringDecoder.Decode("sr"), "");

		Regex reg = new Regex(StringDecoder.Decode("\u0006)q"));
		newStr = reg.Replace(newStr, StringDecoder.Decode("z"));
		Regex reg0 = new Regex(@"", RegexOptions.IgnoreCase);
		newStr = reg0.Replace(newStr, StringDecoder.Decode("z|z"));
		Regex reg1 = new Regex(@"", RegexOptions.IgnoreCase);
		newStr = reg1.Replace(newStr, StringDecoder.Decode("z|zr"));
		Regex reg2 = new Regex(StringDecoder.Decode("z\u0006qz"), RegexOptions.IgnoreCase);
		newStr = reg2.Replace(newStr, StringDecoder.Decode("z|z"));
		Regex reg3 = new Regex(@"", RegexOptions.IgnoreCase);
		newStr = reg3.Replace(newStr, StringDecoder.Decode("z|zr"));
		Regex reg4 = new Regex(StringDecoder.Decode("z|\u0006r"), RegexOptions.IgnoreCase);
		newStr = reg4.Replace(newStr, StringDecoder.Decode("z|zr"));
		Regex reg5 = new Regex(StringDecoder.Decode("z;4>~"), RegexOptions.IgnoreCase);
		newStr = reg5.Replace(newStr, StringDecoder.Decode("z|"));
		Regex reg6 = new Regex(StringDecoder.Decode("\u0004;4>\u0006)q"), RegexOptions.IgnoreCase);
		newStr = reg6.Replace(newStr, StringDecoder.Decode("|z"));

		Regex reg7 = new Regex(@"", RegexOptions.IgnoreCase);
		newStr = reg7.Replace(newStr, StringDecoder.Decode("s"));
		Regex reg8 = new Regex(@"", RegexOptions.IgnoreCase);
		newStr = reg8.Replace(newStr, StringDecoder.Decode("s"));
		Regex reg9 = new Regex(@"", RegexOptions.IgnoreCase);
		newStr = reg9.Replace(newStr, StringDecoder.Decode("s"));
		Regex reg10 = new Regex(@"", RegexOptions.IgnoreCase);
		newStr = reg10.Replace(newStr, StringDecoder.Decode("s"));
		Regex reg11 = new Regex(@"", RegexOptions.IgnoreCase);
		newStr = reg11.Replace(newStr, StringDecoder.Decode("s"));
		Regex reg12 = new Regex(@"", RegexOptions.IgnoreCase);
		newStr = reg12.Replace(newStr, StringDecoder.Decode("s"));
		Regex reg13 = new Regex(@"", RegexOptions.IgnoreCase);
		newStr = reg13.Replace(newStr, StringDecoder.Decode("s"));

		Regex reg14 = new Regex(StringDecoder.Decode("z5(z"), RegexOptions.IgnoreCase);
		newStr = reg14.Replace(newStr, StringDecoder.Decode("z&z"));
		Regex reg15 = new Regex(@"", RegexOptions.IgnoreCase);
		newStr = reg15.Replace(newStr, StringDecoder.Decode("z&zr"));
		Regex reg16 = new Regex(@"", RegexOptions.IgnoreCase);
		newStr = reg16.Replace(newStr, StringDecoder.Decode("z&zr"));
		Regex reg17 = new Regex(StringDecoder.Decode("z5(~"), RegexOptions.IgnoreCase);
		newStr = reg17.Replace(newStr, StringDecoder.Decode("z&"));
		Regex reg18 = new Regex(StringDecoder.Decode("\u00045(\u0006)q"), RegexOptions.IgnoreCase);
		newStr = reg18.Replace(newStr, StringDecoder.Decode("&z"));

		Regex reg19 = new Regex(StringDecoder.Decode("z45.z"), RegexOptions.IgnoreCase);
		newStr = reg19.Replace(newStr, StringDecoder.Decode("zw"));
		Regex reg20 = new Regex(StringDecoder.Decode("\u000445.\u0006)q"), RegexOptions.IgnoreCase);
		newStr = reg20.Replace(newStr, StringDecoder.Decode("zw"));
		Regex reg21 = new Regex(StringDecoder.Decode("z45.\u0006r"), RegexOptions.IgnoreCase);
		newStr = reg21.Replace(newStr, StringDecoder.Decode("zwr"));
		Regex reg22 = new Regex(StringDecoder.Decode("z45.~"), RegexOptions.IgnoreCase);
		newStr = reg22.Replace(newStr, StringDecoder.Decode("zw"));

		Regex twoCharSplit=new Regex(@"");
		Match nextMatch=twoCharSplit.Match(newStr);

		while(nextMatch.Success)
		{
			String replacement = nextMatch.Value.Substring(0,2) + StringDecoder.Decode("|z") + nextMatch.Value.Substring(2);
			newStr = twoCharSplit.Replace(newStr, replacement,1,nextMatch.Index);
			nextMatch = twoCharSplit.Match(newStr);
		}
		Regex threeCharSplit=new Regex(@"");
		nextMatch=threeCharSplit.Match(newStr);
		
		
		while(nextMatch.Success)
		{
			String replacement = nextMatch.Value.Substring(0,3)+StringDecoder.Decode("|z")+nextMatch.Value.Substring(3);
			newStr = threeCharSplit.Replace(newStr, replacement, 1, nextMatch.Index);
			nextMatch = threeCharSplit.Match(newStr);
		}

		if (savedPhrases.Count > 0)
		{
			newStr = ApplyPlaceholders(newStr, savedPhrase, savedPhrases);
		}

		return newStr;
	}

	private static String ExtractQuotedPhrases(String qs, ref ArrayList savedPhrases, out String savedPhrase)
	{
		char quox = '"';

		if (qs == null || qs.IndexOf(quox) < 0)
		{
			savedPhrase = null;
			return qs;
		}

		savedPhrase = StringDecoder.Decode("$$");
		while (qs.IndexOf(savedPhrase) >= 0)
		{
			savedPhrase += StringDecoder.Decode("$");
		}

		String newStr = qs;
		int phraseStart = newStr.IndexOf(quox);
		while (phraseStart >= 0)
		{
			int phraseStop = newStr.IndexOf(quox, phraseStart + 1);
			if (phraseStop < 0)
			{
				phraseStop = newStr.Length;
				newStr += StringDecoder.Decode("x");
			}

			int phraseLength = phraseStop - phraseStart + 1;
			String phrase = newStr.Substring(phraseStart, phraseLength);

			bool phraseHasRealWords = false;
			{
				for (int i = phraseStart + 1; i <= phraseStop - 1 && !phraseHasRealWords; ++i)
				{
					phraseHasRealWords = phraseHasRealWords || !char.IsWhiteSpace(newStr[i]);
				}
			}

			{
				String before = newStr.Substring(0, phraseStart);
				String after = newStr.Substring(phraseStop + 1);


				if (phraseHasRealWords)
				{
					savedPhrases.Add(phrase);
					newStr = before + savedPhrase + StringDecoder.Decode("z") + after;
				}
				else
				{
					newStr = before + after;
				}
			}

			phraseStart = newStr.IndexOf(quox);
		}

		return newStr;
	}

	static private String ApplyPlaceholders(String qs, String regex, ArrayList phrases)
	{
		String newStr = qs;
		Regex savedPhrasePat = new Regex(regex);
		int savedPhraseLength = regex.Length;
		Match m = savedPhrasePat.Match(newStr);
		int phraseCount = 0;
		int phrasesSaved = phrases.Count;
		while (m.Success)
		{
			if (phraseCount >= phrasesSaved)
			{
				throw new ValidationException("Can't restore phrase.");
			}

			String firstPart = newStr.Substring(0, m.Index);
			String secondPart = newStr.Substring(m.Index + savedPhraseLength);
			newStr = "" + firstPart + phrases[phraseCount] + secondPart;
			++phraseCount;
			m = savedPhrasePat.Match(newStr);
		}
		if (phraseCount < phrasesSaved)
		{
			throw new ValidationException("Can't restore phrase.");
		}
		return newStr;
	}


	/// <summary>
	/// Returns a substring of qs starting at 'pos' and going until the next
	/// occurance of a delimitor or a end-of-string.
	/// </summary>
	private static String ReadToken(String qs, int pos, out int stop)
	{
		if (pos == qs.Length - 1)
		{
			stop = qs.Length;
		}
		else
		{
			int start = pos + 1;
			int sp = qs.IndexOf(' ', start);
			int comma = qs.IndexOf(',', start);
			int parenO = qs.IndexOf('(', start);
			int parenC = qs.IndexOf(')', start);
			stop = sp;
			if (stop < 0)
				stop = comma;
			else
				if (comma >= 0)
					stop = Math.Min(stop, comma);

			if (stop < 0)
				stop = parenO;
			else
				if (parenO >= 0)
					stop = Math.Min(stop, parenO);

			if (stop < 0)
				stop = parenC;
			else
				if (parenC >= 0)
					stop = Math.Min(stop, parenC);

		}

		String retVal;

		if (stop > 0)
		{
			retVal = qs.Substring(pos, stop - pos);
			--stop;
		}
		else
		{
			retVal = qs.Substring(pos);
			stop = qs.Length - 1;
		}

		return retVal;
	}


	private static readonly Random RandomSource = new Random();
	private ResultSet resultSet;
	private ArrayList leftItems;
	private ArrayList rightItems;
	private ArrayList extraItems;
	private String queryText;


	/// <summary>Commands that operates on query objects.</summary>
	public class TermFilterCommand : UndoableCommand
	{
		private AnchoredQuery anchoredQuery = null;
		private CompositeCommand undoGroup = null;
		private String matchTerms = "";

		public TermFilterCommand(AnchoredQuery anchoredQuery, String matchTerms, UndoableCommand.LogBlock logInfo) : base(logInfo)
		{
			ValidationException.RequireNonNull(new object[] { anchoredQuery, matchTerms });

			this.anchoredQuery = anchoredQuery;
			this.matchTerms = matchTerms;
		}

		protected override void Validate(UndoableCommand.CommandState cmdState) { }


		protected override void InternalExecute()
		{
			this.undoGroup = new CompositeCommand("", Log());

			IEnumerator mustIt = anchoredQuery.LeftItems().GetEnumerator();
			while (mustIt.MoveNext())
			{
				undoGroup.Add(new Item.IncrementCommand(((Item)mustIt.Current), undoGroup.Log()));
			}

			IEnumerator shouldIt = anchoredQuery.ExtraItems().GetEnumerator();
			while (shouldIt.MoveNext())
			{
				Item shouldItem = (Item)shouldIt.Current;
				if (this.matchTerms.IndexOf(shouldItem.ToString()) != -1)
				{
					undoGroup.Add(new Item.IncrementCommand(shouldItem, undoGroup.Log()));
				}
			}

			undoGroup.Execute();
		}
		protected override void InternalUndo()
		{
			undoGroup.Undo();
		}
		protected override void InternalRedo()
		{
			undoGroup.Redo();
		}
		protected override String GetLoggingInfo()
		{
			return "" + anchoredQuery.ToString() + StringDecoder.Decode("}t");
		}
	}

	/// <summary>Commands that operates on query objects.</summary>
	public class IncludeAllCommand : UndoableCommand
	{
		private AnchoredQuery anchoredQuery = null;
		private CompositeCommand undoGroup = null;

		public IncludeAllCommand(AnchoredQuery anchoredQuery, UndoableCommand.LogBlock logInfo) : base(logInfo)
		{
			ValidationException.RequireNonNull(new object[] { anchoredQuery });

			this.anchoredQuery = anchoredQuery;
		}


		protected override void Validate(UndoableCommand.CommandState cmdState) { }


		protected override void InternalExecute()
		{
			this.undoGroup = new CompositeCommand("", Log());

			IEnumerator mustIt = anchoredQuery.LeftItems().GetEnumerator();
			while (mustIt.MoveNext())
			{
				undoGroup.Add(new Item.ResetRevisionCommand(((Item)mustIt.Current), undoGroup.Log()));
			}

			IEnumerator shouldIt = anchoredQuery.ExtraItems().GetEnumerator();
			while (shouldIt.MoveNext())
			{
				Item shouldItem = (Item)shouldIt.Current;
				undoGroup.Add(new Item.ResetRevisionCommand(shouldItem, undoGroup.Log()));
			}

			undoGroup.Execute();
		}
		protected override void InternalUndo()
		{
			undoGroup.Undo();
		}
		protected override void InternalRedo()
		{
			undoGroup.Redo();
		}
		protected override String GetLoggingInfo()
		{
			return "" + anchoredQuery.ToString() + StringDecoder.Decode("}t");
		}
	}

	/// <summary>Commands that operates on query objects.</summary>
	public class ExcludeAllCommand : UndoableCommand
	{
		private AnchoredQuery anchoredQuery = null;
		private CompositeCommand undoGroup = null;

		public ExcludeAllCommand(AnchoredQuery anchoredQuery, UndoableCommand.LogBlock logInfo) : base(logInfo)
		{
			ValidationException.RequireNonNull(new object[] { anchoredQuery });

			this.anchoredQuery = anchoredQuery;
		}


		protected override void Validate(UndoableCommand.CommandState cmdState) { }


		protected override void InternalExecute()
		{
			this.undoGroup = new CompositeCommand("", Log());

			IEnumerator mustIt = anchoredQuery.LeftItems().GetEnumerator();
			while (mustIt.MoveNext())
			{
				undoGroup.Add(new Item.EnableCommand(((Item)mustIt.Current), undoGroup.Log()));
			}

			IEnumerator shouldIt = anchoredQuery.ExtraItems().GetEnumerator();
			while (shouldIt.MoveNext())
			{
				Item mustNotItem = (Item)shouldIt.Current;
				undoGroup.Add(new Item.EnableCommand(mustNotItem, undoGroup.Log()));
			}

			undoGroup.Execute();
		}
		protected override void InternalUndo()
		{
			undoGroup.Undo();
		}
		protected override void InternalRedo()
		{
			undoGroup.Redo();
		}
		protected override String GetLoggingInfo()
		{
			return "" + anchoredQuery.ToString() + StringDecoder.Decode("}t");
		}
	}

	private class ResultSet
	{
		public ArrayList items;
	}
}
