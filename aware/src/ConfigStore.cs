using System;
using System.Collections;
using System.IO;
using System.Reflection;
using com.renbeNor.aware.ifSearchEng;

/// <summary>
/// The configuration folder of the search engines: the configuration file and the engine plug-in
/// assemblies.  Full updates replace the whole folder.
/// <para>
/// Updates come from the update source, a folder on this machine named by the environment variable
/// AWARE_SEARCH_UPDATES.  Each subfolder of its "full" folder is one full update: a complete
/// configuration folder.  Pending updates are applied in the order of their names into a staging
/// folder beside the configuration folder, and a commit puts the staged folder in place of the
/// configuration folder.  The names of the committed updates are kept in the file Updates.txt of the
/// configuration folder.
/// </para>
/// <para>
/// Engines are loaded from the bytes of the assemblies, so the files stay free to be replaced by
/// an update and a new load picks up the updated engines.
/// </para>
/// </summary>
public class ConfigStore
{
    #region Fields

    private const string UPDATE_SOURCE_SETTING = "AWARE_SEARCH_UPDATES";
    private const string FULL_UPDATES_DIR = "full";
    private const string COMMITTED_FILE = "Updates.txt";
    private const string STAGING_SUFFIX = ".new";

    // The configuration folder.
    private string folder;

    // The names of the full updates committed to the configuration folder.
    private System.Collections.ArrayList committedUpdates = new System.Collections.ArrayList();

    // The folders of the full updates not yet committed, as last counted.
    private System.Collections.ArrayList pendingUpdates = new System.Collections.ArrayList();

    // The names of the full updates applied to the staging folder.
    private System.Collections.ArrayList stagedUpdates = new System.Collections.ArrayList();

    #endregion //Fields

    #region Constructors

    /// <summary>
    /// Opens the configuration folder, creating it if there is none.
    /// </summary>
    /// <param name="folder">the configuration folder</param>
    public ConfigStore(string folder)
    {
        this.folder = folder;
        Directory.CreateDirectory(folder);
    }
    #endregion //Constructors

    #region Public Methods

    /// <summary>
    /// Reads the names of the committed updates.
    /// </summary>
    public void Load()
    {
        committedUpdates.Clear();
        string committedFile = Path.Combine(folder, COMMITTED_FILE);
        if (File.Exists(committedFile))
        {
            committedUpdates.AddRange(File.ReadAllLines(committedFile));
        }
    }

    /// <summary>
    /// Writes the names of the committed updates.
    /// </summary>
    public void Save()
    {
        File.WriteAllLines(Path.Combine(folder, COMMITTED_FILE),
            (string[])committedUpdates.ToArray(typeof(string)));
    }

    /// <summary>
    /// Determines if the update source can be reached.
    /// </summary>
    public bool IsAvailable()
    {
        return UpdateSource != null;
    }

    /// <summary>
    /// The folder the setting names as the update source, null when it is not set or not there.
    /// </summary>
    internal static string UpdateSource
    {
        get
        {
            string source = Environment.GetEnvironmentVariable(UPDATE_SOURCE_SETTING);
            return (source != null && Directory.Exists(source)) ? source : null;
        }
    }

    /// <summary>
    /// Counts the full updates in the update source that are not committed yet.
    /// </summary>
    /// <param name="accessible">out parameter of whether the update source could be read</param>
    /// <returns>the number of pending full updates</returns>
    public int GetNumUpdates(out bool accessible)
    {
        pendingUpdates.Clear();
        accessible = IsAvailable();
        if (accessible)
        {
            try
            {
                string updatesDir = Path.Combine(UpdateSource, FULL_UPDATES_DIR);
                if (Directory.Exists(updatesDir))
                {
                    string[] updates = Directory.GetDirectories(updatesDir);
                    Array.Sort(updates, StringComparer.Ordinal);
                    foreach (string update in updates)
                    {
                        if (!committedUpdates.Contains(Path.GetFileName(update)))
                        {
                            pendingUpdates.Add(update);
                        }
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                pendingUpdates.Clear();
                accessible = false;
            }
        }
        return pendingUpdates.Count;
    }

    /// <summary>
    /// Applies a pending full update to the staging folder.
    /// </summary>
    /// <param name="i">the position of the update among the pending ones</param>
    /// <returns>whether the update was applied</returns>
    public bool ApplyUpdate(int i)
    {
        string update = (string)pendingUpdates[i];
        string staging = folder + STAGING_SUFFIX;
        try
        {
            if (Directory.Exists(staging))
            {
                Directory.Delete(staging, true);
            }
            Directory.CreateDirectory(staging);
            foreach (string file in Directory.GetFiles(update))
            {
                File.Copy(file, Path.Combine(staging, Path.GetFileName(file)));
            }
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            return false;
        }
        stagedUpdates.Add(Path.GetFileName(update));
        return true;
    }

    /// <summary>
    /// Puts the staged folder in place of the configuration folder and records the applied updates.
    /// </summary>
    /// <returns>whether the commit succeeded; true if nothing was staged</returns>
    public bool Commit()
    {
        if (stagedUpdates.Count == 0)
        {
            return true;
        }
        try
        {
            Directory.Delete(folder, true);
            Directory.Move(folder + STAGING_SUFFIX, folder);
            committedUpdates.AddRange(stagedUpdates);
            stagedUpdates.Clear();
            Save();
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Loads the engines of the plug-in assemblies in the configuration folder: an instance of each
    /// public class that implements ISearchEngine.
    /// </summary>
    /// <param name="modelParameter">out parameter of the parameters the plug-in assemblies carry
    /// (their AssemblyMetadata keys and values)</param>
    /// <returns>the loaded engines</returns>
    public SearchEngineList LoadEngines(out System.Collections.Hashtable modelParameter)
    {
        modelParameter = new System.Collections.Hashtable();
        System.Collections.ArrayList engines = new System.Collections.ArrayList();
        string[] files = Directory.GetFiles(folder, "*.dll");
        Array.Sort(files, StringComparer.Ordinal);
        foreach (string file in files)
        {
            Assembly assembly;
            try
            {
                assembly = Assembly.Load(File.ReadAllBytes(file));
            }
            catch (BadImageFormatException)
            {
                // not an assembly
                continue;
            }
            int count = engines.Count;
            foreach (Type type in assembly.GetExportedTypes())
            {
                if (type.IsClass && !type.IsAbstract && typeof(ISearchEngine).IsAssignableFrom(type))
                {
                    engines.Add(Activator.CreateInstance(type));
                }
            }
            if (engines.Count > count)
            {
                foreach (AssemblyMetadataAttribute parameter in assembly.GetCustomAttributes(typeof(AssemblyMetadataAttribute), false))
                {
                    modelParameter[parameter.Key] = parameter.Value;
                }
            }
        }
        return new SearchEngineList((ISearchEngine[])engines.ToArray(typeof(ISearchEngine)));
    }
    #endregion //Public Methods
}
