using System;
using System.Collections;

/// <summary>
/// Lowers the rating of the selected terms to one below the focused term's (Left in the term grid).
/// </summary>
public class DecrementRatingsCommand : TermRatingCommandBase
{
	public DecrementRatingsCommand()
	{
	}

	protected override void ChangeRatings(ulong uid, IList terms, TermManager.TermItem source)
	{
		TermManager.GetInstance().DecrementAndMatchRatings(uid, terms, source);
	}
}
