using System;

/// <summary>
/// Which terms of a term index a query draws on.
/// </summary>
public enum TermDomainType
{
	Special,
	Relevant,
	HighIf
}

/// <summary>
/// How a group of query terms is chosen.
/// </summary>
public enum TermType
{
	NonTargeted,
	MonoCategory
}

public partial class SearchQuery
{
	public partial class QueryActionEventArgs
	{
		/// <summary>
		/// What happened to the query history.
		/// </summary>
		public enum QueryAction
		{
			Added,
			Removed
		}
	}
}
