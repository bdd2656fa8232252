using System;
using System.Windows.Forms;

/// <summary>
/// Exports the terms of the selected search, or of the selected project's quick search, to a file.
/// </summary>
public class ExportTermsCommand : ExportCommandBase
{
	private ulong searchUid;

	public ExportTermsCommand()
	{
		menuText = "Export &terms...";
	}

	public override void Update()
	{
		Enabled(NodeSelection.Is(BackendService.ItemNode.ItemKind.Project, BackendService.ItemNode.ItemKind.Search) && !NodeSelection.IsSearchRunning());
	}

	protected override string DataTypeName
	{
		get
		{
			return "Terms";
		}
	}

	protected override string FileFilter
	{
		get
		{
			return ImportNodeCommand.TermsFilter;
		}
	}

	protected override bool InternalPerform(Control sender)
	{
		this.searchUid = DataFacade.GetInstance().GetSearchUid(NodeSelection.Uid());
		return base.InternalPerform(sender);
	}

	protected override void Export(string path)
	{
		TermManager.GetInstance().ExportTerms(this.searchUid, path);
	}
}
