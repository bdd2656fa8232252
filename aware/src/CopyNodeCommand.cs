using System;
using System.Windows.Forms;

/// <summary>
/// Copies the selected search, or the quick search of the selected project, into a new search of
/// the same project with the same keywords and settings.
/// </summary>
public class CopyNodeCommand : UiAction
{
	public CopyNodeCommand()
	{
		menuText = "&Copy search";
		Enabled(false);
	}

	public override void Update()
	{
		Enabled(NodeSelection.Is(BackendService.ItemNode.ItemKind.Project, BackendService.ItemNode.ItemKind.Search) && !NodeSelection.IsSearchRunning());
	}

	protected override bool InternalPerform(Control sender)
	{
		DataFacade facade = DataFacade.GetInstance();
		ulong sourceUid = facade.GetSearchUid(NodeSelection.Uid());
		AnnotatedDocument project = NodeSelection.Project(sourceUid);
		BackendService.GetInstance().AddSearch(CommandRegistry.ActiveFlags(), project.UID);
		SearchGroup searches = project.GetSearchGroup();
		ulong copyUid = searches.GetChildAt(searches.Count - 1).UID;
		facade.SetKeywords(copyUid, facade.GetKeywords(sourceUid));
		facade.SetSettings(copyUid, new DataFacade.CacheSettings(facade.GetSettings(sourceUid)));
		CommandRegistry.GetInstance().UpdateAll();
		return true;
	}
}
