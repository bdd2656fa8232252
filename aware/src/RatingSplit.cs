using System;
using System.Runtime.Serialization;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization.Formatters.Soap;
using System.Security.Permissions;


/// <summary>
/// Represent distribution of sentiment ratings in the document.
/// </summary>
[Serializable]
public class RatingSplit :  ISerializable
{
	private double[] distribution;

	private double[] opinionRatingSpans;
	private bool massRight;

	#region Public Constructors
	public RatingSplit(double[] ratingDistribution, System.Collections.SortedList scoresToTerms, bool massRight)
	{
		ValidationException.RequireNonNull(ratingDistribution, scoresToTerms);

		double sum = 0.0;
		foreach (double rating in ratingDistribution)
		{
			if (rating < 0.0) throw new ValidationException("Negative rating");
			sum += rating;
		}
		if (Math.Abs(sum - 1.0) > 1e-9) throw new ValidationException("Invalid rating sum");

		distribution = (double[]) ratingDistribution.Clone();
		opinionRatingSpans = new double[Size];
		this.massRight = massRight;

		ComputeAndStoreScoreSpans(scoresToTerms);
	}

	#endregion

	#region Serialization Constructors

	/// <summary>
	/// This constructor supports the SerializationInfo constructor
	/// of derived classes.
	/// </summary>
	/// <param name="info"></param>
	/// <param name="context"></param>
	protected RatingSplit
		(System.Runtime.Serialization.SerializationInfo info, StreamingContext context)
	{
		distribution = (double[]) info.GetValue(StringDecoder.Decode("\t37*6?\u001E3).(38/.354\u0005(;.34=\u001E3).(38/.354"), typeof(double[]));
		opinionRatingSpans = (double[]) info.GetValue(StringDecoder.Decode("\t37*6?\u001E3).(38/.354\u00056?,?6\u00185/4>;(3?)"), typeof(double[]));
		massRight = info.GetBoolean(StringDecoder.Decode("\t37*6?\u001E3).(38/.354\u00057;))\u00083=2."));
	}
	#endregion

	#region Serialization Routines

	public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, StreamingContext context)
	{
		info.AddValue(StringDecoder.Decode("\t37*6?\u001E3).(38/.354\u0005(;.34=\u001E3).(38/.354"), distribution);
		info.AddValue(StringDecoder.Decode("\t37*6?\u001E3).(38/.354\u00056?,?6\u00185/4>;(3?)"), opinionRatingSpans);
		info.AddValue(StringDecoder.Decode("\t37*6?\u001E3).(38/.354\u00057;))\u00083=2."), massRight);
	}
	#endregion

	#region Public Routines

	/// <summary>Locates the score span in which <param name="score">score</param> falls.</summary>
	/// <returns>The orderly position of the sentiment strength corresponding to the
	/// score span in which the score falls.</returns>
	public int Classify(TermIndex.TermScore opinionStrength)
	{
		ValidationException.RequireNonNull(opinionStrength);

		int k = 0;
		for (; k < opinionRatingSpans.Length; k++) 
		{
			if (opinionStrength.Score < opinionRatingSpans[k]) break;
		}	
		if (k == opinionRatingSpans.Length) throw new ValidationException("Programmer/Developer Error.");	
		return k;
	}
	#endregion

	#region Private Routines

	/// <summary>This utility computes the load on each span.</summary>
	/// <returns>An array of integers, each of which represents the load or
	/// occupancy on a distinct sentiment strength level (index).</returns>
	private int[] ComputeOccupancy(int distSize)
	{
		int[] occupancy = new int[Size];
		double tenMinusThree = Math.Pow(10, -3);
		double partialRating = 0.0;
		for (int j = Size - 1; j >= 0; j--)
		{
			// Since we're building from the bottom of the array down,
			// we will need to conditionally reverse the index if our
			// mass is on the right.
			int index = massRight ? Size - j - 1 : j;
			double computedRating = Math.Round(distSize * distribution[index] + partialRating, 2);
			occupancy[index] = (int) Math.Round(computedRating - tenMinusThree);
			partialRating = computedRating - occupancy[index];
		}
		return occupancy;
	}

	/// <summary>Populates the array of score spans.</summary>
	/// <param name="scores">A sorted list that contains the sentiment scores.</param>
	private void ComputeAndStoreScoreSpans(System.Collections.SortedList scoresToTerms)
	{
		opinionRatingSpans[Size - 1] = double.PositiveInfinity;

		int scoreListSize = scoresToTerms.Count;
		int[] occupancy = ComputeOccupancy(scoreListSize);

		int rollingOccupancy = 0;
		for (int j = Size - 1; j > 0; j--)
		{
			rollingOccupancy += occupancy[j];
			int succ = j - 1;

			if (scoreListSize == 0)
			{
				opinionRatingSpans[succ] = !massRight ? double.PositiveInfinity : double.NegativeInfinity;
			}
			else if (rollingOccupancy == 0)
			{
				opinionRatingSpans[succ] = double.PositiveInfinity;
			}
			else if (rollingOccupancy >= scoreListSize)
			{
				opinionRatingSpans[succ] = double.NegativeInfinity;
			}
			else 
			{
				TermIndex.TermScore strength = 
					(TermIndex.TermScore) scoresToTerms.GetKey(scoreListSize - rollingOccupancy);

				int matchingOccupancy =
					CountMatchingOccupancy(scoresToTerms, strength.Score, scoreListSize - rollingOccupancy, true);
				int nonMatchingOccupancy =
					CountMatchingOccupancy(scoresToTerms, strength.Score,  scoreListSize - rollingOccupancy - 1, false); 
				
				if ((massRight && nonMatchingOccupancy > matchingOccupancy) ||
					(!massRight && nonMatchingOccupancy >= matchingOccupancy))
				{
					int nextSpan = scoreListSize - rollingOccupancy + matchingOccupancy;
					if (nextSpan >= scoreListSize)
					{
						opinionRatingSpans[succ] = double.PositiveInfinity;
					}
					else
					{
						strength = 
							(TermIndex.TermScore) scoresToTerms.GetKey(nextSpan);
						opinionRatingSpans[succ] = strength.Score;
					}
				}
				else
				{
					opinionRatingSpans[succ] = strength.Score;
				}
			}
		}
	}

	/// <summary>This utility calculates the occupancy for each score span.</summary>
	/// <param name="scores">Populated sorted list of scores.</param>
	/// <param name="score">Score to compare with each sorted list member's score.</param>
	/// <param name="index">Search for occupancy beginning from this index value.</param>
	/// <param name="right">
	/// True if the search cursor should proceed from <param name="index">index</param>
	/// through <param name="scores">scores</scoress>; false if the search cursor
	/// should proceed in reverse order from <param name="index">index</param>, down to zero.
	/// </param>
	/// <returns>The occupancy for the score span.</returns>
	private int CountMatchingOccupancy
		(SortedList scores, double score, int index, bool right)
	{
		int count = 0;
		for (int k = index; right ? k < scores.Count : k >= 0; k = right ? k + 1 : k - 1)
		{
			TermIndex.TermScore termScore = (TermIndex.TermScore) scores.GetKey(k);
			if (termScore.Score != score) break;
			count++;
		}
		return count;
	}

	#endregion

	#region Properties
	public int Size
	{
		get
		{
			return distribution.Length;
		}
	}
	#endregion
}
