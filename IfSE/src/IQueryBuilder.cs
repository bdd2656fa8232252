/// <summary>
/// Instructions for what should be build for a 
/// series of query tree nodes.
/// </summary>
public interface IQueryBuilder
{
	/// <summary>
	/// Add opening for query term group, if applicable
	/// </summary>
	void BuildGroupStart();

	/// <summary>
	/// Add closing for query term group, if applicable
	/// </summary>
	void BuildGroupEnd();

	/// <summary>
	/// Add 'AND' operator notation
	/// </summary>
	void BuildAnd();

	/// <summary>
	/// Add 'OR' operator notation
	/// </summary>
	void BuildOr();

	/// <summary>
	/// Add 'NOT' operator notation
	/// </summary>
	void BuildNot();

	/// <summary>
	/// Build grouping part of literal
	/// </summary>
	void BuildMust();

	/// <summary>
	/// Add literal
	/// </summary>
	/// <param name="literal">search term</param>
	void BuildLiteral(string literal);

	/// <summary>
	/// Add delimiter between literal term and notation, if necessary.
	/// </summary>
	void BuildDelimiter();

	/// <summary>
	/// Add opening/closing quote for term literal, if applicable
	/// </summary>
	void BuildQuote();
}
