/*
 * A serializable document folder that owns a TermIndex and caches scored phrases together with
 * counts of positive and negative documents. The normal constructor builds a fresh term collection
 * and attaches the folder change handler; the serialization constructor reads the term collection
 * back, and OnDeserialization re-attaches the folder handler and one handler per document.
 * Depending on the loaded file version, OnDeserialization either marks the cache stale or rescores
 * it at once. The phrase, sorted-phrase and count readers all call ScorePhrases first whenever
 * m_indexUpToDate is false.
 */
using com.renbeNor.aware.domain;
using System;
using System.Collections;
using System.Runtime.Serialization;

[Serializable]
public partial class TermIndex2 : DocumentFolder, ITermCollectionHolder, ISerializable
{
    public TermIndex2(DocumentItem parent, string name) : base(parent, name)
    {
        m_termCollection = new TermIndex(this);
        this.AddChangeHandler(
			new DocumentFolder.ResultHandler(this.OnFolderChanged));
    }

    protected TermIndex2(SerializationInfo info, StreamingContext context) : base (info, context)
    {
        // The key read here must stay identical to the one written in GetObjectData, or the term
        // collection cannot be restored.
        m_termCollection = 
			(TermIndex)
			info.GetValue(
				StringDecoder.Decode("\u000E?(7?>\u001E59/7?4.\u0019566?9.354\u0005.?(7\u0019566?9.354"),
				typeof(TermIndex));

        //if is an old serialized file need to update the term collection
        Version v = AwareEnvironment.LoadedVersion;
        // Files older than END_BATCH_FILE_VERSION also get their term collection registered in
        // KeyedValueStore against this folder under DocumentFolderToken.
        if (v < (new Version(Constants.END_BATCH_FILE_VERSION)))
        {
            KeyedValueStore.Instance.Add(m_termCollection, KeyedValueStore.DocumentFolderToken, this);
        }


    }

	protected TermIndex2()
	{}

	public override void GetObjectData(
		SerializationInfo info, 
		StreamingContext context)
	{
		base.GetObjectData(info, context);
		info.AddValue(
			StringDecoder.Decode("\u000E?(7?>\u001E59/7?4.\u0019566?9.354\u0005.?(7\u0019566?9.354"), 
			this.m_termCollection);
	}

	public override void OnDeserialization(object sender)
	{
		base.OnDeserialization(sender);
		this.AddChangeHandler(
			new DocumentFolder.ResultHandler(this.OnFolderChanged));
		foreach(Document2 document in this.Documents)
		{
			document.AddChangedHandler(
				new Document2.DocumentChangedHandler(this.OnDocumentChanged));
		}
		
        Version v = AwareEnvironment.LoadedVersion;
        // Older files only clear m_indexUpToDate, so the first read of phrases or counts triggers
        // ScorePhrases; newer files are rescored here.
        if (v < (new Version(Constants.PHOENIX_FILE_VERSION)))
        {
            // flag the index to be recreated and reorganized
            m_indexUpToDate = false;
        }
		else
		{
			this.ScorePhrases();
		}

	}


	private Hashtable getPhrases()
	{
		if(!m_indexUpToDate)
		{
			this.ScorePhrases();
		}
		return m_phrases;
	}


	/// <summary>
	/// getPhrases is called twice, and only the first call can trigger a rescore. Text not in the
	/// cache is scored through ScoredPhrase.FromText and is not added to the cache.
	/// </summary>
	public TermIndex.TermScore GetScore(string text)
	{
		object[] args = {text};
		ValidationException.RequireNonNull(args);
		ScoredPhrase p;
		if(getPhrases().Contains(text))
		{
			p = (ScoredPhrase)getPhrases()[text];
		}
		else
		{
			// new phrase
			p = ScoredPhrase.FromText(text, this);
		}
		return new TermIndex.TermScore(p.Score, p.Level);
	}

   
	protected override void FireImportedChildrenAddedEvents(IList newChildren)
	{
		object[] args = {newChildren};
		ValidationException.RequireNonNull(args);
		//check arrays are correct classes
		ValidationException.RequireElementsOfType(
			newChildren,
			typeof(Document2));

			
			// Each imported document must already be in children, because its position there is
			// passed to FollowDocument as a DocAdded change; a missing document throws.
			foreach(Document2 document in newChildren)
			{
				//Insert it w/ index info
				int index = children.IndexOf(document);
				if (index < 0)
				{
					throw new 
						ValidationException(
						StringDecoder.Decode("\u000E(#34=z.5z<3(?z.2?z?,?4.z<5(z;z>59z(?<z3.?7z.2;.z>5?)z45.z?\"3).z34z.23)z\u000E?(7?>\u001E59/7?4.\u0019566?9.354t"));
				}
				this.FollowDocument(document, (int)DocumentFolder.FolderChangedEventArgs.ChangeKind.DocAdded, index);
			}

			// The rebalance runs once, after every document has been followed, so that it sees all
			// the new children.
			UndoableCommand newEverything;

			//Now add the TermCollection
				newEverything = 
					new TermIndex.RebalanceTermsCommand(
					this.TermCollection, 
					null);
				newEverything.Execute();



	}

	public TermIndex TermCollection
	{
		get 
		{
			// This throws rather than returning null, so callers never need a null check.
			if(m_termCollection == null)
			{
				throw new 
					ValidationException(
					"Why did we get a null TermCollection?");
			}
			return m_termCollection;
		}
	}

	/// <summary>
	/// Each call builds a new list, ordered by WordSequence.ScoreComparer, that holds only the
	/// phrase text strings.
	/// </summary>
	public virtual ArrayList SortedPhrases
	{
		get
		{
			//sort phrases
			ArrayList list = 
				new ArrayList(this.getPhrases().Values);
			list.Sort(new WordSequence.ScoreComparer());

			//capture their string values.
			ArrayList retVal = new ArrayList(list.Count);
			foreach(ScoredPhrase currentPhrase in list)
			{
				retVal.Add(currentPhrase.Text());
			}

			return retVal;
		}
	}

	/// <summary>The number of documents marked as Positive.</summary>
	public virtual uint NumPositiveDocs
	{
		get
		{
			if(!m_indexUpToDate)
			{
				this.ScorePhrases();
			}
			return m_numPos;
		}
	}

	/// <summary>The number of documents NOT marked as Positive.</summary>
	public virtual uint NumNegativeDocs
	{
		get
		{
			if(!m_indexUpToDate)
			{
				this.ScorePhrases();
			}
			return m_numNeg;
		}
	}

	private Hashtable m_phrases = new Hashtable();
	private uint m_numPos = 0;
	private uint m_numNeg = 0;
	// general flag to say whether the Phrase calculations were rerun or not
	private bool m_indexUpToDate = true;
    private TermIndex m_termCollection = null;
}
