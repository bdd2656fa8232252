using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;


[Serializable]
public class IndexRange : ISerializable
{
	private RatingSplit topTerms;
	private RatingSplit bottomTerms;

	private static double[] idealTopTermRatingDistribution = 
		{0.30, 0.70, 0.00};

	private static double[] idealBottomTermRatingDistribution =
		{0.55, 0.35, 0.10};

	/// <summary>
	/// Spreads the levels over the scores of the terms: the terms scored below zero over the
	/// levels from the first to the middle one, the others over those from the middle to the last.
	/// Each half leans to the middle level when it has no terms.
	/// </summary>
	/// <param name="scoredTerms">the terms by their scores</param>
	public IndexRange(System.Collections.SortedList scoredTerms)
	{
		ValidationException.RequireNonNull(scoredTerms);

		System.Collections.SortedList negative = new System.Collections.SortedList(new TermIndex.TermScore.TermScoreComparer());
		System.Collections.SortedList positive = new System.Collections.SortedList(new TermIndex.TermScore.TermScoreComparer());
		foreach (System.Collections.DictionaryEntry entry in scoredTerms)
		{
			if (IsTop((TermIndex.TermScore) entry.Key))
			{
				negative.Add(entry.Key, entry.Value);
			}
			else
			{
				positive.Add(entry.Key, entry.Value);
			}
		}
		topTerms = new RatingSplit(idealTopTermRatingDistribution, negative, true);
		bottomTerms = new RatingSplit(idealBottomTermRatingDistribution, positive, false);
	}

	/// <summary>
	/// This constructor supports the Serialization constructor
	/// of derived classes.
	/// </summary>
	/// <param name="info"></param>
	/// <param name="context"></param>
	protected IndexRange
		(System.Runtime.Serialization.SerializationInfo info, StreamingContext context)
	{
		topTerms = (RatingSplit)
			info.GetValue(StringDecoder.Decode("\u001957*5)3.?\u001E3).(38/.354\u00054?=;.3,?\u001E3).(38/.354"), typeof(RatingSplit));
		bottomTerms = (RatingSplit)
			info.GetValue(StringDecoder.Decode("\u001957*5)3.?\u001E3).(38/.354\u000573\"?>\u001E3).(38/.354"), typeof(RatingSplit));
	}

	public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, StreamingContext context)
	{
		info.AddValue(StringDecoder.Decode("\u001957*5)3.?\u001E3).(38/.354\u00054?=;.3,?\u001E3).(38/.354"), topTerms);
		info.AddValue(StringDecoder.Decode("\u001957*5)3.?\u001E3).(38/.354\u000573\"?>\u001E3).(38/.354"), bottomTerms);
	}

	/// <summary>The level of a term with the given score.</summary>
	public int LevelOf(TermIndex.TermScore score)
	{
		ValidationException.RequireNonNull(score);

		if (IsTop(score))
		{
			return FirstIndex + topTerms.Classify(score);
		}
		return MiddleIndex + bottomTerms.Classify(score);
	}

	private static bool IsTop(TermIndex.TermScore score)
	{
		return score.Score < 0.0;
	}

	public int Length
	{
		get
		{
			return LastIndex - FirstIndex + 1;
		}
	}

	public int FirstIndex
	{
		get
		{
			return 0;
		}
	}

	public int MiddleIndex
	{
		get
		{
			return topTerms.Size - 1;
		}
	}

	public int LastIndex
	{
		get
		{
			return MiddleIndex + bottomTerms.Size - 1;
		}
	}
	
}
