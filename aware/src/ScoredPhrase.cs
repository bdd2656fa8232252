/*
 * Accumulates opinion scores for a word sequence per document. Two tables map each document
 * reference to the score it contributed, one for positive and one for negative, alongside a
 * running total for each. RemoveScore takes a document's contribution back out of whichever table
 * holds it and then recomputes the level that Level reports. Empty input to either factory yields
 * one shared EmptyScorer instance, which refuses new scores and equals any other EmptyScorer.
 * Serialization writes the totals, tables, level and owner, and reading them back depends on the
 * loaded environment version.
 */
using com.renbeNor.aware.domain;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Security.Permissions;

/// <summary>Represents scores of an opinion related phrase.</summary>
[Serializable]
public partial class ScoredPhrase : WordSequence
{
	private double positiveOpinionScore;
	private double negativeOpinionScore;
	/// <summary>
	/// Keyed by Document2 with boxed double values; RemoveScore unboxes these as double, so a value
	/// of any other type would fail that cast.
	/// </summary>
	private System.Collections.Hashtable negativeOpinionCandidates;
	private System.Collections.Hashtable positiveOpinionCandidates;
	private TermIndex2 owner;
	private double weight;

	/// <summary>An instance of this class represents, phrases that are not scored
	/// as positive or negative opinion expressing.</summary>
	private static ScoredPhrase neitherOpinionPhrase = new EmptyScorer();

	/// <summary>Initializes an empty <see cref="ScoredPhrase"/>.</summary>
	/// <param name="word">The re-identifiers of the constituent words of the phrase in the parent feature unit.</param>
	protected ScoredPhrase(int[] word, TermIndex2 owner)
		: base(word)
	{
		positiveOpinionScore = 0.0;
		negativeOpinionScore = 0.0;
		inferencedPhraseType = ScoreLevel.OpinionPhrase;
		weight = 0.0;

		// The owner is required here, but the parameterless constructor leaves it null, and that
		// is how EmptyScorer is built.
		ValidationException.RequireNonNull(owner);
		this.owner = owner;

		positiveOpinionCandidates = new System.Collections.Hashtable();
		negativeOpinionCandidates = new System.Collections.Hashtable();
	}


