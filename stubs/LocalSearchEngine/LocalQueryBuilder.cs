// Stands in for the web search engines: builds the query of the local search engine.
using System;
using System.Collections;

/// <summary>
/// Notation of a local query
/// </summary>
[Serializable]
internal enum Notation
{
	GroupStart,
	GroupEnd,
	And,
	Or,
	Not,
	Must
}

/// <summary>
/// Builds a local query from a query tree: its notation and literals in order.
/// </summary>
internal class LocalQueryBuilder : IQueryBuilder
{
	private ArrayList _query = new ArrayList();	//Notation values and literal strings

	/// <summary>
	/// Gets the query built
	/// </summary>
	public ArrayList Query
	{
		get
		{
			return _query;
		}
	}

	public void BuildGroupStart()
	{
		_query.Add(Notation.GroupStart);
	}

	public void BuildGroupEnd()
	{
		_query.Add(Notation.GroupEnd);
	}

	public void BuildAnd()
	{
		_query.Add(Notation.And);
	}

	public void BuildOr()
	{
		_query.Add(Notation.Or);
	}

	public void BuildNot()
	{
		_query.Add(Notation.Not);
	}

	public void BuildMust()
	{
		_query.Add(Notation.Must);
	}

	public void BuildLiteral(string literal)
	{
		_query.Add(literal);
	}

	public void BuildDelimiter()
	{
		//literals and notation are separate items of the query: no delimiter is necessary
	}

	public void BuildQuote()
	{
		//a literal of several words is always matched as a phrase: no quote is necessary
	}
}
