using System;
using System.Windows.Forms;

/// <summary>
/// Exports the selected search or folder, with its documents, to an archive.
/// </summary>
public class ExportNodeCommand : ExportCommandBase
{
	private ulong nodeUid;

	public ExportNodeCommand()
	{
		menuText = "E&xport search or folder...";
	}

	public override void Update()
	{
		Enabled(NodeSelection.Is(BackendService.ItemNode.ItemKind.Search, BackendService.ItemNode.ItemKind.Folder) && !NodeSelection.IsSearchRunning());
	}

	protected override string DataTypeName
	{
		get
		{
			return NodeSelection.Is(BackendService.ItemNode.ItemKind.Search) ? "Search" : "Folder";
		}
	}

	protected override bool InternalPerform(Control sender)
	{
		this.nodeUid = NodeSelection.Uid();
		return base.InternalPerform(sender);
	}

	protected override void Export(string path)
	{
		IdentifiedObject node = IdentifiedObject.GetByUid(this.nodeUid);
		if (node is SearchQuery)
		{
			ProjectArchiver.Instance.ExportSection((SearchQuery)node, path);
		}
		else
		{
			ProjectArchiver.Instance.ExportPage((ResourceFolder)node, path);
		}
	}
}
