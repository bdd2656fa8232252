using System;
using System.Windows.Forms;

/// <summary>
/// Closes the main window, which ends the program (File menu, last item).
/// </summary>
public class CloseFormCommand : UiAction
{
	public CloseFormCommand()
	{
		menuText = "E&xit";
	}

	public override void Update()
	{
		Enabled(true);
	}

	protected override bool InternalPerform(Control sender)
	{
		Form form = sender == null ? null : sender.FindForm();
		if (form == null)
		{
			form = MainForm.GetMainForm();
		}
		if (form == null)
		{
			return false;
		}
		form.Close();
		return true;
	}
}
