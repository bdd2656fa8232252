using System;
using System.Collections;

/// <summary>
/// Maps ids to the objects that carry them.
/// </summary>
public class NodeMap
{
	private Hashtable map = new Hashtable();

	public object Get(object key)
	{
		return map[key];
	}

	public bool IsKey(ulong uid)
	{
		return map.ContainsKey(uid);
	}

	public void Remove(object key)
	{
		map.Remove(key);
	}

	public void Insert(object key, object value)
	{
		map[key] = value;
	}
}
