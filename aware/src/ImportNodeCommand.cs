using System;
using System.Windows.Forms;

/// <summary>
/// Imports into the selected node: a folder archive into a project, a terms file into a search.
/// </summary>
public class ImportNodeCommand : ImportCommandBase
{
	public const string TermsFilter = "Terms (*.txt)|*.txt|All files (*.*)|*.*";

	private ulong nodeUid;

	public ImportNodeCommand()
	{
		menuText = "&Import folder or terms...";
	}

	public override void Update()
	{
		Enabled(NodeSelection.Is(BackendService.ItemNode.ItemKind.Project, BackendService.ItemNode.ItemKind.Search) && !NodeSelection.IsSearchRunning());
	}

	protected override string DataTypeName
	{
		get
		{
			return NodeSelection.Is(BackendService.ItemNode.ItemKind.Search) ? "Terms" : "Folder";
		}
	}

	protected override string FileFilter
	{
		get
		{
			return NodeSelection.Is(BackendService.ItemNode.ItemKind.Search) ? TermsFilter : base.FileFilter;
		}
	}

	protected override bool InternalPerform(Control sender)
	{
		this.nodeUid = NodeSelection.Uid();
		return base.InternalPerform(sender);
	}

	protected override void ProcessOperation()
	{
		string path = (string)ArchivePath();
		IdentifiedObject node = IdentifiedObject.GetByUid(this.nodeUid);
		if (node is SearchQuery)
		{
			TermManager.GetInstance().ImportTerms(this.nodeUid, path);
		}
		else
		{
			ResourceFolder folder;
			ProjectImporter.Instance.ImportPage((AnnotatedDocument)node, path, out folder);
		}
	}
}
