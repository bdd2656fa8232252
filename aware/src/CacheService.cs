using System;
using System.Collections;

/// <summary>
/// The catalogue of search sources the views offer: the streams of the search configuration
/// (the keys) and the engines they hold (the values).
/// </summary>
public class CacheService
{
	public delegate void FlushHandler();
	public delegate void UpdateHandler(SearchManager.UpdateEventArgs args);

	private static CacheService instance = null;
	private static object syncRoot = new object();

	private FlushHandler flushedHandler;

	private CacheService()
	{
		SearchManager.Instance.AddCompletedHandler(new SearchManager.CompletedCallback(OnCompleted));
	}

	public static CacheService Instance
	{
		get
		{
			lock (syncRoot)
			{
				if (instance == null)
				{
					instance = new CacheService();
				}
				return instance;
			}
		}
	}

	/// <summary>
	/// The names of the streams.
	/// </summary>
	public ArrayList GetKeys()
	{
		return new ArrayList(SearchManager.Instance.StreamNames);
	}

	/// <summary>
	/// The names of the engines of a stream; none for an unknown stream.
	/// </summary>
	public ArrayList LookupValues(string key)
	{
		ArrayList names = new ArrayList();
		if (SearchManager.Instance.ContainsGroup(key))
		{
			names.AddRange(SearchManager.Instance.ResolveNames(new ArrayList(new object[] { key })));
		}
		return names;
	}

	/// <summary>
	/// The names of all engines.
	/// </summary>
	public ICollection GetValues()
	{
		return SearchManager.Instance.GetDisplayNames().Keys;
	}

	/// <summary>
	/// The engines with their display names.
	/// </summary>
	public IDictionary GetAllEntries()
	{
		return SearchManager.Instance.GetDisplayNames();
	}

	/// <summary>
	/// The stream marked as the default one.
	/// </summary>
	public string GetDefaultKey()
	{
		return SearchManager.Instance.DefaultStreamName;
	}

	/// <summary>
	/// Reads the search configuration anew, applying the updates found.
	/// </summary>
	public void Flush()
	{
		SearchManager.Instance.Refresh();
	}

	/// <summary>
	/// Saves the search configuration.
	/// </summary>
	public void Close()
	{
		SearchManager.Instance.Save();
	}

	public void AddFlushedHandler(FlushHandler handler)
	{
		lock (syncRoot)
		{
			flushedHandler += handler;
		}
	}

	public void RemoveFlushedHandler(FlushHandler handler)
	{
		lock (syncRoot)
		{
			flushedHandler -= handler;
		}
	}

	/// <summary>
	/// Registers the handler asked to apply the updates that were found.
	/// </summary>
	public void AddUpdateHandler(UpdateHandler handler)
	{
		SearchManager.Instance.AddUpdateHandler(Callback(handler));
	}

	public void RemoveUpdateHandler(UpdateHandler handler)
	{
		SearchManager.Instance.RemoveUpdateHandler(Callback(handler));
	}

	private static SearchManager.UpdateCallback Callback(UpdateHandler handler)
	{
		return (SearchManager.UpdateCallback)Delegate.CreateDelegate(typeof(SearchManager.UpdateCallback), handler.Target, handler.Method);
	}

	private void OnCompleted()
	{
		FlushHandler handler = flushedHandler;
		if (handler != null)
		{
			handler();
		}
	}
}
