using System;
using System.Collections;

public partial class TermIndex2
{
	/// <summary>A document came into or left the collection.  The command
	/// that moved it rebalances the terms.</summary>
	private void OnFolderChanged(DocumentFolder sender, DocumentFolder.FolderChangedEventArgs args)
	{
		this.FollowDocument(args.Document, (int)args.Kind, args.Index);
	}

	/// <summary>A reloaded document brings other phrases: they are to be
	/// scored anew.</summary>
	private void OnDocumentChanged(Document2 sender, Document2.DocumentEventArgs args)
	{
		if(args.Kind() == EventKind.ContentLoaded)
		{
			m_indexUpToDate = false;
		}
	}

	/// <summary>Scores the phrases of every document of the collection:
	/// a phrase counts for the documents marked as Positive and against
	/// the others, with its weight in the document relative to the
	/// document's heaviest phrase.</summary>
	private void ScorePhrases()
	{
		m_phrases = new Hashtable();
		m_numPos = 0;
		m_numNeg = 0;
		foreach(Document2 document in this.Documents)
		{
			if(document.Rating == Document2.RatingLevel.Positive)
			{
				m_numPos++;
			}
			else
			{
				m_numNeg++;
			}

			IList phrases = document.DocPhrases;
			if(phrases == null || phrases.Count == 0)
			{
				continue;
			}
			// the phrases of a document come heaviest first
			double heaviest = ((WeightedPhrase)phrases[0]).Score;
			foreach(WeightedPhrase phrase in phrases)
			{
				string text = phrase.GetText();
				ScoredPhrase p = (ScoredPhrase)m_phrases[text];
				if(p == null)
				{
					p = ScoredPhrase.FromWords(phrase.WordIds(), this);
					m_phrases[text] = p;
				}
				p.AddPhraseScore(document, phrase.Score / heaviest);
			}
		}
		m_indexUpToDate = true;
	}

	/// <summary>Follows the changes of a document that was added to the
	/// collection (kind DocAdded) or stops following one that was removed;
	/// either way the phrase scores are due to be computed anew.</summary>
	/// <param name="document">the document</param>
	/// <param name="changeKind">the DocumentFolder.FolderChangedEventArgs.ChangeKind</param>
	/// <param name="index">where the document is, or was, in the collection</param>
	private void FollowDocument(Document2 document, int changeKind, int index)
	{
		object[] objs = {document};
		ValidationException.RequireNonNull(objs);
		if(changeKind == (int)DocumentFolder.FolderChangedEventArgs.ChangeKind.DocAdded)
		{
			document.AddChangedHandler(
				new Document2.DocumentChangedHandler(this.OnDocumentChanged));
		}
		else
		{
			document.RemoveChangedHandler(
				new Document2.DocumentChangedHandler(this.OnDocumentChanged));
		}
		m_indexUpToDate = false;
	}
}
