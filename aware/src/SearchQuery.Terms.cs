using System;
using System.Collections;

/// <summary>
/// Which terms of a term index a query draws on.
/// </summary>
public enum TermDomainType
{
	Special,
	Relevant,
	HighIf
}

/// <summary>
/// How a group of query terms is chosen.
/// </summary>
public enum TermType
{
	NonTargeted,
	MonoCategory
}

public partial class SearchQuery
{
	/// <summary>
	/// Gets the texts of the terms rated at the given levels: all of
	/// them for MonoCategory, those not flagged for NonTargeted
	/// </summary>
	/// <param name="stTypes">The levels</param>
	/// <param name="type">Which of the terms to take</param>
	/// <returns>The texts of the terms</returns>
	private IList GetTermsOfType(int[] stTypes, TermType type)
	{
		IDictionary group = new Hashtable();
		foreach(int level in stTypes)
		{
			TermCollection.GetTermsInGroup(level, ref group, 2);
		}
		ArrayList terms = new ArrayList();
		foreach(WordPair term in group.Keys)
		{
			if(type == TermType.MonoCategory || !term.GetFlagged())
			{
				terms.Add(term.GetPrimaryText());
			}
		}
		return terms;
	}

	/// <summary>
	/// Follows the changes of the documents that come into the term
	/// store and notes that the results are out of date
	/// </summary>
	/// <param name="sender">The term store</param>
	/// <param name="args">The event arguments</param>
	private void OnDocumentAdded(DocumentFolder sender,
		DocumentFolder.FolderChangedEventArgs args)
	{
		Document2.DocumentChangedHandler handler =
			new Document2.DocumentChangedHandler(this.OnDocumentChanged);
		if(args.Kind == DocumentFolder.FolderChangedEventArgs.ChangeKind.DocAdded)
		{
			args.Document.AddChangedHandler(handler);
		}
		else
		{
			args.Document.RemoveChangedHandler(handler);
		}
		if(!suppressChangeTracking)
		{
			serializedModified = true;
		}
	}

	/// <summary>
	/// Notes that the results are out of date when a document of the
	/// term store was reloaded
	/// </summary>
	/// <param name="sender">The document</param>
	/// <param name="args">The event arguments</param>
	private void OnDocumentChanged(Document2 sender,
		Document2.DocumentEventArgs args)
	{
		if(args.Kind() == EventKind.ContentLoaded && !suppressChangeTracking)
		{
			serializedModified = true;
		}
	}

	public partial class QueryActionEventArgs
	{
		/// <summary>
		/// What happened to the query history.
		/// </summary>
		public enum QueryAction
		{
			Added,
			Removed
		}
	}
}
