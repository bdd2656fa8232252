using System;
using System.Collections;
using System.IO;

/// <summary>
/// Delta updates of single files of the configuration folder, keyed by a table of the files' names
/// and versions.
/// <para>
/// Updates come from the update source that the environment variable AWARE_SEARCH_UPDATES names
/// (see ConfigStore).  In its "delta" folder, the file of a given name in the subfolder named by a
/// version is the update of that file at that version: the file that follows it.  Applying an update
/// copies it into the configuration folder; the updated file carries its own new version.
/// </para>
/// </summary>
public class ChangeTracker
{
    #region Fields

    private const string DELTA_UPDATES_DIR = "delta";

    // Each entry's key is a file name, and the entry is the version of that file.
    private System.Collections.Hashtable versions;

    // The configuration folder.
    private string folder;

    // The update files for the files in the table, as last counted.
    private System.Collections.ArrayList pendingUpdates = new System.Collections.ArrayList();

    #endregion //Fields

    #region Constructors

    /// <param name="versions">file names and their versions</param>
    /// <param name="folder">the configuration folder that holds the files</param>
    public ChangeTracker(System.Collections.Hashtable versions, string folder)
    {
        this.versions = versions;
        this.folder = folder;
    }
    #endregion //Constructors

    #region Public Methods

    /// <summary>
    /// Determines if the update source can be reached.
    /// </summary>
    public bool IsAvailable()
    {
        return ConfigStore.UpdateSource != null;
    }

    /// <summary>
    /// Counts the files of the table that have an update for their version in the update source.
    /// </summary>
    /// <param name="accessible">out parameter of whether the update source could be read</param>
    /// <returns>the number of pending delta updates</returns>
    public int GetNumUpdates(out bool accessible)
    {
        pendingUpdates.Clear();
        accessible = IsAvailable();
        if (accessible)
        {
            string updatesDir = Path.Combine(ConfigStore.UpdateSource, DELTA_UPDATES_DIR);
            foreach (System.Collections.DictionaryEntry entry in versions)
            {
                string update = Path.Combine(Path.Combine(updatesDir, (string)entry.Value), (string)entry.Key);
                if (File.Exists(update))
                {
                    pendingUpdates.Add(update);
                }
            }
        }
        return pendingUpdates.Count;
    }

    /// <summary>
    /// Copies a pending update into the configuration folder.
    /// </summary>
    /// <param name="i">the position of the update among the pending ones</param>
    /// <returns>whether the update was applied</returns>
    public bool ApplyUpdate(int i)
    {
        string update = (string)pendingUpdates[i];
        try
        {
            File.Copy(update, Path.Combine(folder, Path.GetFileName(update)), true);
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            return false;
        }
        return true;
    }
    #endregion //Public Methods
}
