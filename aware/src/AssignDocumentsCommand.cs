using System;
using System.Collections;
using System.Windows.Forms;

/// <summary>
/// Assigns documents to the selected project, search or folder (to the first project when the
/// workspace is selected): the user lists addresses and local files with their ratings, the
/// documents are fetched and stored there. Those that could not be fetched are listed afterwards;
/// the rest are added all the same.
/// </summary>
public class AssignDocumentsCommand : UiAction
{
	public AssignDocumentsCommand()
	{
		menuText = "&Assign documents...";
		toolTip = "Assign documents";
		Enabled(false);
	}

	public override void Update()
	{
		Enabled(NodeSelection.HasProject() && !NodeSelection.IsSearchRunning());
	}

	protected override bool InternalPerform(Control sender)
	{
		ulong uid = NodeSelection.Uid();
		if (NodeSelection.Is(BackendService.ItemNode.ItemKind.Workspace))
		{
			uid = NodeSelection.Project(uid).UID;
		}
		Form owner = sender == null ? null : sender.FindForm();
		ArrayList changes;
		AssignDocumentsDialog dialog = new AssignDocumentsDialog();
		try
		{
			if (dialog.ShowDialog(owner) != DialogResult.OK || dialog.Count == 0)
			{
				return false;
			}
			changes = dialog.GetChanges(uid, Environment.UserName);
		}
		finally
		{
			dialog.Dispose();
		}
		ushort context = CommandRegistry.ActiveFlags();
		try
		{
			ImportCommandBase.RunTask(delegate() { DocumentService.GetInstance().ApplyChanges(context, changes); }, sender);
		}
		catch (FailedUrisException failed)
		{
			UriListDialog report = new UriListDialog();
			try
			{
				report.Text = "Assign documents";
				report.SetMessage(failed.Message);
				report.SetUris(failed.Failures);
				report.ShowDialog(owner);
			}
			finally
			{
				report.Dispose();
			}
		}
		finally
		{
			CommandRegistry.GetInstance().UpdateAll();
		}
		return true;
	}
}
