// Stands in for DotnetPark.NLucene.Index (not served by NuGet): IndexWriter, IndexReader and Term,
// handed on to the Lucene.Net 4.8 IndexWriter and DirectoryReader.
using System;
using DotnetPark.NLucene.Analysis;
using DotnetPark.NLucene.Documents;
using DotnetPark.NLucene.Store;
using Lucene.Net.Analysis.Miscellaneous;
using Lucene.Net.Index;
using Lucene.Net.Util;

namespace DotnetPark.NLucene.Index
{
	public class IndexWriter
	{
		// the most terms indexed from one field of a document
		public int maxFieldLength = 10000;

		readonly Lucene.Net.Index.IndexWriter writer;
		readonly Analyzer analyzer;

		public IndexWriter(Directory directory, Analyzer analyzer, bool create)
		{
			IndexWriterConfig config = new IndexWriterConfig(LuceneVersion.LUCENE_48, analyzer.lucene);
			config.OpenMode = create ? OpenMode.CREATE : OpenMode.APPEND;
			writer = new Lucene.Net.Index.IndexWriter(directory.lucene, config);
			this.analyzer = analyzer;
		}

		public IndexWriter(string path, Analyzer analyzer, bool create)
			: this(FsDirectory.GetDirectory(path, false), analyzer, create)
		{
		}

		public void AddDocument(Document document)
		{
			writer.AddDocument(document.lucene, new LimitTokenCountAnalyzer(analyzer.lucene, maxFieldLength));
		}

		public void AddIndexes(Directory[] directories)
		{
			writer.AddIndexes(Array.ConvertAll(directories, directory => directory.lucene));
		}

		public void Optimize()
		{
			writer.ForceMerge(1);
		}

		public void Close()
		{
			writer.Dispose();
		}
	}

	public class IndexReader
	{
		internal readonly DirectoryReader lucene;
		readonly Lucene.Net.Store.Directory directory;

		IndexReader(Lucene.Net.Store.Directory directory)
		{
			this.directory = directory;
			lucene = DirectoryReader.Open(directory);
		}

		public static bool IndexExists(string path)
		{
			using (Lucene.Net.Store.Directory directory = Lucene.Net.Store.FSDirectory.Open(path))
			{
				return DirectoryReader.IndexExists(directory);
			}
		}

		public static IndexReader Open(Directory directory)
		{
			return new IndexReader(directory.lucene);
		}

		// Lucene 4 readers delete nothing: a writer on the reader's folder deletes and commits.
		public void Delete(Term term)
		{
			IndexWriterConfig config = new IndexWriterConfig(LuceneVersion.LUCENE_48, null);
			config.OpenMode = OpenMode.APPEND;
			using (Lucene.Net.Index.IndexWriter writer = new Lucene.Net.Index.IndexWriter(directory, config))
			{
				writer.DeleteDocuments(term.lucene);
			}
		}

		public void Close()
		{
			lucene.Dispose();
		}
	}

	public class Term
	{
		internal readonly Lucene.Net.Index.Term lucene;

		public Term(string field, string text)
		{
			lucene = new Lucene.Net.Index.Term(field, text);
		}
	}
}
