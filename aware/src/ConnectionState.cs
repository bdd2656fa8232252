using com.renbeNor.aware.collections;
using com.renbeNor.aware.domain;
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;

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

	/// <summary>
	/// Reads the workspace saved by Save, or starts a new one where there is none.
	/// </summary>
	public void Load()
	{
		lock (syncRoot)
		{
			string path = WorkspaceFile;
			if (!File.Exists(path))
			{
				GetConnectionSettings();
				GetProfile();
				return;
			}
			using (FileStream stream = File.OpenRead(path))
			{
				BinaryFormatter formatter = new BinaryFormatter();
				AwareEnvironment.LoadedVersion = (Version)formatter.Deserialize(stream);
				try
				{
					library = (GlossaryFolder)formatter.Deserialize(stream);
					projects = (ProjectCollection)formatter.Deserialize(stream);
				}
				finally
				{
					AwareEnvironment.LoadedVersion = null;
				}
			}
		}
	}

	/// <summary>
	/// Writes the workspace to its file, and removes the extract files it no longer refers to.
	/// </summary>
	public void Save()
	{
		lock (syncRoot)
		{
			trackedFiles.Clear();
			string path = WorkspaceFile;
			string temp = path + ".new";
			using (FileStream stream = File.Create(temp))
			{
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Serialize(stream, Assembly.GetExecutingAssembly().GetName().Version);
				GetConnectionSettings().SerializeRoot(formatter, stream);
				GetProfile().SerializeRoot(formatter, stream);
			}
			if (File.Exists(path))
			{
				File.Delete(path);
			}
			File.Move(temp, path);
			GetStorage().Flush();

			foreach (string extract in Directory.GetFiles(AwareEnvironment.ExtractsDir))
			{
				if (!trackedFiles.Contains(extract) && extract != AwareEnvironment.NoExtractFile)
				{
					File.SetAttributes(extract, FileAttributes.Normal);
					File.Delete(extract);
				}
			}
		}
	}

	private static string WorkspaceFile
	{
		get { return Path.Combine(AwareEnvironment.DataDir, "Workspace.dat"); }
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
		public delegate void NotifiedHandler();

		private ArrayList notifications = new ArrayList();
		private DateTime lastNotified = DateTime.MinValue;

		/// <summary>
		/// Raised when a notification comes.
		/// </summary>
		public event NotifiedHandler Notified;

		public void Notify(string text)
		{
			ValidationException.RequireNonNull(new object[] { text });
			lock (notifications)
			{
				notifications.Add(text);
				lastNotified = DateTime.Now;
			}
			NotifiedHandler handler = Notified;
			if (handler != null)
			{
				handler();
			}
		}

		public ArrayList GetNotifications()
		{
			lock (notifications)
			{
				return new ArrayList(notifications);
			}
		}

		/// <summary>
		/// When the last notification came, DateTime.MinValue if none did.
		/// </summary>
		public DateTime GetLastNotified()
		{
			return lastNotified;
		}
	}
}
