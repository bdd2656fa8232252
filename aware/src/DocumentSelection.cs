using System;
using System.Collections;

/// <summary>
/// The documents selected in the document view, as the commands see them.
/// </summary>
public class DocumentSelection
{
	private DocumentSelection()
	{
	}

	/// <summary>
	/// The ids of the selected documents; none when no document view shows.
	/// </summary>
	public static ArrayList Ids()
	{
		if (!ServiceLocator.HasSelectedDocumentView() || !ServiceLocator.GetSelectedDocumentView().IsViewReady())
		{
			return new ArrayList();
		}
		return ServiceLocator.GetSelectedDocumentView().GetSelectedDocumentIds();
	}
}
