// Stands in for the web search engines: a search engine plug-in that answers queries from the
// documents of a folder on this machine.
using System;
using System.Collections;
using System.IO;
using System.Text;
using com.renbeNor.aware.ifSearchEng;

/// <summary>
/// Search engine over the documents of a local folder, named by the environment variable
/// AWARE_SEARCH_DOCUMENTS.  A document is a hit when its words meet the query's AND, OR and
/// NOT and hold every 'must' term; a literal of several words must appear as a phrase.  A
/// 'good' operand of an AND (a term without 'must', or a group of such terms) is only
/// preferred beside a 'must' or NOT operand: there the document need not hold it.
/// </summary>
public class LocalSearchEngine : ISearchEngine
{
	private const string DocumentsSetting = "AWARE_SEARCH_DOCUMENTS";
	private const int PageSize = 10;	//most results returned by one GetResults call

	/// <summary>
	/// Get the unique name of the search engine
	/// </summary>
	public string Name
	{
		get
		{
			return "Local";
		}
	}

	/// <summary>
	/// Builds the query; the documents are searched by GetResults.
	/// </summary>
	public QueryState SubmitQuery(QueryNode q)
	{
		string folder = Environment.GetEnvironmentVariable(DocumentsSetting);
		if(folder == null)
		{
			throw new QueryException("No documents folder is set in " + DocumentsSetting);
		}
		LocalQueryBuilder builder = new LocalQueryBuilder();
		q.Construct(builder);
		return new LocalQueryState(Path.GetFullPath(folder), builder.Query, 0, false);
	}

	/// <summary>
	/// Searches the next documents of the folder, in name order, until a page of results is found.
	/// </summary>
	public ICollection GetResults(QueryState state, out QueryState nextState)
	{
		LocalQueryState query = (LocalQueryState) state;
		ArrayList results = new ArrayList();
		string[] files = Directory.GetFiles(query.Folder);
		Array.Sort(files, StringComparer.Ordinal);
		int position = query.Position;
		while((position < files.Length) && (results.Count < PageSize))
		{
			string file = files[position++];
			string text = File.ReadAllText(file);
			int index = 0;
			bool mustHeld = true;
			bool good;
			if(Expression(query.Query, ref index, Words(text), ref mustHeld, out good) && mustHeld)
			{
				results.Add(new SearchResult(new Uri(file), Path.GetFileName(file), Snippet(query.Query, text), Name));
			}
		}
		nextState = new LocalQueryState(query.Folder, query.Query, position, position >= files.Length);
		return results;
	}

	/// <summary>
	/// Evaluates the query items from index up to the end of their group; good tells whether
	/// they are all 'good' terms.
	/// </summary>
	private static bool Expression(IList query, ref int index, string words, ref bool mustHeld, out bool good)
	{
		bool held = Operand(query, ref index, words, ref mustHeld, out good);
		while((index < query.Count) && !Notation.GroupEnd.Equals(query[index]))
		{
			Notation operation = (Notation) query[index++];
			bool nextGood;
			bool next = Operand(query, ref index, words, ref mustHeld, out nextGood);
			if(operation == Notation.Or)
			{
				held = held | next;
				good = good && nextGood;
			}
			else if(good == nextGood)
			{
				held = held & next;
			}
			else if(good)
			{
				held = next;
				good = false;
			}
		}
		return held;
	}

	private static bool Operand(IList query, ref int index, string words, ref bool mustHeld, out bool good)
	{
		object item = query[index++];
		good = (item is string);
		if(good)
		{
			return Holds(words, (string) item);
		}
		bool held;
		switch((Notation) item)
		{
			case Notation.Not:
				held = !Operand(query, ref index, words, ref mustHeld, out good);
				good = false;
				return held;
			case Notation.Must:
				held = Operand(query, ref index, words, ref mustHeld, out good);
				good = false;
				mustHeld = mustHeld && held;
				return held;
			default:	//Notation.GroupStart
				bool group = Expression(query, ref index, words, ref mustHeld, out good);
				index++;	//past Notation.GroupEnd
				return group;
		}
	}

	/// <summary>
	/// The first line of the text that holds a literal of the query
	/// </summary>
	private static string Snippet(IList query, string text)
	{
		foreach(string line in text.Split('\n'))
		{
			string words = Words(line);
			foreach(object item in query)
			{
				if((item is string) && Holds(words, (string) item))
				{
					return line.Trim();
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Whether the words hold the words of the literal in sequence
	/// </summary>
	private static bool Holds(string words, string literal)
	{
		string sought = Words(literal);
		return (sought.Length > 1) && (words.IndexOf(sought, StringComparison.Ordinal) >= 0);
	}

	/// <summary>
	/// The words of a text in lower case, each with a space before and after
	/// </summary>
	private static string Words(string text)
	{
		StringBuilder words = new StringBuilder(" ");
		foreach(char c in text)
		{
			if(char.IsLetterOrDigit(c))
			{
				words.Append(char.ToLowerInvariant(c));
			}
			else if(words[words.Length - 1] != ' ')
			{
				words.Append(' ');
			}
		}
		if(words[words.Length - 1] != ' ')
		{
			words.Append(' ');
		}
		return words.ToString();
	}
}

/// <summary>
/// State of a local query: the documents folder, the query and the next document to search
/// </summary>
[Serializable]
internal class LocalQueryState : QueryState
{
	public readonly string Folder;
	public readonly ArrayList Query;
	public readonly int Position;

	public LocalQueryState(string folder, ArrayList query, int position, bool finished) : base(finished)
	{
		Folder = folder;
		Query = query;
		Position = position;
	}
}
