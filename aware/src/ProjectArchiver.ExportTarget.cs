using System;

public partial class ProjectArchiver
{
    /// <summary>
    /// What an archive holds: a whole workspace, a search or a folder.
    /// </summary>
    public enum ExportTarget
    {
        Full,
        Section,
        Page
    }

    /// <summary>
    /// The kind of archive as it is written into the archive.
    /// </summary>
    private object FormatTarget(ExportTarget target)
    {
        return target.ToString();
    }
}
