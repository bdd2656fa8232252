using System;
using System.Collections;

/// <summary>
/// Keeps items once each, in the order they were added.
/// </summary>
public class ButtonTracker
{
	private ArrayList items = new ArrayList();

	public bool Contains(object item)
	{
		return items.Contains(item);
	}

	public void Add(object item)
	{
		if (!items.Contains(item))
		{
			items.Add(item);
		}
	}

	public void Remove(object item)
	{
		items.Remove(item);
	}

	public ICollection GetItems()
	{
		return ArrayList.ReadOnly(items);
	}
}
