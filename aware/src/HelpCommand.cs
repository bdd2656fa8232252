using System;
using System.Windows.Forms;

/// <summary>
/// Shows the contents of the program's help.
/// </summary>
public class HelpCommand : UiAction
{
	public HelpCommand()
	{
		menuText = "&Contents";
		toolTip = "Help";
	}

	protected override bool InternalPerform(Control sender)
	{
		Control parent = HelpCommand.HelpParent(sender);
		TraceLogger.GetInstance().LogInfo("Help contents: " + AppStrings.StartupFolderPath);
		Help.ShowHelp(parent, AppStrings.StartupFolderPath, HelpNavigator.TableOfContents);
		return true;
	}

	/// <summary>
	/// The window the help belongs to.
	/// </summary>
	public static Control HelpParent(Control sender)
	{
		Form form = sender == null ? null : sender.FindForm();
		return form != null ? (Control)form : MainForm.GetMainForm();
	}
}
