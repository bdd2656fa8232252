using System;
using System.Collections;
using Xunit;

namespace aware.Tests
{
	public class QueryTreeTests
	{
		[Fact]
		public void NotSwapsGoodTermsIntoBadAndAndKeepsMust()
		{
			AndNode and = new AndNode();
			and.Add(new TermNode("alpha", TermNode.MustTerm));
			and.Add(new NotNode(new TermNode("beta")));
			OrNode or = new OrNode();
			or.Add(new TermNode("gamma"));
			or.Add(new TermNode("delta"));
			and.Add(or);

			string reason = null;
			Assert.True(and.IsValid(ref reason));
			IList must = new ArrayList(), good = new ArrayList(), bad = new ArrayList();
			and.Extract(ref must, ref good, ref bad);
			Assert.Equal(new object[] { "alpha" }, must);
			Assert.Equal(new object[] { "gamma", "delta" }, good);
			Assert.Equal(new object[] { "beta" }, bad);
		}

		[Fact]
		public void CompositesNeedTwoChildrenAndNodesTakeOneParent()
		{
			string reason = null;
			OrNode or = new OrNode();
			or.Add(new TermNode("one"));
			Assert.False(or.IsValid(ref reason));
			Assert.Equal(string.Empty, reason);

			TermNode shared = new TermNode("two");
			or.Add(shared);
			Assert.True(or.IsValid(ref reason));
			Assert.Throws<QueryException>(() => new AndNode().Add(shared));
			Assert.Throws<QueryException>(() => new AndNode().Add(null));
			Assert.Throws<QueryException>(() => new TermNode("x").Add(new TermNode("y")));
		}

		[Fact]
		public void NotNodeTakesOneChildAndNoNestedNot()
		{
			NotNode not = new NotNode(new TermNode("a"));
			Assert.Throws<QueryException>(() => not.Add(new TermNode("b")));
			Assert.Throws<QueryException>(() => new NotNode(new NotNode(new TermNode("c"))));
		}

		[Fact]
		public void SearchResultReplacesEntitiesFromTheShippedTable()
		{
			SearchResult result = new SearchResult(new Uri("http://127.0.0.1/a"), "caf&eacute; &copy; &bogus;", null, "engine");
			Assert.StartsWith("caf\u00e9 \u00a9 ", result.Title);
			Assert.DoesNotContain("&bogus;", result.Title);
			Assert.Null(result.Snippet);

			SearchResult adjacent = new SearchResult(new Uri("http://127.0.0.1/b"), "&eacute;t&eacute;", "&copy;2004;", "engine");
			Assert.Equal("\u00e9t\u00e9", adjacent.Title);
			Assert.Equal("\u00a92004;", adjacent.Snippet);
		}
	}
}
