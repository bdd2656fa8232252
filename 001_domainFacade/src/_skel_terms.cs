// SKELETON: every member here throws until its real behaviour is written; nothing here may stay.
using System;
using System.Collections;

public partial class AnchoredQuery
{
	private object resultSet;
	public AnchoredQuery(EngineRegistry logGroup, string query) { throw new NotImplementedException("TODO terms"); }
	public AnchoredQuery(EngineRegistry logGroup, string queryText, IList phraseStrings, int count, IList bannedTerms, int termsUsed, IList relevantTerms, IList highIfTerms) { throw new NotImplementedException("TODO terms"); }
	public static int[] GetMatchCounts(TermIndex index, int p1) { throw new NotImplementedException("TODO terms"); }
	public static int[] GetDomainTypes(TermIndex termCollection, TermDomainType type) { throw new NotImplementedException("TODO terms"); }
	public QueryNode GetQuery() { throw new NotImplementedException("TODO terms"); }
}
public partial class QueryMatcher
{
	public QueryMatcher(ICollection keys, int p1) { throw new NotImplementedException("TODO terms"); }
	public ArrayList Match(string phrase) { throw new NotImplementedException("TODO terms"); }
	private partial class PathCursor
	{
		public PathCursor(WordPair item, int p1) { throw new NotImplementedException("TODO terms"); }
		public void a(WordPair item, int p1) { throw new NotImplementedException("TODO terms"); }
	}
}
public partial class SearchQuery
{
	private IList GetTermsOfType(int[] stTypes, TermType type) { throw new NotImplementedException("TODO terms"); }
	private void OnDocumentAdded(DocumentFolder sender, DocumentFolder.FolderChangedEventArgs args) { throw new NotImplementedException("TODO terms"); }
	private void OnDocumentChanged(Document2 sender, Document2.DocumentEventArgs args) { throw new NotImplementedException("TODO terms"); }
}
public partial class TermIndex
{
	public void GetTermsInGroup(int level, ref IDictionary group, int p2) { throw new NotImplementedException("TODO terms"); }
}
public partial class TermIndex2
{
	private void a(DocumentFolder sender, DocumentFolder.FolderChangedEventArgs args) { throw new NotImplementedException("TODO terms"); }
	private void b(Document2 sender, Document2.DocumentEventArgs args) { throw new NotImplementedException("TODO terms"); }
	private void i() { throw new NotImplementedException("TODO terms"); }
	private void a(Document2 rule, int p1, int rindex) { throw new NotImplementedException("TODO terms"); }
}