	/// <summary>
	/// This constructor supports the SerializationInfo constructor
	/// of derived classes.
	/// </summary>
	/// <param name="info"></param>
	/// <param name="context"></param>
	protected ScoredPhrase
		(System.Runtime.Serialization.SerializationInfo info, StreamingContext context)
		: base(info, context)
	{
		positiveOpinionScore = 0.0;
		negativeOpinionScore = 0.0;
		inferencedPhraseType = ScoreLevel.OpinionPhrase;
		weight = 0.0;
		positiveOpinionCandidates = new System.Collections.Hashtable();
		negativeOpinionCandidates = new System.Collections.Hashtable();

		// Data saved under older versions holds none of these entries, so the fields first take
		// the same defaults as a fresh phrase; for such data the owner stays null.
		if (AwareEnvironment.LoadedVersion >= new Version("1.2.2"))
		{
			positiveOpinionCandidates = (System.Collections.Hashtable)
				info.GetValue(StringDecoder.Decode("\u001B==(?=;.?\n2(;)?\u0005*5)3.3,?\u001E59)\u000E5\t95(?)"), typeof(System.Collections.Hashtable));

			negativeOpinionCandidates = (System.Collections.Hashtable)
				info.GetValue(StringDecoder.Decode("\u001B==(?=;.?\n2(;)?\u00054?=;.3,?\u001E59)\u000E5\t95(?)"), typeof(System.Collections.Hashtable));
			positiveOpinionScore = info.GetDouble(StringDecoder.Decode("\u001B==(?=;.?\n2(;)?\u0005*5)\t95(?"));
			negativeOpinionScore = info.GetDouble(StringDecoder.Decode("\u001B==(?=;.?\n2(;)?\u00054?=\t95(?"));
			// ParseLevel throws on any name other than its three cases, so an unrecognised stored
			// level fails the whole deserialization.
			inferencedPhraseType = ParseLevel(info.GetString(StringDecoder.Decode("\u001B==(?=;.?\n2(;)?\u0005.#*?")));
			owner = (TermIndex2)info.GetValue(StringDecoder.Decode("\u001B==(?=;.?\n2(;)?\u0005>59\u0019566?9.354"), typeof(TermIndex2));

		}
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="ScoredPhrase"/> class.
	/// </summary>
	protected ScoredPhrase()
	{
		positiveOpinionScore = 0.0;
		negativeOpinionScore = 0.0;
		inferencedPhraseType = ScoreLevel.OpinionPhrase;
		weight = 0.0;
		positiveOpinionCandidates = new System.Collections.Hashtable();
		negativeOpinionCandidates = new System.Collections.Hashtable();
	}

	/// <summary>Factory method.</summary>
	public static ScoredPhrase FromText(string text, TermIndex2 owner)
	{
		ValidationException.RequireNonNull(text);

		// An empty string is never converted: it returns the shared empty phrase, and owner is
		// neither checked nor stored.
		if (text.Length == 0)
		{
			return neitherOpinionPhrase;
		}
		else
		{
			return new ScoredPhrase(WordIndex.GetInstance().ToIds(text), owner);
		}
	}

	/// <summary>Factory method.</summary>
	public static ScoredPhrase FromWords(int[] word, TermIndex2 owner)
	{
		ValidationException.RequireNonNull(word);

		// An empty id array follows the same rule and returns the shared empty phrase.
		if (word.Length == 0)
		{
			return neitherOpinionPhrase;
		}
		else
		{
			return new ScoredPhrase(word, owner);
		}
	}

	public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, StreamingContext context)
	{
		base.GetObjectData(info, context);

		info.AddValue(StringDecoder.Decode("\u001B==(?=;.?\n2(;)?\u0005.#*?"), InferencedPhraseTypeToString(inferencedPhraseType));
		info.AddValue(StringDecoder.Decode("\u001B==(?=;.?\n2(;)?\u0005>59\u0019566?9.354"), owner);
		info.AddValue(StringDecoder.Decode("\u001B==(?=;.?\n2(;)?\u0005*5)\t95(?"), positiveOpinionScore);
		info.AddValue(StringDecoder.Decode("\u001B==(?=;.?\n2(;)?\u00054?=\t95(?"), negativeOpinionScore);
		info.AddValue(StringDecoder.Decode("\u001B==(?=;.?\n2(;)?\u0005*5)3.3,?\u001E59)\u000E5\t95(?)"), positiveOpinionCandidates);
		info.AddValue(StringDecoder.Decode("\u001B==(?=;.?\n2(;)?\u00054?=;.3,?\u001E59)\u000E5\t95(?)"), negativeOpinionCandidates);
	}

	public static ScoreLevel ParseLevel(String type)
	{
		switch (type)
		{
			case "Neither":
				return ScoreLevel.Neither;
			case "RatingPhrase":
				return ScoreLevel.RatingPhrase;
			case "OpinionPhrase":
				return ScoreLevel.OpinionPhrase;
			default:
				throw new ValidationException("Unsupported inferencedPhraseType");
		}
	}

	/// <summary>Dissociates a document reference from the current score.</summary>
	public void RemoveScore(Document2 docRef)
	{
		ValidationException.RequireNonNull(docRef);
		
		// The positive table is checked first, so a document present in both loses only its
		// positive contribution. A document in neither changes no score, though the level is still
		// recomputed.
		if (positiveOpinionCandidates.Contains(docRef))
		{	
			positiveOpinionScore -= (double) positiveOpinionCandidates[docRef];
			positiveOpinionCandidates.Remove(docRef);
		}
		else if (negativeOpinionCandidates.Contains(docRef))
		{
			negativeOpinionScore -= (double) negativeOpinionCandidates[docRef];
			negativeOpinionCandidates.Remove(docRef);
		}
		ComputeAndStoreInferencedPhraseType();
	}

	/// <summary>
	/// Accepts values from 0 to 1 and moves the two end points inward: exactly 0 becomes 0.1 and
	/// exactly 1 becomes 0.9. Values between are returned unchanged, and values outside throw.
	/// Comparing against double.Epsilon, the smallest positive double, matches only the exact end
	/// values.
	/// </summary>
	private double ConvertOpinionScoreBoundaryToPlainScore(double boundaryScore)
	{
		bool zero = (Math.Abs(boundaryScore - 0) < double.Epsilon);
		bool one = (Math.Abs(boundaryScore - 1) < double.Epsilon);
		if ((!zero && boundaryScore < 0.0) ||
			(!one && boundaryScore > 1.0)) throw new ValidationException("Invalid OpinionBoundaryScore");

		double plainScore = boundaryScore;
		if (zero)
		{
			plainScore = 0.1;
		}
		else if (one)
		{
			plainScore = 0.9;
		}
		return plainScore;

	}

