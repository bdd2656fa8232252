using System;
using System.Collections;
using System.Windows.Forms;

/// <summary>
/// Ignores the sites of the selected documents, or stops ignoring them when the selected
/// document's site is ignored already; checked while it is.
/// </summary>
public class PlaceholderCommand : UiAction
{
	public PlaceholderCommand()
	{
		menuText = "&Ignore site";
		Enabled(false);
	}

	public override void Update()
	{
		bool selected = DocumentSelection.Ids().Count > 0;
		Enabled(selected);
		Checked = selected && ServiceLocator.GetSelectedDocumentView().IsSelectedDocumentIgnored();
	}

	protected override bool InternalPerform(Control sender)
	{
		ArrayList documentIds = DocumentSelection.Ids();
		bool ignore = !ServiceLocator.GetSelectedDocumentView().IsSelectedDocumentIgnored();
		DocumentService.GetInstance().SetIgnoreSites(CommandRegistry.ActiveFlags(), documentIds, ignore);
		CommandRegistry.GetInstance().UpdateAll();
		return true;
	}
}
