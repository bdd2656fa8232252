using System;
using System.Collections;
using System.Windows.Forms;

/// <summary>
/// Changes the ratings of the terms selected in the term view, taking the focused term's rating
/// as the one to start from.
/// </summary>
public abstract class TermRatingCommandBase : UiAction
{
	protected abstract void ChangeRatings(ulong uid, IList terms, TermManager.TermItem source);

	public TermRatingCommandBase()
	{
		Enabled(false);
	}

	public override void Update()
	{
		Enabled(TermRatingCommandBase.AreTermsSelected() && ServiceLocator.GetTermView().FocusedTerm != null);
	}

	protected override bool InternalPerform(Control sender)
	{
		ITermView view = ServiceLocator.GetTermView();
		ChangeRatings(view.GetViewUID(), view.SelectedTerms, view.FocusedTerm);
		return true;
	}

	/// <summary>
	/// Whether the term view shows, has terms selected and none of them is being edited.
	/// </summary>
	public static bool AreTermsSelected()
	{
		if (!ServiceLocator.HasTermView())
		{
			return false;
		}
		ITermView view = ServiceLocator.GetTermView();
		return view.IsViewReady() && !view.IsTermEdited && !view.IsNewTermEdited && view.AreAnyTermsSelected;
	}
}
