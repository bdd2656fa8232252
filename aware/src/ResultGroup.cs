using System;
using System.Collections;

/// <summary>
/// A search result together with the queries that found it.
/// </summary>
public class ResultGroup
{
	private ISearchResult result;
	private IList queries;

	public ResultGroup(ISearchResult result, IList queries)
	{
		ValidationException.RequireNonNull(new object[] { result, queries });
		ValidationException.RequireElementsOfType(queries, typeof(AnchoredQuery));
		this.result = result;
		this.queries = queries;
	}

	public ISearchResult GetResult()
	{
		return result;
	}

	public IList GetQueries()
	{
		return queries;
	}

	/// <summary>
	/// The name of the engine that returned the result.
	/// </summary>
	public string GetEngineName()
	{
		return result.Source;
	}
}
