using System;
using System.Collections;
using System.Windows.Forms;

/// <summary>
/// Removes the user's ratings from the selected terms of the term view (Delete in the term grid):
/// the levels the program gives them apply again.
/// </summary>
public class RemoveTermsCommand : UiAction
{
	public RemoveTermsCommand()
	{
		menuText = "Remove &terms";
		Enabled(false);
	}

	public override void Update()
	{
		Enabled(TermRatingCommandBase.AreTermsSelected());
	}

	protected override bool InternalPerform(Control sender)
	{
		ITermView view = ServiceLocator.GetTermView();
		TermManager.GetInstance().ResetTermRatings(view.GetViewUID(), view.SelectedTerms);
		return true;
	}
}
