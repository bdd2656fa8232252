using System;
using System.Collections;
using System.Text;
using System.Runtime.Serialization;

/// <summary>
///		Class which holds information about the Search Settings: the sources
///		to search, the maximum numbers of hits and queries, the ratio to score
///		and whether query terms are added as user text.
/// </summary>
[Serializable()]
public class SearchSettings : ISerializable
{

	/// <summary>
	///		Record the search path, number of hits, number of queries and
	///		ratio to score.
	/// </summary>
	/// <param name="sources">
	///		List of paths describing search path.
	///	</param>
	/// <param name="numHits">
	///		Maximum number of results expected to be returned for a Search.
	/// </param>
	/// <param name="numQueries">
	///		Maximum number of queries expected to be returned for a Search.
	/// </param>
	/// <param name="ratioToScore">
	///		Magic number used to scale the relative score of each item in a
	///		search result.
	/// </param>
	/// <param name="addQueryTermsAsUser">
	/// 	Boolean determining whether to add new query terms as user text
	///		or not.
	/// </param>
	public SearchSettings(ArrayList sources, int numHits, int numQueries, double ratioToScore, bool addQueryTermsAsUser)
	{
		ValidationException.RequireNonNull(new object[] { sources });

		searchPath = new ArrayList();

		// Setters used instead of assignment to perform checks on data.
		SetSources(sources);

		// Values are set before the checks below are performed.
		numberOfHits = 10;
		numberOfQueries = 10;
		ratio = 2.0;

		// This might throw exceptions
		ValidateNumHits(numHits);
		ValidateNumQueries(numQueries);
		ValidateRatioToScore(ratioToScore);

		numberOfHits = numHits;
		numberOfQueries = numQueries;
		ratio = ratioToScore;
		this.addQueryTermsAsUser = addQueryTermsAsUser;
	}

	/// <summary>
	///		Deserialising constructor.
	/// </summary>
	/// <param name="info">
	///		Information stream
	/// </param>
	/// <param name="context">
	///		Context object.
	/// </param>
	protected SearchSettings(SerializationInfo info, StreamingContext context)
	{
		ratio = info.GetDouble(StringDecoder.Decode("\t?;(92\t?..34=)\u0005(;.35\u000E5\t95(?"));
		searchPath = (System.Collections.ArrayList) info.GetValue(StringDecoder.Decode("\t?;(92\t?..34=)\u0005)5/(9?)"),typeof(System.Collections.ArrayList));
		numberOfHits = info.GetInt32(StringDecoder.Decode("\t?;(92\t?..34=)\u00054/78?(\u0008?)/6.)\u0008?+/?).?>"));
		numberOfQueries = info.GetInt32(StringDecoder.Decode("\t?;(92\t?..34=)\u00054/78?(\u000B/?(3?)"));
		addQueryTermsAsUser = info.GetBoolean(StringDecoder.Decode("\t?;(92\t?..34=)\u0005;>>\u000B/?(#\u000E?(7)\u001B)\u000F)?("));
	}

	/// <summary>
	///		Default constructor using the default source and limits.
	/// </summary>
	public SearchSettings() : this(new System.Collections.ArrayList(
		new object[] {SearchManager.Instance.DefaultStreamName}), 10, 10, 2, true)
	{
	}

	/// <summary>
	///		Creates a new SearchSettings object that is a copy of
	///		an existing SearchSettings object.
	/// </summary>
	/// <param name="settings">
	///		Settings object used as a template.
	/// </param>
	public SearchSettings(SearchSettings settings) : this(settings.GetSources(), settings.GetNumHits(), 
		settings.GetNumQueries(), settings.GetRatioToScore(), settings.GetAddQueryTermsAsUser())
	{
	}

