using com.renbeNor.aware.collections;
using com.renbeNor.aware.domain;
using System;
using System.Collections;

/// <summary>
/// The root of the workspace: the library folder, the projects, the full-text index of their
/// documents, the notifications for the user and the extract files the saved data refers to.
/// </summary>
public class ConnectionState
{
	private static ConnectionState instance = null;
	private static object syncRoot = new object();

	private GlossaryFolder library;
	private ProjectCollection projects;
	private ISearchIndex storage;
	private NetworkState networkState;
	private CaseInsensitiveHashlist trackedFiles;

	private ConnectionState()
	{
		networkState = new NetworkState();
		trackedFiles = new CaseInsensitiveHashlist();
	}

	public static ConnectionState GetInstance()
	{
		lock (syncRoot)
		{
			if (instance == null)
			{
				instance = new ConnectionState();
			}
			return instance;
		}
	}

	/// <summary>
	/// The library folder.
	/// </summary>
	public GlossaryFolder GetConnectionSettings()
	{
		if (library == null)
		{
			library = new GlossaryFolder();
		}
		return library;
	}

	/// <summary>
	/// The projects.
	/// </summary>
	public ProjectCollection GetProfile()
	{
		if (projects == null)
		{
			projects = new ProjectCollection();
		}
		return projects;
	}

	/// <summary>
	/// The full-text index of the documents.
	/// </summary>
	public ISearchIndex GetStorage()
	{
		lock (syncRoot)
		{
			if (storage == null)
			{
				storage = new SearchIndex(AwareEnvironment.IndexDir);
			}
			return storage;
		}
	}

	public NetworkState GetNetworkState()
	{
		return networkState;
	}

	/// <summary>
	/// Notes that the saved data refers to the file.
	/// </summary>
	public void TrackFile(string path)
	{
		lock (syncRoot)
		{
			if (!trackedFiles.Contains(path))
			{
				trackedFiles.Add(path);
			}
		}
	}

	/// <summary>
	/// The messages for the user about changes made without them.
	/// </summary>
	public class NetworkState
	{
		private ArrayList notifications = new ArrayList();
		private DateTime lastNotified = DateTime.MinValue;

		public void Notify(string text)
		{
			ValidationException.RequireNonNull(new object[] { text });
			lock (notifications)
			{
				notifications.Add(text);
				lastNotified = DateTime.Now;
			}
		}
	}
}
