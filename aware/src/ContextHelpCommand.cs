using System;
using System.Windows.Forms;

/// <summary>
/// Shows the help on the item at hand: the help index at the kind of the item selected in the
/// workspace tree, or the whole index when none is.
/// </summary>
public class ContextHelpCommand : UiAction
{
	public ContextHelpCommand()
	{
		menuText = "Help on the &selection";
	}

	protected override bool InternalPerform(Control sender)
	{
		Control parent = HelpCommand.HelpParent(sender);
		string keyword = NodeSelection.Exists() ? NodeSelection.Kind().ToString() : string.Empty;
		TraceLogger.GetInstance().LogInfo("Help index: " + AppStrings.StartupFolderPath + " " + keyword);
		if (keyword.Length > 0)
		{
			Help.ShowHelp(parent, AppStrings.StartupFolderPath, HelpNavigator.KeywordIndex, keyword);
		}
		else
		{
			Help.ShowHelpIndex(parent, AppStrings.StartupFolderPath);
		}
		return true;
	}
}
