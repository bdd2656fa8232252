using System;
using System.Collections;

/// <summary>
/// Query node that represents search text literal
/// </summary>
public partial class TermNode
{
	/// <summary>
	/// Term kind: the term must be found
	/// </summary>
	public const int MustTerm = 1;

	private int _termKind;	//MustTerm, or any other value for a 'good' term

	/// <summary>
	/// Construct literal node
	/// </summary>
	/// <param name="text">Literal search term</param>
	/// <param name="termKind">MustTerm for a required term, else a 'good' term</param>
	public TermNode(string text, int termKind)
	{
		_literalText = text;
		_termKind = termKind;
	}

	/// <summary>
	/// Create query search string using arbitrary builder class
	/// </summary>
	/// <param name="builder">Query string builder class</param>
	public override void Construct(IQueryBuilder builder)
	{
		if(_termKind == MustTerm)
		{
			builder.BuildMust();
			builder.BuildDelimiter();
		}

		bool phrase = (_literalText.IndexOf(' ') >= 0);
		if(phrase)
		{
			builder.BuildQuote();
		}
		builder.BuildLiteral(_literalText);
		if(phrase)
		{
			builder.BuildQuote();
		}
	}

	/// <summary>
	/// Retrieve query term lists from tree
	/// </summary>
	/// <param name="mustTerms">'Must' term list</param>
	/// <param name="goodTerms">'Good' term list</param>
	/// <param name="badTerms">'Must not' term list</param>
	public override void Extract
	(
		ref IList mustTerms,
		ref IList goodTerms,
		ref IList badTerms
	)
	{
		if(_termKind == MustTerm)
		{
			mustTerms.Add(_literalText);
		}
		else
		{
			goodTerms.Add(_literalText);
		}
	}
}
