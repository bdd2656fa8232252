/*
 * Provides a Lucene full-text index over content strings, each document tagged with a content id
 * and a context id. The working index lives in a RAM directory. The constructor loads any existing
 * on-disk index from indexDir into it, Add and Remove change only the RAM copy, and Flush writes
 * the RAM copy over the on-disk index. Find combines the search text and the id list into one
 * query string and returns the content id of each hit. TextAnalyzer supplies TextTokenizer, built
 * on SearchTerm.SplitAndNormalize, to every writer and to the query parser.
 */
using System.Collections;
using System.IO;

using DotnetPark.NLucene.Analysis;
using DotnetPark.NLucene.Documents;
using DotnetPark.NLucene.QueryParser;
using DotnetPark.NLucene.Index;
using DotnetPark.NLucene.Search;
using DotnetPark.NLucene.Store;

public class TextAnalyzer : Analyzer
{
	public TextAnalyzer()
		: base()
	{
	}

	public override TokenStream TokenStream(string fieldName, TextReader reader)
	{
		// Every field name gets the same tokenizer.
		return new TextTokenizer(reader);
	}
}

public class TextTokenizer : Tokenizer
{
	string[] tokens;
	int index;

	public TextTokenizer(TextReader reader)
	{
		string strInput;

		ValidationException.RequireNonNull(new object[] { reader });

		// Reads the whole input at once; empty input yields zero tokens without calling
		// SplitAndNormalize.
		strInput = reader.ReadToEnd();
		if (strInput == "")
		{
			tokens = new string[0];
		}
		else
		{
			tokens = SearchTerm.SplitAndNormalize(strInput, true);
		}
		index = 0;
	}

	public override void Close()
	{
		// nothing to do
	}

	public override Token Next()
	{
		// The index moves forward before reading, and null is returned once it reaches
		// tokens.Length - 1. With three tokens, the first call returns tokens[1] with offsets 0
		// and 1, and the second returns null.
		index++;
		if (index < tokens.Length - 1)
			return new Token(tokens[index], index - 1, index);
		else
			return null;
	}
}

public class SearchIndex : ISearchIndex
{
	string indexDir;
	RamDirectory mainIndex;

	public SearchIndex(string indexDir)
	{
		IndexWriter writer = null;
		bool mainIndexExists;
		FsDirectory on_disk;

		ValidationException.RequireNonNull(new object[] { indexDir });

		// The directory must already exist; the index inside it need not.
		if (!(new DirectoryInfo(indexDir)).Exists)
		{
			throw new ValidationException("IndexDir: " + indexDir +
				" should be already created");
		}
		this.indexDir = indexDir;

		mainIndex = new RamDirectory();

		try
		{
			// Passing true creates a fresh, empty index in the new RAM directory.
			writer = new IndexWriter(mainIndex, new TextAnalyzer(), true);

			mainIndexExists = IndexReader.IndexExists(this.indexDir);

			if (mainIndexExists)
			{
				// The second argument is false here, because this branch runs only when an index
				// exists.
				on_disk = FsDirectory.GetDirectory(this.indexDir, !mainIndexExists);
				writer.AddIndexes(new FsDirectory[] { on_disk });
				// Merges the imported segments before the writer is closed in the finally block.
				writer.Optimize();
			}
		}
		finally
		{
			if (writer != null)
			{
				writer.Close();
			}
		}
	}

	public void Add(string content, ulong contextId, ulong contentId)
	{
		Document document;
		IndexWriter writer;

		ValidationException.RequireNonNull(new object[] { content });

		document = new Document();
		// The content is indexed but not stored, so a hit cannot give back its text. The ids are
		// untokenized keyword fields, so Remove's exact-term delete matches them.
		document.Add(Field.UnStored(StringDecoder.Decode("954.?4."), content));
		document.Add(Field.Keyword("contentId", contentId.ToString()));
		document.Add(Field.Keyword("contextId", contextId.ToString()));
		writer = null;
		try
		{
			// Passing false appends to the RAM index the constructor created.
			writer = new IndexWriter(mainIndex, new TextAnalyzer(), false);
			// Caps how many terms of one field are indexed.
			writer.maxFieldLength = 100000;
			writer.AddDocument(document);
		}
		catch (IOException ioe)
		{
			throw new ValidationException("Lucene add failed", ioe);
		}
		finally
		{
			if (writer != null)
			{
				writer.Close();
			}
		}
	}

