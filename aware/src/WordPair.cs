using System;
using System.Runtime.Serialization;

/// <summary>
/// A term of a term index: its words (the primary text, used to match), the text as it was
/// given (the secondary text), who made it, whether it is flagged and its locked rank.
/// </summary>
[Serializable]
public class WordPair : SearchTerm
{
	/// <summary>Who made the term.</summary>
	public enum PairKind
	{
		User = 1,
		Automatic = 2
	}

	private string secondaryText;
	private PairKind kind;
	private bool flagged;
	private int rank;

	public WordPair(string text)
		: base(WordIndex.GetInstance().ToIds(SearchTerm.SplitAndNormalize(text, false)))
	{
		secondaryText = text.Trim();
		kind = PairKind.Automatic;
		flagged = false;
		rank = -1;
	}

	public WordPair(WordPair pair)
		: base(pair)
	{
		secondaryText = pair.secondaryText;
		kind = pair.kind;
		flagged = pair.flagged;
		rank = pair.rank;
	}

	protected WordPair(SerializationInfo info, StreamingContext context)
		: base(info, context)
	{
		secondaryText = info.GetString("WordPair_text");
		kind = (PairKind)info.GetInt32("WordPair_kind");
		flagged = info.GetBoolean("WordPair_flagged");
		rank = info.GetInt32("WordPair_rank");
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		base.GetObjectData(info, context);
		info.AddValue("WordPair_text", secondaryText);
		info.AddValue("WordPair_kind", (int)kind);
		info.AddValue("WordPair_flagged", flagged);
		info.AddValue("WordPair_rank", rank);
	}

	public string GetPrimaryText()
	{
		return Text();
	}

	public int[] GetPrimaryIds()
	{
		return WordIds();
	}

	public string GetSecondaryText()
	{
		return secondaryText;
	}

	public PairKind GetKind()
	{
		return kind;
	}

	/// <summary>Sets who made the term.</summary>
	public void SetKind(PairKind source)
	{
		kind = source;
	}

	public bool IsUserDefined()
	{
		return kind == PairKind.User;
	}

	public bool GetFlagged()
	{
		return flagged;
	}

	public void SetFlagged(bool b)
	{
		flagged = b;
	}

	/// <summary>The locked rank, or -1 when the term has none.</summary>
	public int GetRank()
	{
		return rank;
	}

	public void SetRank(int rating)
	{
		rank = rating;
	}

	public bool HasRank()
	{
		return rank != -1;
	}
}
