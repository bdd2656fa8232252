using System;
using System.Collections;
using System.Resources;
using System.Reflection;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;

/// <summary>
/// Data parent to search results, maintaining the search result's location, title, and snippet.
/// </summary>
[Serializable]
public class SearchResult : ISerializable, ISearchResult
{
	private Uri _location;
	private string _source;
	private string _title;
	private string _snippet;

	/// <summary>
	/// Create new search result item
	/// </summary>
	public SearchResult()
		: this(null, null, null, null)
	{
	}

	/// <summary>
	/// Create new search result item
	/// </summary>
	/// <param name="location">query form location</param>
	/// <param name="source">Search query proxy/engine</param>
	public SearchResult(Uri location, string source)
		: this(location, null, null, source)
	{
	}


    /// <summary>
    /// Create new search result item
    /// </summary>
    /// <param name="location">query form location</param>
    /// <param name="title">Title of hit's page</param>
    /// <param name="snippet">Snippet of text containing query terms, if applicable</param>
    /// <param name="source">Search query proxy/engine</param>
    public SearchResult(Uri location, string title, string snippet, string source)
    {
        lock (SyncRoot)
        {
            if (!entityTableLoaded)
            {
                createEntityTable();
            }
        }

        _location = location;
        _source = source;

        _title = ValidateEntities(title);
        _snippet = ValidateEntities(snippet);
    }


	/// <summary>
	/// Manual object serializer.
	/// </summary>
	/// <param name="info">Object serialization info</param>
	/// <param name="context">Serial context</param>
	protected SearchResult
	(
		SerializationInfo info, 
		StreamingContext context
	)
	{
        lock (SyncRoot)
        {
            if (!entityTableLoaded)
            {
                createEntityTable();
            }
        }

        string location = info.GetString(StringDecoder.Decode("\u000B/?(#\u0008?)/6.\u0005659;.354"));
        _location = location == null ? null : new Uri(location);
        _source = info.GetString(StringDecoder.Decode("\u000B/?(#\u0008?)/6.\u0005)5/(9?"));
        _title = info.GetString(StringDecoder.Decode("\u000B/?(#\u0008?)/6.\u0005.3.6?"));
        _snippet = info.GetString(StringDecoder.Decode("\u000B/?(#\u0008?)/6.\u0005)43**?."));
	}

