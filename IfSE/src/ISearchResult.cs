using System;

/// <summary>
/// Read access to a search result's location, title, snippet and source.
/// </summary>
public interface ISearchResult
{
	/// <summary>
	/// Gets page title
	/// </summary>
	string Title
	{
		get;
	}

	/// <summary>
	/// Gets result location
	/// </summary>
	Uri Location
	{
		get;
	}

	/// <summary>
	/// Gets result snippet
	/// </summary>
	string Snippet
	{
		get;
	}

	/// <summary>
	/// Gets source proxy/engine name
	/// </summary>
	string Source
	{
		get;
	}
}
