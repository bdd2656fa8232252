// Stands in for DotnetPark.NLucene.Search (not served by NuGet): Searcher, IndexSearcher, Query, Hits and Hit,
// handed on to the Lucene.Net 4.8 IndexSearcher.
using System;
using System.Collections;
using DotnetPark.NLucene.Documents;
using DotnetPark.NLucene.Index;
using Lucene.Net.Search;

namespace DotnetPark.NLucene.Search
{
	public abstract class Searcher
	{
		public abstract Hits Search(Query query);

		public abstract void Close();
	}

	public class IndexSearcher : Searcher
	{
		readonly Lucene.Net.Search.IndexSearcher searcher;

		public IndexSearcher(IndexReader reader)
		{
			searcher = new Lucene.Net.Search.IndexSearcher(reader.lucene);
		}

		// all the documents that match, best first
		public override Hits Search(Query query)
		{
			TopDocs top = searcher.Search(query.lucene, Math.Max(1, searcher.IndexReader.MaxDoc));
			return new Hits(searcher, top.ScoreDocs);
		}

		public override void Close()
		{
			searcher.IndexReader.Dispose();
		}
	}

	public class Query
	{
		internal readonly Lucene.Net.Search.Query lucene;

		internal Query(Lucene.Net.Search.Query lucene)
		{
			this.lucene = lucene;
		}
	}

	public class Hits : IEnumerable
	{
		readonly ArrayList hits = new ArrayList();

		internal Hits(Lucene.Net.Search.IndexSearcher searcher, ScoreDoc[] found)
		{
			foreach (ScoreDoc scoreDoc in found)
			{
				hits.Add(new Hit(new Document(searcher.Doc(scoreDoc.Doc))));
			}
		}

		public IEnumerator GetEnumerator()
		{
			return hits.GetEnumerator();
		}
	}

	public class Hit
	{
		readonly Document document;

		internal Hit(Document document)
		{
			this.document = document;
		}

		public Document Document
		{
			get { return document; }
		}
	}
}
