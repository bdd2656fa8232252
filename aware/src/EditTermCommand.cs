using System;
using System.Windows.Forms;

/// <summary>
/// Starts editing the focused term of the term view. The term grid does the editing after the
/// command is performed; the edited text goes to TermManager.ReplaceTerm.
/// </summary>
public class EditTermCommand : UiAction
{
	public EditTermCommand()
	{
		menuText = "&Edit term";
		Enabled(false);
	}

	public override void Update()
	{
		Enabled(TermRatingCommandBase.AreTermsSelected() && ServiceLocator.GetTermView().FocusedTerm != null && !ServiceLocator.GetTermView().AreAnyNonFocusTermsSelected);
	}

	protected override bool InternalPerform(Control sender)
	{
		return ServiceLocator.GetTermView().FocusedTerm != null;
	}
}
