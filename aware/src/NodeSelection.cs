using System;
using System.Windows.Forms;

/// <summary>
/// The node selected in the workspace tree, as the commands see it: its id, its kind and the
/// project it belongs to.
/// </summary>
public class NodeSelection
{
	private NodeSelection()
	{
	}

	/// <summary>
	/// Whether a node of the tree is selected.
	/// </summary>
	public static bool Exists()
	{
		if (!ServiceLocator.HasTreeViewSelection())
		{
			return false;
		}
		TreeNode node = ServiceLocator.GetTreeViewSelection().SelectedNode;
		return node != null && node.Tag is ResultsPanel.NodeKey;
	}

	/// <summary>
	/// Whether the selected node is of one of the kinds.
	/// </summary>
	public static bool Is(params BackendService.ItemNode.ItemKind[] kinds)
	{
		if (!Exists())
		{
			return false;
		}
		BackendService.ItemNode.ItemKind kind = Kind();
		foreach (BackendService.ItemNode.ItemKind wanted in kinds)
		{
			if (wanted == kind)
			{
				return true;
			}
		}
		return false;
	}

	public static BackendService.ItemNode.ItemKind Kind()
	{
		return Key().NodeType();
	}

	public static ulong Uid()
	{
		return Key().NodeId();
	}

	/// <summary>
	/// Whether the selected node has a project: it is one, it is below one, or it is a workspace
	/// that holds one.
	/// </summary>
	public static bool HasProject()
	{
		if (!Exists())
		{
			return false;
		}
		ProjectCollection projects = IdentifiedObject.FindByUid(Uid(), false) as ProjectCollection;
		return projects == null || projects.Count > 0;
	}

	/// <summary>
	/// Whether a search runs, in the tree or in a list.
	/// </summary>
	public static bool IsSearchRunning()
	{
		return ServiceLocator.HasTreeViewSelection() && ServiceLocator.GetTreeViewSelection().IsAnySearchRunning;
	}

	/// <summary>
	/// The project of the node: the node itself, the project above a search or a folder, the first
	/// project of the workspace.
	/// </summary>
	public static AnnotatedDocument Project(ulong uid)
	{
		IdentifiedObject node = IdentifiedObject.GetByUid(uid);
		if (node is ProjectCollection)
		{
			return ((ProjectCollection)node)[0];
		}
		while (node != null && !(node is AnnotatedDocument))
		{
			node = node is FileSystemNode ? IdentifiedObject.FindByUid(((FileSystemNode)node).ParentUID(), false) : null;
		}
		if (node == null)
		{
			throw new ValidationException("The item belongs to no project.");
		}
		return (AnnotatedDocument)node;
	}

	private static ResultsPanel.NodeKey Key()
	{
		if (!Exists())
		{
			throw new ValidationException("No item of the workspace is selected.");
		}
		return (ResultsPanel.NodeKey)ServiceLocator.GetTreeViewSelection().SelectedNode.Tag;
	}
}