	/// <summary>
	/// Object serializer.
	/// </summary>
	/// <param name="info">Object serialization info</param>
	/// <param name="context">Serial context</param>
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		info.AddValue(StringDecoder.Decode("\u000B/?(#\u0008?)/6.\u0005659;.354"), _location == null ? null : _location.ToString());
		info.AddValue(StringDecoder.Decode("\u000B/?(#\u0008?)/6.\u0005)5/(9?"), _source);
		info.AddValue(StringDecoder.Decode("\u000B/?(#\u0008?)/6.\u0005.3.6?"), _title);
		info.AddValue(StringDecoder.Decode("\u000B/?(#\u0008?)/6.\u0005)43**?."), _snippet);
	}

    /// <summary>
    /// Load text entities into a hash table for lookup. 
    /// </summary>
    private static void createEntityTable()
    {
        XMLEntityLoader();
        entityTableLoaded = true;
    }

    /// <summary>
    /// Replaces text entities with approrpiate text strings
    /// </summary>
    /// <param name="stringIn">The source text string</param>
    /// <returns>string - string with entities replaced</returns>
    private string ValidateEntities(string stringIn)
    {
        if (stringIn == null || stringIn == String.Empty)
            return stringIn;

        // An entity runs from '&' to the first ';', with no space or other '&' inside.
        Match m = Regex.Match(stringIn, @"&[^\s&;]+;", RegexOptions.IgnoreCase);

        // Let's replace if we find any entities.
        if (m.Success)
        {
            for (; m.Success; m = m.NextMatch())
            {
                // See if we have a valid entity to replace
                if (entityTable.ContainsKey(m.Value))
                {
                    stringIn = stringIn.Replace(m.Value, 
                        (string)entityTable[m.Value]);
                }
                else 
                {
                    stringIn = stringIn.Replace(m.Value, 
                        entityNotFound);
                }
            }
        }

        return stringIn;
    }

    /// <summary>
    /// Load entities and the corresponding ASCII values
    /// </summary>
    private static void XMLEntityLoader()
    {
        entityTable = new Hashtable();

        Stream stm = Assembly.GetExecutingAssembly().
            GetManifestResourceStream("IfSE.XMLEntities.txt");

        // Process the ISolat1 type entities
        if (stm != null)
        {
            StreamReader sr = null;
            try
            {
                sr = new StreamReader(stm, Encoding.Default);

                while(sr.Peek() > -1)
                {
                    string[] fields = sr.ReadLine().Split(new char[]{' '});

                    if (fields.Length == 2)
                    {
                        if (fields[1] == string.Empty) {
                            fields[1] = StringDecoder.Decode("z");
                        }
                        entityTable.Add(fields[0], fields[1]);
                    }
                }
            }
            finally
            {
                if (sr != null)
                    sr.Close();
            }

        }
    }

	/// <summary>
	/// Gets/sets  source proxy/engine name
	/// </summary>
	public string Source
	{
		get
		{
			return _source;
		}
		set
		{
			_source = value;
		}
	}

	/// <summary>
	/// Gets/sets  query form location
	/// </summary>
	public Uri Location
	{
		get
		{
			return _location;
		}
		set
		{
			_location = value;
		}
	}

	/// <summary>
	/// Gets/sets  page title
	/// </summary>
	public string Title
	{
		get
		{
			return _title;
		}
		set
		{
			_title = ValidateEntities(value);
		}
	}

	/// <summary>
	/// Gets/sets  result snippet
	/// </summary>
	public string Snippet
	{
		get
		{
			return _snippet;
		}
		set
		{
			_snippet = ValidateEntities(value);
		}
	}	

	#region Data Members
	/// <summary>
	/// Text entity lookup table
	/// </summary>
	static private Hashtable entityTable = null;

	/// <summary>
	/// XML entity lookup table load flag
	/// </summary>
	static private bool entityTableLoaded = false;

	/// <summary>
	/// Replacement for unknown entities
	/// </summary>
	static private readonly string entityNotFound = new String('ڤ', 1);

	static private object SyncRoot = new object();
	#endregion
}


/// <summary>
/// Exception raised for general failures while handling search queries
/// </summary>
[Serializable]
public class QueryException : ApplicationException
{
	/// <summary>
	/// Create search exception
	/// </summary>
	public QueryException() : base()
	{
    }

    /// <summary>
    /// Create search exception
    /// </summary>
	public QueryException(string message) : base(message)
	{
	}

    /// <summary>
    /// Create search exception
    /// </summary>
    public QueryException(string message, Exception err) 
		: base(message, err)
	{
	}

	/// <summary>
	/// Deserializing constructor.
	/// </summary>
	/// <param name="info">Object serialization info</param>
	/// <param name="context">Serial context</param>		
	protected QueryException
	(
		SerializationInfo info,
		StreamingContext context
	) : base (info, context)
	{
	}
}


/// <summary>
/// Exception raised for invalid search queries
/// </summary>
[Serializable]
public class InvalidQueryException : QueryException
{
	/// <summary>
	/// search error for invalid query string
	/// </summary>
	static public readonly string DefaultMessage = "Invalid query";

	/// <summary>
	/// search error for invalid search URL
	/// </summary>
	static public readonly string AlternateMessage = "Invalid search URL";

	/// <summary>
	/// Create search exception
	/// </summary>
	public InvalidQueryException() : base()
	{
	}

	/// <summary>
	/// Create search exception
	/// </summary>
	public InvalidQueryException(string message) : base(message)
	{
	}

	/// <summary>
	/// Create search exception
	/// </summary>
	public InvalidQueryException(string message, Exception err)
		: base(message, err)
	{
	}

	/// <summary>
	/// Deserializing constructor.
	/// </summary>
	/// <param name="info">Object serialization info</param>
	/// <param name="context">Serial context</param>		
	protected InvalidQueryException
		(
		SerializationInfo info,
		StreamingContext context
		) : base(info, context)
	{
	}
}
