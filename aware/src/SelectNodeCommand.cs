using System;
using System.Windows.Forms;

/// <summary>
/// Opens the selected project or folder: the tree selects and expands it, and the window shows
/// its view.
/// </summary>
public class SelectNodeCommand : UiAction
{
	public SelectNodeCommand()
	{
		menuText = "&Open";
		Enabled(false);
	}

	public override void Update()
	{
		Enabled(NodeSelection.Is(BackendService.ItemNode.ItemKind.Project, BackendService.ItemNode.ItemKind.Folder));
	}

	protected override bool InternalPerform(Control sender)
	{
		TreeNode node = ServiceLocator.GetTreeViewSelection().SelectedNode;
		TreeView tree = node.TreeView;
		node.Expand();
		if (tree != null)
		{
			tree.SelectedNode = node;
			tree.Focus();
		}
		return true;
	}
}
