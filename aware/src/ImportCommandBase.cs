using System;
using System.Windows.Forms;

/// <summary>
/// Imports an archive that the user chooses. The subclass does the import in ProcessOperation,
/// which runs away from the window while a wait dialog shows; the chosen archive is
/// ArchivePath(). By default the archive goes into the selected project.
/// </summary>
public abstract class ImportCommandBase : UiAction
{
	private string archivePath;

	protected abstract void ProcessOperation();

	/// <summary>
	/// The kind of item the archive holds, as the file prompt names it.
	/// </summary>
	protected abstract string DataTypeName
	{
		get;
	}

	/// <summary>
	/// The file types the file prompt offers.
	/// </summary>
	protected virtual string FileFilter
	{
		get
		{
			return ArchiveFilter(DataTypeName);
		}
	}

	public ImportCommandBase()
	{
		Enabled(false);
	}

	public override void Update()
	{
		Enabled(NodeSelection.Is(BackendService.ItemNode.ItemKind.Project) && !NodeSelection.IsSearchRunning());
	}

	/// <summary>
	/// The archive being imported.
	/// </summary>
	public object ArchivePath()
	{
		return this.archivePath;
	}

	protected override bool InternalPerform(Control sender)
	{
		OpenFileDialog dialog = FileDialogs.OpenFileDialog;
		dialog.Title = DataTypeName;
		dialog.Filter = FileFilter;
		dialog.CheckFileExists = true;
		string path = FileDialogs.PromptOpenFileName(dialog);
		if (path == null)
		{
			return false;
		}
		this.archivePath = path;
		try
		{
			RunTask(new BackgroundTaskDialog.WorkAction(this.ProcessOperation), sender);
		}
		finally
		{
			this.archivePath = null;
			CommandRegistry.GetInstance().UpdateAll();
		}
		return true;
	}

	/// <summary>
	/// The file types of an archive, for the file prompts.
	/// </summary>
	public static string ArchiveFilter(string typeName)
	{
		return typeName + " (*.zip)|*.zip|All files (*.*)|*.*";
	}

	/// <summary>
	/// Runs a long task away from the window while a wait dialog shows; what it throws is thrown here.
	/// </summary>
	public static void RunTask(BackgroundTaskDialog.WorkAction task, Control owner)
	{
		BackgroundTaskDialog dialog = new BackgroundTaskDialog();
		try
		{
			dialog.RunTask(task, owner == null ? null : owner.FindForm());
		}
		finally
		{
			dialog.Dispose();
		}
	}
}
