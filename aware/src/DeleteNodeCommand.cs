using System;
using System.Windows.Forms;

/// <summary>
/// Deletes the selected project, search or folder after asking; undo brings it back.
/// </summary>
public class DeleteNodeCommand : UiAction
{
	public DeleteNodeCommand()
	{
		menuText = "&Delete";
		Enabled(false);
	}

	public override void Update()
	{
		Enabled(NodeSelection.Is(BackendService.ItemNode.ItemKind.Project, BackendService.ItemNode.ItemKind.Search, BackendService.ItemNode.ItemKind.Folder) && !NodeSelection.IsSearchRunning());
	}

	protected override bool InternalPerform(Control sender)
	{
		FileSystemNode node = (FileSystemNode)IdentifiedObject.GetByUid(NodeSelection.Uid());
		DocumentItem parent = node.Parent() as DocumentItem;
		if (parent == null)
		{
			throw new ValidationException("The item has no parent to be deleted from.");
		}
		Form owner = sender == null ? null : sender.FindForm();
		string caption = owner == null ? string.Empty : owner.Text;
		if (MessageBox.Show(owner, "Delete \"" + node.GetLabel() + "\" and all it holds?", caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
		{
			return false;
		}
		CommandHistory.Instance().Record(new DocumentItem.RemoveChildCommand(parent, node, null), "delete " + node.GetLabel(), CommandRegistry.ActiveFlags());
		CommandRegistry.GetInstance().UpdateAll();
		return true;
	}
}