	private void ComputeAndStoreInferencedPhraseType()
	{
		// The level is RatingPhrase only when there is no positive entry and at least one negative
		// entry. Every other case, including no entries at all, gives OpinionPhrase, so Neither is
		// never set here.
		inferencedPhraseType = ScoreLevel.OpinionPhrase;
		if (PositiveFrequency == 0 && NegativeFrequency > 0)
		{
			inferencedPhraseType = ScoreLevel.RatingPhrase;
		}
	}

	private void VerifyScore
		(Document2 docRef, double score)
	{
		// The score check runs before the null check, so a non-positive score is reported even
		// when docRef is null.
		if (score <= 0.0) throw new ValidationException("Should be greater than zero");
		ValidationException.RequireNonNull(docRef);
	}
	
	public ScoreLevel Level
	{
		get
		{
			return inferencedPhraseType;
		}
	}
	
	private uint PositiveFrequency
	{
		get
		{
			return (uint) positiveOpinionCandidates.Count;
		}
	}

	private uint NegativeFrequency
	{
		get
		{
			return (uint) negativeOpinionCandidates.Count;
		}
	}

	/// <summary>
	/// Weighs each total against the complement of the other and takes the base-1.5 logarithm of
	/// their ratio. For example, positive 0.6 and negative 0.2 give 0.48 over 0.08, a ratio of 6
	/// and a result near 4.42. A zero denominator, from a negative total of 0 or a positive total
	/// of 1, throws instead of dividing.
	/// </summary>
	private double NES
	{
		get
		{
			double positive = PositiveOpinionScore * (1 - NegativeOpinionScore);
			double negative = NegativeOpinionScore * (1 - PositiveOpinionScore);
			if (negative == 0)
			{
				//This effectively raises a /0 error.						
				throw new ValidationException("Some White Space");
			}
			else
			{
				return Math.Log(positive / negative, 1.5); 
			}
		}
	}

	public bool HasScores
	{
		get
		{
			// True when either table has any entry, whatever the totals are.
			if (PositiveFrequency > 0 || NegativeFrequency != 0)
			{
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Reads two stored totals only for data loaded under an environment version below 1.2.2, the
	/// opposite of the check in ScoredPhrase's own constructor; otherwise both stay zero.
	/// </summary>
	[Serializable]
	[Obsolete]
	private class LegacyPhraseScore
	{
		private double positiveScore;
		private double negativeScore;

		protected LegacyPhraseScore(System.Runtime.Serialization.SerializationInfo info, StreamingContext context)
		{
			positiveScore = 0.0;
			negativeScore = 0.0;

			if (AwareEnvironment.LoadedVersion < new Version("1.2.2"))
			{
				positiveScore = info.GetDouble(StringDecoder.Decode("\u001B==(?=;.?>\t.;.3).39)\u0005*5)\t95(?"));
				negativeScore = info.GetDouble(StringDecoder.Decode("\u001B==(?=;.?>\t.;.3).39)\u00054?=\t95(?"));
			}
		}
	}

	/// <summary>
	/// Private class that represents phrases that are neither
	/// positively nor negatively scored in the sentiment analysis.
	/// </summary>
	[Serializable]
	private sealed class EmptyScorer : ScoredPhrase
	{
		/// <summary>Default constructor.</summary>
		public EmptyScorer()
		{
		}
		private EmptyScorer(System.Runtime.Serialization.SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			
		}

		/// <summary>Overriden to deny modifications.</summary>
		public override void AddPhraseScore(Document2 docRef, double score)
		{
			throw new ValidationException("Phrase score usurped by empty phrase");
		}

		public override string ToString()
		{
			return string.Empty;
		}

		/// <summary>
		/// Hash code and Equals agree: every EmptyScorer equals every other and shares the empty
		/// string's hash, matching its empty ToString.
		/// </summary>
		public override int GetHashCode()
		{
			return string.Empty.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return obj is EmptyScorer;
		}

		/// <summary>This specific class represents an empty phrase - which is given a zero score.</summary>
		public override double Score
		{
			get
			{
				return 0.0;
			}
		}
	}
}
