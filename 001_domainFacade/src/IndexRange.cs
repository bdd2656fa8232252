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
	/// This constructor supports the Serialization constructor
	/// of derived classes.
	/// </summary>
	/// <param name="info"></param>
	/// <param name="context"></param>
	public IndexRange(System.Collections.SortedList disabledTerms) { throw new NotImplementedException("TODO terms"); }
	public int LevelOf(TermIndex.TermScore score) { throw new NotImplementedException("TODO terms"); }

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