	public void Remove(System.Collections.ArrayList context)
	{
		ValidationException.RequireNonNull(new object[] { context });
		ValidationException.RequireElementsOfType(context, typeof(ulong));

		foreach (ulong entry in context)
		{
			// Deletes every document whose contextId equals each given id, one id at a time.
			Remove(entry, "contextId");
		}
	}

	public void Remove(ulong contentId)
	{
		Remove(contentId, "contentId");
	}

	public ArrayList FindInContext(string text, System.Collections.ArrayList ids)
	{
		return Find(text, ids, "contextId");
	}

	public virtual ArrayList FindInDocuments(string text, System.Collections.ArrayList ids)
	{
		return Find(text, ids, "contentId");
	}

	public void Flush()
	{
		IndexWriter writer = null;

		try
		{
			// Passing true replaces whatever index is on disk with the RAM contents, rather than
			// merging into it.
			writer = new IndexWriter(this.indexDir, new TextAnalyzer(), true);
			writer.AddIndexes(new RamDirectory[] { mainIndex });
		}
		finally
		{
			if (writer != null)
			{
				writer.Close();
			}
		}
	}

	private void Remove(ulong contentId, string name)
	{
		try
		{
			IndexReader reader = IndexReader.Open(mainIndex);
			// Deletes every document whose named field holds exactly the decimal text of the id.
			reader.Delete(new Term(name, contentId.ToString()));
			reader.Close();
		}
		catch (IOException ioe)
		{
			throw new ValidationException("Lucene delete failed", ioe);
		}
	}

	private ArrayList Find(string text, System.Collections.ArrayList ids, string fieldname)
	{
		ArrayList returnIds;

		ValidationException.RequireNonNull(new object[] { text });
		ValidationException.RequireNonNull(new object[] { ids });
		ValidationException.RequireElementsOfType(ids, typeof(ulong));

		returnIds = new ArrayList();
		// An empty id list returns an empty result without opening a reader; Ids2String also needs
		// at least one id.
		if (ids.Count > 0)
		{
			string idList = Ids2String(ids, fieldname, text);

			IndexReader reader = null;
			Searcher searcher = null;

			try
			{
				reader = IndexReader.Open(mainIndex);
				searcher = new IndexSearcher(reader);
				// The default field is the same decoded name Add stores the content under.
				Query query = QueryParser.Parse(idList, StringDecoder.Decode("954.?4."), new TextAnalyzer());
				Hits hits = searcher.Search(query);
				foreach (Hit hit in hits)
				{
					// Each hit yields its contentId, even when the ids filtered on context.
					returnIds.Add(ulong.Parse(hit.Document["contentId"].Value));
				}
			}
			finally
			{
				if (searcher != null)
				{
					searcher.Close();
				}
				if (reader != null)
				{
					reader.Close();
				}
			}
		}

		return returnIds;
	}

	private string Ids2String(System.Collections.ArrayList ids, string name,
		string text)
	{
		System.Text.StringBuilder s = new System.Text.StringBuilder(StringDecoder.Decode("qrx"));
		s.Append(text);
		s.Append(StringDecoder.Decode("xs"));
		s.Append(StringDecoder.Decode("zq"));
		s.Append(name);
		s.Append(StringDecoder.Decode("`r"));

		// Appends every id but the last with a decoded separator after it, then the last id alone.
		// Three ids give id0, separator, id1, separator, id2.
		for (int count = 0; count < ids.Count - 1; count++)
		{
			s.Append(((ulong)ids[count]).ToString());
			s.Append(StringDecoder.Decode("z\u0015\u0008z"));
		}
		s.Append(((ulong)ids[ids.Count - 1]).ToString());
		s.Append(StringDecoder.Decode("s"));

		return s.ToString();
	}
}
