using System;
using System.Windows.Forms;

/// <summary>
/// Exports to a file that the user names. The subclass writes the file in Export, which runs away
/// from the window while a wait dialog shows.
/// </summary>
public abstract class ExportCommandBase : UiAction
{
	/// <summary>
	/// Writes the file.
	/// </summary>
	protected abstract void Export(string path);

	/// <summary>
	/// The kind of item the file holds, as the file prompt names it.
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
			return ImportCommandBase.ArchiveFilter(DataTypeName);
		}
	}

	public ExportCommandBase()
	{
		Enabled(false);
	}

	protected override bool InternalPerform(Control sender)
	{
		SaveFileDialog dialog = FileDialogs.SaveFileDialog;
		dialog.Title = DataTypeName;
		dialog.Filter = FileFilter;
		dialog.AddExtension = true;
		string path = FileDialogs.PromptSaveFileName(dialog);
		if (path == null)
		{
			return false;
		}
		ImportCommandBase.RunTask(delegate() { Export(path); }, sender);
		return true;
	}
}
