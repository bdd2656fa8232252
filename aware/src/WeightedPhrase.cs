/*
 * Holds a word sequence with an occurrence count and derives its score lazily. Score computes the
 * value once from the word count and the frequency, both damped logarithmically, and caches it.
 * After that, SetFrequency refuses changes. NaN in the score field marks a score not yet computed,
 * and a newly built phrase starts with it.
 */
using System;
using System.Runtime.Serialization;

/// <summary>A phrase weighted by its length and by how often it occurs.</summary>
[Serializable]
public class WeightedPhrase : WordSequence
{
	private double score;
	private ushort frequency;

	public WeightedPhrase(int[] words, ushort frequency)
		: base(words)
	{
		this.frequency = frequency;
		score = double.NaN;
	}

	/// <summary>
	/// This constructor supports the Serialization constructor
	/// of derived classes.
	/// </summary>
	/// <param name="info"></param>
	/// <param name="context"></param>
	protected WeightedPhrase
		(System.Runtime.Serialization.SerializationInfo info, StreamingContext context)
		: base(info, context)
	{
		// The score is restored as well, so a phrase saved after scoring still rejects
		// SetFrequency.
		frequency = info.GetUInt16(StringDecoder.Decode("\u001E59\n2(;)?\u0005<(?+/?49#"));
		score = info.GetDouble(StringDecoder.Decode("\u001E59\n2(;)?\u0005.<.6\t95(?"));
	}

	public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, StreamingContext context)
	{
		base.GetObjectData(info, context);
		info.AddValue(StringDecoder.Decode("\u001E59\n2(;)?\u0005<(?+/?49#"), frequency);
		info.AddValue(StringDecoder.Decode("\u001E59\n2(;)?\u0005.<.6\t95(?"), score);
	}

	/// <summary>Tells whether the phrase holds more than white space and digits.</summary>
	public bool IsTextual()
	{
		bool textual = false;
		string text = Text();
		for (int k = 0; k < text.Length; k++)
		{
			char letter = text[k];
			if (!char.IsWhiteSpace(letter) && !char.IsDigit(letter))
			{
				textual = true;
				break;
			}
		}

		// For text made only of digits and white space, a four-character text may still count as
		// textual, depending on how it starts and on a character it must lack, all taken from
		// StringDecoder.
		if (!textual && Text().Length == 4)
		{
			if (Text().StartsWith(StringDecoder.Decode("k")) || Text().StartsWith(StringDecoder.Decode("h")))
			{
				if (Text().IndexOf(StringDecoder.Decode("z")) == -1)
				{
					textual = true;
				}
			}
		}
		return textual;
	}

	/// <summary>
	/// A length above one becomes 1 + log2 of the word count, and a frequency above five becomes 5
	/// + log2 of the excess over five plus one. The result is frequency times length to the power
	/// 1.5, so two words seen twice give 2 times 2^1.5, about 5.66.
	/// </summary>
	private double ComputeScore()
	{
		double length = WordIds().Length;
		double weightedFrequency = frequency;
		if (length > 1.0)
		{
			length = 1.0 + Math.Log(length - 1.0 + 1.0, 2.0);
		}
		if (weightedFrequency > 5.0)
		{
			weightedFrequency = 5.0 + Math.Log(weightedFrequency - 5.0 + 1.0, 2.0);
		}
		return weightedFrequency * Math.Pow(length, 1.5);
	}

	public override double Score
	{
		get
		{
			if (double.IsNaN(score))
			{
				score = ComputeScore();
			}
			return score;
		}
	}

	/// <summary>The words of the phrase.</summary>
	public string GetText()
	{
		return Text();
	}

	public ushort GetFrequency()
	{
		return frequency;
	}

	public void SetFrequency(ushort value)
	{
		if (!double.IsNaN(score))
		{
			throw new ValidationException("Frequency cannot be changed after scoring.");
		}
		frequency = value;
	}
}
