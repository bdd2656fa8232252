using System;

public partial class ScoredPhrase
{
	/// <summary>What a phrase is taken for, from the documents it was found in.</summary>
	public enum ScoreLevel
	{
		Neither,
		RatingPhrase,
		OpinionPhrase
	}

	private ScoreLevel inferencedPhraseType;

	/// <summary>Associates a document, and the weight of the phrase in it, with this phrase.
	/// A document marked as Positive counts for the phrase, any other against it.</summary>
	public virtual void AddPhraseScore(Document2 docRef, double score)
	{
		VerifyScore(docRef, score);
		RemoveScore(docRef);
		if (docRef.Rating == Document2.RatingLevel.Positive)
		{
			positiveOpinionCandidates[docRef] = score;
			positiveOpinionScore += score;
		}
		else
		{
			negativeOpinionCandidates[docRef] = score;
			negativeOpinionScore += score;
		}
		ComputeAndStoreInferencedPhraseType();
	}

	public static string FormatLevel(ScoreLevel level)
	{
		return level.ToString();
	}

	private static string InferencedPhraseTypeToString(ScoreLevel level)
	{
		return FormatLevel(level);
	}

	/// <summary>The mean weight of the phrase in the documents for it, kept within (0, 1).</summary>
	private double PositiveOpinionScore
	{
		get
		{
			return ConvertOpinionScoreBoundaryToPlainScore(MeanScore(positiveOpinionScore, PositiveFrequency));
		}
	}

	/// <summary>The mean weight of the phrase in the documents against it, kept within (0, 1).</summary>
	private double NegativeOpinionScore
	{
		get
		{
			return ConvertOpinionScoreBoundaryToPlainScore(MeanScore(negativeOpinionScore, NegativeFrequency));
		}
	}

	private static double MeanScore(double total, uint count)
	{
		if (count == 0)
		{
			return 0.0;
		}
		return Math.Min(1.0, total / count);
	}

	/// <summary>How strongly the phrase speaks for the documents rated positive.</summary>
	public override double Score
	{
		get
		{
			if (!HasScores)
			{
				return weight;
			}
			return NES;
		}
	}
}
