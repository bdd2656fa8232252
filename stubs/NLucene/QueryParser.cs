// Stands in for DotnetPark.NLucene.QueryParser (not served by NuGet): QueryParser.Parse,
// handed on to the Lucene.Net 4.8 classic QueryParser.
using DotnetPark.NLucene.Analysis;
using DotnetPark.NLucene.Search;
using Lucene.Net.Util;

namespace DotnetPark.NLucene.QueryParser
{
	public static class QueryParser
	{
		public static Query Parse(string query, string field, Analyzer analyzer)
		{
			Lucene.Net.QueryParsers.Classic.QueryParser parser =
				new Lucene.Net.QueryParsers.Classic.QueryParser(LuceneVersion.LUCENE_48, field, analyzer.lucene);
			return new Query(parser.Parse(query));
		}
	}
}
