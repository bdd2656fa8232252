using System;
using System.Collections;

/// <summary>
/// Holds values for objects while data saved by older versions is read, keyed by the object and a
/// token that says what the value is; objects read later fetch their part from it.
/// </summary>
public class KeyedValueStore
{
	private static KeyedValueStore instance = new KeyedValueStore();

	private Hashtable entries = new Hashtable();

	private KeyedValueStore()
	{
	}

	public static KeyedValueStore Instance
	{
		get { return instance; }
	}

	/// <summary>The id of the document collection of a term index.</summary>
	public static object DocumentFolderIdToken
	{
		get { return "primary"; }
	}

	/// <summary>The document collection that owns a term index.</summary>
	public static object DocumentFolderToken
	{
		get { return "secondary"; }
	}

	/// <summary>The phrases of a document.</summary>
	public static object PhrasesToken
	{
		get { return "separator"; }
	}

	public void Add(object owner, object token, object value)
	{
		lock (entries)
		{
			Table(token)[owner] = value;
		}
	}

	public bool Contains(object owner, object token)
	{
		lock (entries)
		{
			return Table(token).ContainsKey(owner);
		}
	}

	public object Get(object owner, object token)
	{
		lock (entries)
		{
			return Table(token)[owner];
		}
	}

	private Hashtable Table(object token)
	{
		Hashtable table = (Hashtable)entries[token];
		if (table == null)
		{
			table = new Hashtable();
			entries[token] = table;
		}
		return table;
	}
}