	/// <summary>
	///		Required implementation of serialize object
	/// </summary>
	/// <param name="info">
	///		Information stream
	/// </param>
	/// <param name="context">
	///		Context object.
	/// </param>
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		info.AddValue(StringDecoder.Decode("\t?;(92\t?..34=)\u0005)5/(9?)"), searchPath);
		info.AddValue(StringDecoder.Decode("\t?;(92\t?..34=)\u00054/78?(\u0008?)/6.)\u0008?+/?).?>"), numberOfHits);
		info.AddValue(StringDecoder.Decode("\t?;(92\t?..34=)\u00054/78?(\u000B/?(3?)"), numberOfQueries);
		info.AddValue(StringDecoder.Decode("\t?;(92\t?..34=)\u0005(;.35\u000E5\t95(?"), ratio);
		info.AddValue(StringDecoder.Decode("\t?;(92\t?..34=)\u0005;>>\u000B/?(#\u000E?(7)\u001B)\u000F)?("), addQueryTermsAsUser);
	}

	/// <summary>
	///		Checks that the number of hits lies within the allowed range.
	/// </summary>
	/// <param name="numHits">
	///		Integer greater than 0, less than 100
	/// </param>
	/// <exception cref="MessageException">
	///		Thrown if the number is out of range.
	/// </exception>
	public void ValidateNumHits(int numHits)
	{
		// Just a simple piece of data to be validated
		if (numHits < 1)
			throw new MessageException(ABStrings.ABEX158 + 1 + StringDecoder.Decode("t"));
		else if (numHits > 99)
			throw new MessageException(ABStrings.ABEX158 + 99 + StringDecoder.Decode("t"));
	}

	/// <summary>
	///		Checks that the number of queries lies within the allowed range.
	/// </summary>
	/// <param name="numQueries">
	///		Integer greater than 0, less than 100
	/// </param>
	/// <exception cref="MessageException">
	///		Thrown if the number is out of range.
	/// </exception>
	public void ValidateNumQueries(int numQueries)
	{
		// Just a simple piece of data to be validated
		if (numQueries < 1)
			throw new MessageException(ABStrings.ABEX158 + 1 + StringDecoder.Decode("t"));
		else if (numQueries > 99)
			throw new MessageException(ABStrings.ABEX158 + 99 + StringDecoder.Decode("t"));
	}

	/// <summary>
	///		Checks that the ratio to score lies within the allowed range.
	/// </summary>
	/// <param name="ratioToScore">
	///		Magic number used to scale the relative score of each item in a
	///		search result.
	/// </param>
	/// <exception cref="MessageException">
	///		Thrown if the ratio is out of range.
	/// </exception>
	public void ValidateRatioToScore(double ratioToScore)
	{
		// Just a simple piece of data to be validated
		if (ratioToScore < 1)
			throw new MessageException(ABStrings.ABEX168 + 1 + StringDecoder.Decode("t"));
		else if (ratioToScore > 100)
			throw new MessageException(ABStrings.ABEX168 + 100 + StringDecoder.Decode("t"));
	}

	/// <summary>
	///		Describes how these Search Settings differ from the given ones.
	/// </summary>
	/// <param name="comparisonData">
	///		Another Search Settings object to compare to this one.
	/// </param>
	/// <returns>
	///		A description of the differences, or null, if these Search
	///		Settings were the same as the given ones.
	/// </returns>
	public string DiffSettings(SearchSettings comparisonData)
	{
		StringBuilder output = new StringBuilder(System.String.Empty);

		if (GetNumHits() != comparisonData.GetNumHits())
			output.Append(ABStrings.ABEX169 + GetNumHits()
				+ StringDecoder.Decode("z.5z") + comparisonData.GetNumHits() + StringDecoder.Decode("tzz"));
		if (GetNumQueries() != comparisonData.GetNumQueries())
			output.Append(ABStrings.ABEX170 + GetNumQueries() + StringDecoder.Decode("z.5z")
				+ comparisonData.GetNumQueries() + StringDecoder.Decode("tzz"));
		if (GetRatioToScore() != comparisonData.GetRatioToScore())
			output.Append(ABStrings.ABEX169 + GetRatioToScore() + StringDecoder.Decode("z.5z")
				+ comparisonData.GetRatioToScore() + StringDecoder.Decode("tzz"));

		if (output.ToString().Equals(System.String.Empty))
			return null;

		return output.ToString();
	}

	/// <summary>
	///		A list of paths describing where to look for Search files.
	/// </summary>
	/// <param name="sources">
	///		List of strings.
	/// </param>
	/// <exception cref="ValidationException">
	///		Error if the list is null, contains anything but strings, or
	///		holds more than one entry where the first is null.
	///	</exception>
	public void SetSources(ArrayList sources)
	{
		ValidationException.RequireNonNull(new object[] { sources });

		// Allow a clear array list...
		if (sources.Count == 0)
		{
			if (searchPath.Count > 0)
			{
				// Prevents future null pointer errors in places such as ToString
				// which might not want to pass the check for not null,
				// but without the check for empty list.
				searchPath = new ArrayList();
			}
			return;
		}
			// Allow setting a list of one, which contains null.
		else if (sources [0] == null)
		{
			if (sources.Count > 1)
				throw new ValidationException(ABStrings.ABEX171);

			// Prevents future null pointer errors in places such as ToString
			// which might not want to pass the check for not null,
			// but without the check for empty list.
			searchPath = new ArrayList();
			return;
		}

		ValidationException.RequireElementsOfType(sources, typeof (System.String));

		searchPath = new ArrayList(sources);
	}

	protected void SetNumHits(int NumHits)
	{
		this.ValidateNumHits(NumHits);
		numberOfHits = NumHits;
	}

	protected void SetNumQueries(int NumQueries)
	{
		this.ValidateNumQueries(NumQueries);
		numberOfQueries = NumQueries;
	}

	protected void SetRatioToScore(double RatioToScore)
	{
		this.ValidateRatioToScore(RatioToScore);
		ratio = RatioToScore;
	}

	protected void SetAddQueryTermsAsUser(bool addQueryTermsAsUser)
	{
		this.addQueryTermsAsUser = addQueryTermsAsUser;
	}
	#region Public Properties
	/// <summary>
	///		A list of paths describing where to look for Search files.
	/// </summary>
	public System.Collections.ArrayList GetSources()
	{
		return System.Collections.ArrayList.ReadOnly(searchPath);
	}

	/// <summary>
	///		Maximum number of Searches that should be reported for any
	///		Search operations.
	/// </summary>
	public int GetNumHits()
	{
		return numberOfHits;
	}

	/// <summary>
	///		Maximum number of Queries that should be reported for any
	///		Search operations.
	/// </summary>
	public int GetNumQueries()
	{
		return numberOfQueries;
	}

	/// <summary>
	///		Magic value which changes the ratio of relevance of each item
	///		in the scores of a Search Results view.
	/// </summary>
	public double GetRatioToScore()
	{
		return ratio;
	}

	public bool GetAddQueryTermsAsUser()
	{
		return addQueryTermsAsUser;
	}
	#endregion
	#region Private Members
	private System.Collections.ArrayList searchPath;
	private int numberOfHits;
	private int numberOfQueries;
	private double ratio;
	private bool addQueryTermsAsUser;
	#endregion
}
