using System;
using System.Windows.Forms;

/// <summary>
/// Adds a new search (a new source of documents) to the project of the selected node, or to the
/// first project when the workspace is selected (File menu, the toolbar's first button).
/// </summary>
public class RemoveNodeCommand : UiAction
{
	public RemoveNodeCommand()
	{
		menuText = "&New search";
		toolTip = "New search";
		Enabled(false);
	}

	public override void Update()
	{
		Enabled(NodeSelection.HasProject() && !NodeSelection.IsSearchRunning());
	}

	protected override bool InternalPerform(Control sender)
	{
		AnnotatedDocument project = NodeSelection.Project(NodeSelection.Uid());
		BackendService.GetInstance().AddSearch(CommandRegistry.ActiveFlags(), project.UID);
		CommandRegistry.GetInstance().UpdateAll();
		return true;
	}
}
