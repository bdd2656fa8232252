/*
 * Holds one search: its term store, result set, engine registry, query history, settings and
 * last-run statistics, persisted through custom serialization under fixed keys. Runs happen
 * through nested undoable commands. SearchCommand gathers term, history and timestamp subcommands
 * into one CompositeCommand, builds candidate AnchoredQuery objects and swaps in new pending
 * results and a SearchIndex snapshot. The serializedModified flag is set by query text and term
 * changes (unless ExecuteResultsCommand suppresses tracking) and is consumed by the next
 * SearchCommand. Event proxies on the term store are wired by InitProxies, both after construction
 * and after deserialization.
 */
using com.renbeNor.aware.collections;
using com.renbeNor.aware.domain;
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

/// <summary>
/// Represents a search using a set of criteria against a particular
/// corpus.
/// </summary>
[Serializable]
public partial class SearchQuery : DocumentItem, IAnnotatable, ISearchSettingsHolder, ITermCollectionHolder
{
	#region Private member variables
	/// <summary>
	/// A new search starts with this timestamp until a TimestampSwapCommand swaps in the time of a
	/// run.
	/// </summary>
	private static DateTime minDateTime = DateTime.MinValue;
	/// <summary>
	/// Shared by every RandomCount, so all searches draw from one sequence.
	/// </summary>
	private static readonly Random randomGenerator = new Random();
	/// <summary>
	/// Nine weights for RandomCount. The weight at index i backs a count of i+1. They sum to
	/// 1.515625, not 1, so RandomCount scales its draw by the sum. For example, count 5 has weight
	/// .203125, a chance of about 13.4 percent.
	/// </summary>
	private static readonly double[] defaultCatValues = new
		double[] {.140625, .15625, .171875, .1875, .203125,
				 .1875, .171875, .15625, .140625};

	/// <summary>
	/// Child node holding the documents and the term index that TermCollection reads through;
	/// InitProxies subscribes to it.
	/// </summary>
	private TermIndex2 termStore;
	/// <summary>
	/// Child folder that ExecuteResultsCommand feeds with ResultCommands.
	/// </summary>
	private DocumentFolder resultSet;
	/// <summary>
	/// Passed to every AnchoredQuery; RestoreEntriesCommand enumerates its entries and
	/// PrimaryTermStrategy looks engines up in it.
	/// </summary>
	private EngineRegistry termRegistry;
	/// <summary>
	/// Newest query first, since AddQueryCommand inserts at position 0 and its undo removes from
	/// there.
	/// </summary>
	private ArrayList internalQueryHistory;
	private DateTime lastSearchTime;
	/// <summary>
	/// Written only by SearchCommand.SwapResults and not serialized, so it is null before the first
	/// run and after deserialization.
	/// </summary>
	private SearchIndex lastIndex;
	/// <summary>
	/// Same lifetime as lastIndex: the candidate queries of the latest run, swapped by
	/// SearchCommand.
	/// </summary>
	private ArrayList pendingResults;
	/// <summary>
	/// Statistics of the last run; it is changed through SetResultStore, which also raises
	/// searchIdChanged.
	/// </summary>
	private SearchStatistics resultStore;
	/// <summary>
	/// The three event delegates are left out of GetObjectData, so a deserialized search starts
	/// with no listeners.
	/// </summary>
	private QueryChangedHandler queryChanged;
	private QueryTextChangedHandler queryTextChanged;
	private SearchIdHandler searchIdChanged;
	private string queryString = string.Empty;
	private SearchSettings searchSettings = null;
	private string searchAnnotation = null;
	/// <summary>
	/// True only while ExecuteResultsCommand runs its subcommands, so their term changes do not
	/// mark the search modified.
	/// </summary>
	private bool suppressChangeTracking = false;
	/// <summary>
	/// Set by SetQueryText and OnTermChanged and persisted; SearchCommand reads it to decide on a
	/// RestoreEntriesCommand, then clears it.
	/// </summary>
	private bool serializedModified = false;
	#endregion

	#region Constructor and Serialization Routines
	/// <summary>
	/// Creates a new search object
	/// </summary>
	/// <param name="parentUID">The UID of the owner of the search.</param>
	/// <param name="location">The URL or file path to the corpus
	/// against which the search is directed.</param>
	/// <param name="settings">The basic configuration information for
	/// the search.</param>
	public SearchQuery(ulong parentUID, string location,
		SearchSettings settings)
		: base(parentUID)
	{
		// Both arguments are checked before the try, so a null here throws ValidationException
		// without the cleanup below.
		ValidationException.RequireNonNull(new object[] { location, settings });
		try
		{
			// The corpus location is handed to CreateDirectory before either child node is built.
			this.CreateDirectory(location);
			// Both children are created with this search as owner and a fixed name.
			termStore = new TermIndex2(this,
				StringDecoder.Decode("\u0019566?9.354"));
			resultSet = new DocumentFolder(this,
				StringDecoder.Decode("\u0008?)/6.)"));
			lastSearchTime = minDateTime;
			// Must follow the term store's creation, because InitProxies subscribes to it.
			this.InitProxies();
			// A new SearchSettings is built from the given one rather than storing the argument.
			searchSettings = new SearchSettings(settings);
			internalQueryHistory = new ArrayList();
			termRegistry = new EngineRegistry();
			// Stays null until statistics arrive through FeedbackFieldCommand.
			resultStore = null;
		}
		catch (CategorizedException e)
		{
			// Only CategorizedException is caught. This object's UID is released, and the term
			// store's UID too if it got built, before wrapping the error.
			this.ReleaseUid();
			if(termStore != null)
			{
				termStore.ReleaseUid();
			}
			throw new CategorizedException(
				ExceptionStrings.ObjectInitFailedExceptionMsg, e);
		}
	}

	/// <summary>
	/// A protected ctor called by deserialization routines to recreate
	/// the persisted search object
	/// </summary>
	/// <param name="info">The SerializationInfo object for the
	/// deserialized object</param>
	/// <param name="context">The StreamingContext for the deserialized
	/// object</param>
	protected SearchQuery(SerializationInfo info, StreamingContext context)
		: base(info, context)
	{
		// Values are read by key, so order does not matter, but each key must match the one
		// GetObjectData writes.
		resultSet = (DocumentFolder) info.GetValue(
			StringDecoder.Decode("\t?;(92\u0005(?)/6.)"), typeof(DocumentFolder));
		lastSearchTime = (DateTime) info.GetValue(
			StringDecoder.Decode("\t?;(92\u00056;).\u0008?)/6.)\u000E37?"),
			typeof(DateTime));
		searchSettings = (SearchSettings) info.GetValue(
			StringDecoder.Decode("\t?;(92\u0005)?..34=)"),
			typeof(SearchSettings));
		queryString = (string) info.GetValue(
			StringDecoder.Decode("\t?;(92\u0005+/?(#\t.(34="), typeof(string));
		internalQueryHistory = (ArrayList) info.GetValue(
			StringDecoder.Decode("\t?;(92\u0005+/?(#\u00123).5(#"),
			typeof(ArrayList));
		termRegistry = (EngineRegistry) info.GetValue(
			StringDecoder.Decode("\t?;(92\u0005.(;9.354\u00123).5(#"),
			typeof(EngineRegistry));
		searchAnnotation = info.GetString(
			StringDecoder.Decode("\t?;(92\u0005;445.;.354"));
		serializedModified = info.GetBoolean(
			StringDecoder.Decode("\t?;(92\u0005)63>?\u000E(;9.354"));
		termStore = (TermIndex2) info.GetValue(
			StringDecoder.Decode("\t?;(92\u0005*(59?))?>\u001E59)"),
			typeof(TermIndex2));

		// The statistics are read only when the loaded library is at least the version checked
		// here; otherwise resultStore stays null.
		Version libVersion = AwareEnvironment.LoadedVersion;
		if(libVersion >= new Version("1.1.13"))
		{
			resultStore = (SearchStatistics) info.GetValue(
				StringDecoder.Decode("\t?;(92\u0005<??>8;91"),
				typeof(SearchStatistics));
		}
	}

	/// <summary>
	/// Called when deserialization is complete
	/// </summary>
	/// <param name="sender">The object that initiated the 
	/// deserialization</param>
	public override void OnDeserialization(object sender)
	{
		// Proxies are rewired here rather than in the serialization constructor, because the child
		// objects are complete only once deserialization has finished.
		base.OnDeserialization(sender);

		this.InitProxies();
	}

	/// <summary>
	/// Serializes/persists this search object.
	/// </summary>
	/// <param name="info">The SerializationInfo object to populate</param>
	/// <param name="context">The StreamingContext for this
	/// serialization operation</param>
	public override void GetObjectData(SerializationInfo info,
		StreamingContext context)
	{
		// Base state goes first. Each field is then written under the key the serialization
		// constructor reads it back from.
		base.GetObjectData(info, context);
		info.AddValue(StringDecoder.Decode("\t?;(92\u0005*(59?))?>\u001E59)"),
			termStore);
		info.AddValue(StringDecoder.Decode("\t?;(92\u0005(?)/6.)"), resultSet);
		info.AddValue(StringDecoder.Decode("\t?;(92\u00056;).\u0008?)/6.)\u000E37?"),
			lastSearchTime);
		info.AddValue(StringDecoder.Decode("\t?;(92\u0005)?..34=)"),
			searchSettings);
		info.AddValue(StringDecoder.Decode("\t?;(92\u0005+/?(#\t.(34="),
			queryString);
		info.AddValue(StringDecoder.Decode("\t?;(92\u0005+/?(#\u00123).5(#"),
			internalQueryHistory);
		info.AddValue(StringDecoder.Decode("\t?;(92\u0005.(;9.354\u00123).5(#"),
			termRegistry);
		info.AddValue(StringDecoder.Decode("\t?;(92\u0005;445.;.354"),
			searchAnnotation);
		info.AddValue(StringDecoder.Decode("\t?;(92\u0005)63>?\u000E(;9.354"),
			serializedModified);
		// Written even when null; readers skip it below the version threshold.
		info.AddValue(StringDecoder.Decode("\t?;(92\u0005<??>8;91"),
			resultStore);
	}
	#endregion

	#region Children
	/// <summary>
	/// Gets the child nodes of this search
	/// </summary>
	/// <returns>The term store and the result set, where present</returns>
	protected override ICollection GetChildren()
	{
		// Term store first, then result set, each skipped when null, so the list can be empty.
		ArrayList children = new ArrayList();
		if(termStore != null)
		{
			children.Add(termStore);
		}
		if(resultSet != null)
		{
			children.Add(resultSet);
		}
		return children;
	}

	protected override int RemoveChild(FileSystemNode child)
	{
		// Children are fixed at construction; both removal and insertion through the node API
		// throw.
		throw new ValidationException(StringDecoder.Decode(""));
	}

	protected override void InsertChild(FileSystemNode child, int index)
	{
		throw new ValidationException(StringDecoder.Decode(""));
	}
	#endregion

	#region Private Methods and Properties
	/// <summary>
	/// Sets the query text, collapsing it and raising the query text
	/// changed event if it differs from the current one.
	/// </summary>
	/// <param name="text">The new query text</param>
	protected internal void SetQueryText(string text)
	{
		// The text is rewritten by a regular expression whose pattern and replacement come from
		// StringDecoder, then trimmed. A null text makes Regex.Replace throw.
		string cleaned = Regex.Replace(text, StringDecoder.Decode("\u0006)q"),
			StringDecoder.Decode("z")).Trim();
		// Only a real change marks the search modified and raises the event; setting the same
		// cleaned text again does nothing.
		if(cleaned != queryString)
		{
			// The previous text is kept for the event arguments.
			string oldQuery = queryString;
			queryString = cleaned;
			serializedModified = true;
			// Raised after the field is updated, so handlers calling GetQueryText see the new
			// text.
			if(queryTextChanged != null)
			{
				queryTextChanged(this,
					new QueryTextChangedEventArgs(oldQuery, queryString));
			}
		}
	}

	/// <summary>
	/// Creates a number of candidate queries.
	/// </summary>
	/// <returns>The new candidate queries</returns>
	private ICollection CreateRandomTermsOfType(int number,
		IList phraseStrings, ICountSource countSource, IList bannedTerms,
		int termsUsed, bool prependQuery)
	{
		// Builds number candidates; zero or less gives an empty collection.
		ArrayList newTerms = new ArrayList();
		// The relevant and high IF lists are computed once and shared by every candidate.
		IList relevantTerms = this.CreateRelevantTerms();
		IList highIfTerms = this.CreateHighIfTerms();
		// Null when prependQuery is false, so candidates then get no query text.
		string queryText = prependQuery ? queryString : null;
		for(int i=0;i<number;i++)
		{
			// countSource.Count is read once per candidate, so with RandomCount each candidate
			// gets its own draw.
			AnchoredQuery candidate = new AnchoredQuery(this.GetTermRegistry(),
				queryText, phraseStrings, countSource.Count, bannedTerms,
				termsUsed, relevantTerms, highIfTerms);
			newTerms.Add(candidate);
		}
		return newTerms;
	}

	/// <summary>
	/// Gets the non-targeted special terms in the search, or the
	/// mono-category ones if there are none.
	/// </summary>
	/// <returns>A collection of the special terms in the
	/// search</returns>
	private IList CreateNonTargetedTerms()
	{
		// Non-targeted special terms are preferred; if none exist, the mono-category ones are
		// returned, which may also be empty.
		int[] stTypes = AnchoredQuery.GetDomainTypes(TermCollection,
			TermDomainType.Special);
		IList stList = this.GetTermsOfType(stTypes, TermType.NonTargeted);
		if(stList.Count > 0)
		{
			return stList;
		}
		return this.GetTermsOfType(stTypes, TermType.MonoCategory);
	}

	/// <summary>
	/// Gets a collection of the relevant non-targeted terms in
	/// the search
	/// </summary>
	/// <returns>A collection of the relevant non-targetted
	/// terms</returns>
	private IList CreateRelevantTerms()
	{
		return GetTermsOfType(AnchoredQuery.GetDomainTypes(
			TermCollection, TermDomainType.Relevant),
			TermType.NonTargeted);
	}

	/// <summary>
	/// Gets a collection of the mono-category high IF terms in
	/// the search
	/// </summary>
	/// <returns>A collection of the high IF terms</returns>
	private IList CreateHighIfTerms()
	{
		return GetTermsOfType(AnchoredQuery.GetDomainTypes(
			TermCollection, TermDomainType.HighIf),
			TermType.MonoCategory);
	}

	/// <summary>
	/// Returns whether there are special terms in the search
	/// </summary>
	/// <returns>Whether there are special terms in the search</returns>
	private bool HasSpecialTerms()
	{
		// True when either list has a term; for example, 0 relevant and 3 high IF terms gives
		// true.
		IList relevantTerms = CreateRelevantTerms();
		IList highIfTerms = CreateHighIfTerms();
		if(relevantTerms.Count == 0 && highIfTerms.Count == 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Notes that the results are out of date in response to a term
	/// being modified
	/// </summary>
	/// <param name="sender">The term index that was modified</param>
	/// <param name="args">The event arguments</param>
	private void OnTermChanged(TermIndex sender,
		TermIndex.TermChangedEventArgs args)
	{
		// The null check runs even while tracking is suppressed.
		ValidationException.RequireNonNull(new object[] { sender, args });
		if(!suppressChangeTracking)
		{
			serializedModified = true;
		}
	}

	/// <summary>
	/// Initializes the event handlers in this class that proxy events
	/// on subobjects.
	/// </summary>
	private void InitProxies()
	{
		// Subscribes to additions on the term store, to changes on each document present now, and
		// to term changes, which feed serializedModified.
		termStore.AddChangeHandler(
			new DocumentFolder.ResultHandler(this.OnDocumentAdded));
		foreach(Document2 document in termStore.Documents)
		{
			document.AddChangedHandler(
				new Document2.DocumentChangedHandler(this.OnDocumentChanged));
		}
		termStore.TermCollection.AddTermChanged(
			new TermIndex.TermChangedHandler(this.OnTermChanged));
	}

	/// <summary>
	/// Stores the statistics of the last search run and notifies
	/// listeners.
	/// </summary>
	/// <param name="statistics">The new statistics</param>
	private void SetResultStore(SearchStatistics statistics)
	{
		// Reached through FeedbackFieldCommand, so each write of the statistics notifies
		// searchIdChanged with this UID.
		resultStore = statistics;
		if(searchIdChanged != null)
		{
			searchIdChanged(UID);
		}
	}
	#endregion

	#region Exposed Class Methods
	public TermIndex2 GetTermStore()
	{
		return termStore;
	}

	public EngineRegistry GetTermRegistry()
	{
		return termRegistry;
	}

	public DocumentFolder GetResultSet()
	{
		return resultSet;
	}

	public DateTime GetTimestamp()
	{
		return lastSearchTime;
	}

	public string GetQueryText()
	{
		return queryString;
	}

	public IList GetQueryHistory()
	{
		// A read-only wrapper over the live list, so callers see later additions but cannot edit
		// it.
		return ArrayList.ReadOnly(internalQueryHistory);
	}

	public SearchIndex GetLastIndex()
	{
		return lastIndex;
	}

	public ArrayList GetPendingResults()
	{
		// The live list is returned, not a copy.
		return pendingResults;
	}

	public SearchStatistics GetResultStore()
	{
		return resultStore;
	}

	/// <summary>
	/// Gets or sets the annotation of this search
	/// </summary>
	public string Annotation
	{
		get
		{
			return searchAnnotation;
		}
		set
		{
			// Unlike query text, changing the annotation does not set serializedModified.
			searchAnnotation = value;
		}
	}

	/// <summary>
	/// Gets or sets the configuration of this search; changes are logged.
	/// </summary>
	public SearchSettings SearchSettings
	{
		get
		{
			return searchSettings;
		}
		set
		{
			string message;
			// Null is rejected before anything changes.
			ValidationException.RequireNonNull(new object[] { value });
			// The difference is taken against the old settings before they are replaced. The first
			// assignment, with no old settings, logs nothing.
			message = searchSettings != null ?
				searchSettings.DiffSettings(value) : null;
			searchSettings = value;
			// A null diff means nothing is logged.
			if(message != null)
			{
				message = StringDecoder.Decode("") + GetLabel() +
					StringDecoder.Decode("`z") + message;
				TraceLogger.GetInstance().LogInfo(message);
			}
		}
	}

	/// <summary>
	/// Synchronized locks on this instance for adding and removing; raising the events elsewhere
	/// takes no lock.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public void AddQueryChanged(QueryChangedHandler handler)
	{
		queryChanged += handler;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void RemoveQueryChanged(QueryChangedHandler handler)
	{
		queryChanged -= handler;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void AddQueryTextChanged(QueryTextChangedHandler handler)
	{
		queryTextChanged += handler;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void RemoveQueryTextChanged(QueryTextChangedHandler handler)
	{
		queryTextChanged -= handler;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void AddSearchIdChanged(SearchIdHandler handler)
	{
		searchIdChanged += handler;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void RemoveSearchIdChanged(SearchIdHandler handler)
	{
		searchIdChanged -= handler;
	}
	#endregion

	/// <summary>
	/// Gets the term index associated with this search
	/// </summary>
	public TermIndex TermCollection
	{
		get
		{
			return this.GetTermStore().TermCollection;
		}
	}

	#region Nested types
	/// <summary>
	/// A snapshot of the search state used to judge the results of a run.
	/// </summary>
	public class SearchIndex
	{
		/// <summary>
		/// A snapshot taken at the end of a run. It holds the settings counts, document locations,
		/// marked hosts, term scores and flagged terms.
		/// </summary>
		private ulong searchUid;
		private CaseInsensitiveHashlist locations;
		private CaseInsensitiveHashlist hosts;
		private QueryMatcher matcher;
		private Hashtable termScores;
		private int numHits;
		private int scoredHits;
		private ArrayList sources;
		private SortedList flaggedTerms;

		public SearchIndex(SearchQuery search, ArrayList termStrings)
		{
			ValidationException.RequireNonNull(new object[] { search });
			searchUid = search.UID;
			numHits = search.searchSettings.GetNumHits();
			// Truncated toward zero; for example, 10 hits with a ratio of 0.25 gives 2.5, stored
			// as 2.
			scoredHits = (int) (numHits * search.searchSettings.GetRatioToScore());
			sources = ArrayList.ReadOnly(search.searchSettings.GetSources());
			// Both lists are case-insensitive.
			locations = new CaseInsensitiveHashlist();
			hosts = new CaseInsensitiveHashlist();
			this.CollectLocations(search.termStore.Documents);
			// flaggedTerms and termScores must exist before BuildTermScores fills them, and the
			// matcher must come after, since it is built from the scored terms.
			flaggedTerms = new SortedList();
			termScores = new Hashtable();
			this.BuildTermScores(search.TermCollection, termStrings);
			matcher = new QueryMatcher(termScores.Keys, 2);
		}

		public ulong GetSearchUid()
		{
			return searchUid;
		}

		public CaseInsensitiveHashlist GetLocations()
		{
			return locations;
		}

		public CaseInsensitiveHashlist GetHosts()
		{
			return hosts;
		}

		public QueryMatcher GetMatcher()
		{
			return matcher;
		}

		public Hashtable GetTermScores()
		{
			return termScores;
		}

		public int GetNumHits()
		{
			return numHits;
		}

		public int GetScoredHits()
		{
			return scoredHits;
		}

		public ArrayList GetSources()
		{
			return sources;
		}

		public SortedList GetFlaggedTerms()
		{
			return flaggedTerms;
		}

		/// <summary>
		/// Records the addresses of the documents and the hosts of the
		/// marked ones.
		/// </summary>
		private void CollectLocations(IList documents)
		{
			CaseInsensitiveComparer comparer;
			Uri uri;
			// The list must be non-null and every element a Document2.
			ValidationException.RequireNonNull(new object[] { documents });
			ValidationException.RequireElementsOfType(documents, typeof(Document2));
			comparer = new CaseInsensitiveComparer();
			foreach(Document2 document in documents)
			{
				uri = document.GetFileLocation();
				// Each absolute URI is stored once.
				if(!locations.Contains(uri.AbsoluteUri))
				{
					locations.Add(uri.AbsoluteUri);
				}
				// Hosts are recorded only for marked documents, and each only once.
				if(document.IsMarked() && !hosts.Contains(uri.Host))
				{
					hosts.Add(uri.Host);
				}
			}
		}

		/// <summary>
		/// Copies the scored terms of the non-neutral levels and flags
		/// those named in termStrings.
		/// </summary>
		private void BuildTermScores(TermIndex terms, ArrayList termStrings)
		{
			IDictionary group;
			Hashtable allTerms;
			ArrayList levels;
			IDictionaryEnumerator enumerator;
			SortedList flagged;
			WordPair copy;
			ValidationException.RequireNonNull(new object[] { terms });
			group = new Hashtable();
			allTerms = new Hashtable();
			// Terms of every non-neutral level go into allTerms. The group dictionary is reused
			// and cleared after each level. A term found on two levels would make Hashtable.Add
			// throw.
			levels = terms.NonNeutralLevels();
			foreach(int level in levels)
			{
				terms.GetTermsInGroup(level, ref group, 2);
				enumerator = group.GetEnumerator();
				while(enumerator.MoveNext())
				{
					allTerms.Add(enumerator.Key, enumerator.Value);
				}
				group.Clear();
			}
			// Flagging happens only for a non-empty list. Flagged terms found only on neutral
			// levels are then added with a zero score so they still get entries.
			if(termStrings != null && termStrings.Count > 0)
			{
				flagged = terms.BuildTermMap(termStrings);
				this.AddMissingFlaggedTerms(terms, allTerms, flagged);
			}
			else
			{
				flagged = new SortedList();
			}
			// Each term is stored as a new WordPair copy with its score.
			foreach(WordPair pair in allTerms.Keys)
			{
				copy = new WordPair(pair);
				termScores.Add(copy,
					((TermIndex.TermScore) allTerms[pair]).Score);
				// Flagged terms are keyed by hash code, so two flagged terms with equal hash codes
				// would clash in the SortedList.
				if(flagged.Contains(pair.GetHashCode()))
				{
					flaggedTerms.Add(copy.GetHashCode(), copy);
				}
			}
		}

		/// <summary>
		/// Adds the flagged terms found on the neutral levels with a zero
		/// score.
		/// </summary>
		private void AddMissingFlaggedTerms(TermIndex terms, Hashtable allTerms,
			SortedList flagged)
		{
			int count;
			IDictionary group;
			int found;
			ValidationException.RequireNonNull(new object[] { terms, allTerms, flagged });
			// With nothing flagged, no neutral level is read.
			count = flagged.Count;
			if(count > 0)
			{
				group = new Hashtable();
				found = 0;
				// Walks the neutral levels, counting each flagged pair found there.
				foreach(int level in terms.NeutralLevels())
				{
					terms.GetTermsInGroup(level, ref group, 2);
					foreach(WordPair pair in flagged.Values)
					{
						// A flagged pair that is already in allTerms, from a non-neutral level or
						// an earlier neutral one, throws.
						if(group.Contains(pair))
						{
							found++;
							if(!allTerms.ContainsKey(pair))
							{
								allTerms.Add(pair, new TermIndex.TermScore(0d, ScoredPhrase.ScoreLevel.Neither));
							}
							else
							{
								throw new ValidationException(StringDecoder.Decode(""));
							}
						}
					}
					// Stops once every flagged pair has been found. For example, with 3 flagged
					// terms, 2 on the first neutral level and 1 on the second, the loop ends after
					// the second.
					if(found == count)
					{
						break;
					}
					group.Clear();
				}
			}
		}
	}

	/// <summary>
	/// An ICountSource that gives the same number on every read.
	/// </summary>
	private class FixedCount : ICountSource
	{
		private int count;

		public FixedCount(int num)
		{
			this.count = num;
		}

		public int Count
		{
			get
			{
				return this.count;
			}
		}
	}

	/// <summary>
	/// A count drawn at random from the default category distribution.
	/// </summary>
	private class RandomCount : ICountSource
	{
		public int Count
		{
			get
			{
				// A uniform draw in [0, sum of weights), matched against running totals. For
				// example, a draw of 0.3 passes .140625 and .296875 and falls below .46875, giving
				// 3.
				double draw = SearchQuery.randomGenerator.NextDouble() * System.Linq.Enumerable.Sum(SearchQuery.defaultCatValues);
				double total = 0d;
				for(int i=0;i<SearchQuery.defaultCatValues.Length;i++)
				{
					total += SearchQuery.defaultCatValues[i];
					if(draw < total)
					{
						return i + 1;
					}
				}
				// Reached only if rounding leaves the draw at or above the final total; it gives
				// the largest count, 9.
				return SearchQuery.defaultCatValues.Length;
			}
		}

		public RandomCount()
		{
		}
	}

	/// <summary>
	/// The statistics of a search run.
	/// </summary>
	[Serializable]
	public class SearchStatistics : ISerializable
	{
		private int numAnalyzed;
		private int numRejected;
		private int numResults = 0;

		public SearchStatistics(int numAnalyzed, int numRejected, int numResults)
		{
			// Zero counts are allowed; any negative count throws.
			if(numAnalyzed < 0 || numRejected < 0 || numResults < 0)
			{
				throw new ValidationException(StringDecoder.Decode(""));
			}
			this.numAnalyzed = numAnalyzed;
			this.numRejected = numRejected;
			this.numResults = numResults;
		}

		protected SearchStatistics(SerializationInfo info, StreamingContext context)
		{
			// Keys must match those written in GetObjectData.
			numAnalyzed = info.GetInt32(
				StringDecoder.Decode("\u0008?)/6.)\u001C??>8;91\u00054/7\u001B4;6# ?>"));
			numRejected = info.GetInt32(
				StringDecoder.Decode("\u0008?)/6.)\u001C??>8;91\u00054/7\u0008?0?9.?>"));
			numResults = info.GetInt32(
				StringDecoder.Decode("\u0008?)/6.)\u001C??>8;91\u00054/7\u0008?)/6.)"));
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue(
				StringDecoder.Decode("\u0008?)/6.)\u001C??>8;91\u00054/7\u001B4;6# ?>"),
				numAnalyzed);
			info.AddValue(
				StringDecoder.Decode("\u0008?)/6.)\u001C??>8;91\u00054/7\u0008?0?9.?>"),
				numRejected);
			info.AddValue(
				StringDecoder.Decode("\u0008?)/6.)\u001C??>8;91\u00054/7\u0008?)/6.)"),
				numResults);
		}

		public int GetAnalyzedCount()
		{
			return numAnalyzed;
		}

		public int GetRejectedCount()
		{
			return numRejected;
		}

		public int GetResultCount()
		{
			return numResults;
		}
	}

	/// <summary>
	/// The arguments of a change to the query history.
	/// </summary>
	public partial class QueryActionEventArgs : EventArgs
	{
		private QueryAction action;
		private string query;
		/// <summary>
		/// Position in the query history; the shown commands always report 0, the front.
		/// </summary>
		private int index;

		public QueryActionEventArgs(QueryAction action, string query, int index)
		{
			this.action = action;
			this.query = query;
			this.index = index;
		}

		public QueryAction GetAction()
		{
			return action;
		}

		public int GetIndex()
		{
			return index;
		}

		public string GetQuery()
		{
			return query;
		}
	}

	/// <summary>
	/// The arguments of a change to the query text.
	/// </summary>
	public class QueryTextChangedEventArgs : EventArgs
	{
		private string oldQuery;
		private string newQuery;

		public QueryTextChangedEventArgs(string oldQuery, string newQuery)
		{
			this.oldQuery = oldQuery;
			this.newQuery = newQuery;
		}

		public string GetOldQuery()
		{
			return oldQuery;
		}

		public string GetNewQuery()
		{
			return newQuery;
		}
	}

	/// <summary>
	/// Swaps the search's timestamp with a stored one, so execute, undo and redo are all the same
	/// exchange.
	/// </summary>
	public class TimestampSwapCommand : UndoableCommand
	{
		private SearchQuery search;
		private CompositeCommand commands;
		private DateTime previousTime;

		public TimestampSwapCommand(SearchQuery receiver,
			UndoableCommand.LogBlock logInfo) : base(logInfo)
		{
			ValidationException.RequireNonNull(new object[] { receiver });
			search = receiver;
			commands = new CompositeCommand(this.Log());
		}

		protected override void Validate(UndoableCommand.CommandState cmdState)
		{
			((DocumentItem)search).Assure();
		}

		protected override string GetLoggingInfo()
		{
			return StringDecoder.Decode("") + search.GetLabel() +
				StringDecoder.Decode("t");
		}

		protected override void InternalExecute()
		{
			// The run time is taken once. Redo restores this same time rather than a fresh one.
			// For example, old T0 and execute at T1 gives search T1 and stored T0; undo gives T0,
			// and redo gives T1 again.
			previousTime = DateTime.Now;
			SwapTimestamp();
			// Runs only on the first execution, after the timestamp has been swapped.
			NotifyParent();
		}

		protected override void InternalUndo()
		{
			SwapTimestamp();
		}

		protected override void InternalRedo()
		{
			SwapTimestamp();
		}

		private void NotifyParent()
		{
			// The search's parent must be a FileSystemNode whose parent UID resolves to an
			// AnnotatedDocument; otherwise this throws.
			FileSystemNode parent = search.Parent() as FileSystemNode;
			if(parent == null)
			{
				throw new ValidationException(StringDecoder.Decode(""));
			}
			AnnotatedDocument document =
				IdentifiedObject.GetByUid(parent.ParentUID()) as AnnotatedDocument;
			if(document == null)
			{
				throw new ValidationException(StringDecoder.Decode(""));
			}
			document.GetSearchGroup().NotifySearchChanged(document, search);
		}

		private void SwapTimestamp()
		{
			DateTime current = search.GetTimestamp();
			search.lastSearchTime = previousTime;
			previousTime = current;
		}
	}

	/// <summary>
	/// Applies the results of a run: one term filter per query in each group, followed by that
	/// group's result command, in that order.
	/// </summary>
	public class ExecuteResultsCommand : UndoableCommand
	{
		private CompositeCommand commands;
		private SearchQuery search;

		public ExecuteResultsCommand(SearchQuery receiver, IList results,
			UndoableCommand.LogBlock logInfo) : base(logInfo)
		{
			ValidationException.RequireNonNull(new object[] { receiver, results });
			search = receiver;
			commands = new CompositeCommand(this.Log());
			foreach(ResultGroup group in results)
			{
				foreach(AnchoredQuery query in group.GetQueries())
				{
					commands.Add(new AnchoredQuery.TermFilterCommand(query,
						group.GetEngineName(), this.Log()));
				}
				commands.Add(new DocumentFolder.ResultCommand(
					receiver.GetResultSet(), group, this.Log()));
			}
		}

		protected override void InternalExecute()
		{
			// The finally block resets the flag even if a subcommand throws, so tracking resumes
			// in every case.
			search.suppressChangeTracking = true;
			try
			{
				commands.Execute();
			}
			finally
			{
				search.suppressChangeTracking = false;
			}
		}

		protected override void InternalUndo()
		{
			search.suppressChangeTracking = true;
			try
			{
				commands.Undo();
			}
			finally
			{
				search.suppressChangeTracking = false;
			}
		}

		protected override void InternalRedo()
		{
			search.suppressChangeTracking = true;
			try
			{
				commands.Redo();
			}
			finally
			{
				search.suppressChangeTracking = false;
			}
		}

		protected override string GetLoggingInfo()
		{
			return StringDecoder.Decode("");
		}

		protected override void Validate(UndoableCommand.CommandState cmdState)
		{
			// Valid only if every subcommand is valid.
			commands.ValidateAll();
		}
	}

	/// <summary>
	/// Runs the search: records the query, builds the candidate queries
	/// and swaps in the new pending results and search index.
	/// </summary>
	public class SearchCommand : UndoableCommand
	{
		/// <summary>
		/// When true, the stored query text is parsed into terms and a candidate; when false, the
		/// query text is cleared.
		/// </summary>
		private bool useQueryString;
		private SearchIndex previousIndex;
		private ArrayList previousResults;
		private SearchQuery search = null;
		private CompositeCommand commands = null;
		/// <summary>
		/// The serializedModified value seen at execute time, put back on undo.
		/// </summary>
		private bool wasModified = false;

		public SearchCommand(SearchQuery receiver, bool useQueryString,
			UndoableCommand.LogBlock logInfo) : base(logInfo)
		{
			ValidationException.RequireNonNull(new object[] { receiver });
			this.useQueryString = useQueryString;
			search = receiver;
		}

		protected override void InternalExecute()
		{
			ArrayList queryStrings = new ArrayList();
			// The number of candidates wanted. It is forced to 1 when the search has no special
			// terms.
			int numSpecialsToAdd = search.SearchSettings.GetNumQueries();
			int termsUsed = 0;
			ArrayList phraseStrings = new ArrayList();
			ArrayList bannedTerms = new ArrayList();
			if(search.HasSpecialTerms() == false)
			{
				numSpecialsToAdd = 1;
			}
			ArrayList termStrings = new ArrayList();
			// A new composite is built on each execute, and AppendTermCommands adds into it, so
			// this must come first.
			commands = new CompositeCommand(this.Log());
			// After changes since the last run, every registry entry is disabled first.
			if(search.serializedModified)
			{
				commands.Add(new RestoreEntriesCommand(search, commands.Log()));
			}
			wasModified = search.serializedModified;
			search.serializedModified = false;

			if(useQueryString)
			{
				string query = search.GetQueryText();
				// A blank query throws.
				if(query.Trim().Length == 0)
				{
					throw new ValidationException(ExceptionStrings.QueryRequired);
				}
				AnchoredQuery specialTerm = new AnchoredQuery(
					search.GetTermRegistry(), query);
				// The tracker is shared by both sides, so a term on both sides is added once, by
				// the primary strategy.
				ButtonTracker addedTerms = new ButtonTracker();
				this.AppendTermCommands(addedTerms, specialTerm.LeftItems(),
					new PrimaryTermStrategy());
				// Only the left-side terms are captured for flagging in the SearchIndex; the right
				// side is appended afterwards.
				termStrings.AddRange(addedTerms.GetItems());
				this.AppendTermCommands(addedTerms, specialTerm.RightItems(),
					new SecondaryTermStrategy());
				// The parsed query is the first candidate if any remain, and takes one from the
				// count. For example, a setting of 5 with special terms gives 1 parsed plus 4
				// random.
				if(numSpecialsToAdd > 0)
				{
					queryStrings.Add(specialTerm);
					numSpecialsToAdd--;
				}
				// ArrayList.Contains compares with Equals, so only an identical string avoids a
				// second history entry.
				if(search.internalQueryHistory.Contains(query) == false)
				{
					commands.Add(new AddQueryCommand(search, query,
						commands.Log()));
				}
			}
			else
			{
				commands.Add(new QueryFieldCommand(search, string.Empty,
					commands.Log()));
			}
			phraseStrings.AddRange(search.CreateNonTargetedTerms());
			// The remaining count goes to random candidates, with the query text prepended when it
			// was used.
			queryStrings.AddRange(search.CreateRandomTermsOfType(numSpecialsToAdd,
				phraseStrings, new RandomCount(), bannedTerms, termsUsed,
				useQueryString));
			// For example, a setting of 0 with special terms present leaves nothing to run, so
			// this throws.
			if(queryStrings.Count == 0)
			{
				throw new CategorizedException(ExceptionStrings.SearchNotRunMsg);
			}
			UndoableCommand.LogBlock loggingInfo = this.Log().AddGroup();
			// Each candidate gets an ExcludeAllCommand and a log line.
			foreach(AnchoredQuery term in queryStrings)
			{
				commands.Add(new AnchoredQuery.ExcludeAllCommand(term,
					commands.Log()));
				loggingInfo.Add(StringDecoder.Decode("\u001F\"?9/.34=z+/?(#`z") +
					term.ToString(), true);
			}
			// The timestamp swap is added last, then everything runs. The index is built
			// afterwards, so it sees the terms and documents as those commands left them.
			commands.Add(new TimestampSwapCommand(search, this.Log()));
			commands.Execute();
			this.SwapResults(queryStrings, new SearchIndex(search, termStrings));
		}

		protected override void InternalUndo()
		{
			commands.Undo();
			// Puts back the modified flag cleared on execute, so the next run again restores
			// entries if it needs to.
			search.serializedModified = wasModified;
			this.SwapResults(previousResults, previousIndex);
		}

		protected override void InternalRedo()
		{
			search.serializedModified = false;
			// Swapping before the redo restores the results and index saved by undo; the index is
			// not rebuilt.
			this.SwapResults(previousResults, previousIndex);
			commands.Redo();
		}

		protected override string GetLoggingInfo()
		{
			return StringDecoder.Decode("");
		}

		/// <summary>
		/// Adds the commands that record each not yet added term of the
		/// query.
		/// </summary>
		private void AppendTermCommands(ButtonTracker addedTerms, IList items,
			TermStrategy strategy)
		{
			string termString;
			foreach(Item item in items)
			{
				termString = item.ToString();
				// Terms already added, or ones the strategy says cannot be added, are skipped.
				if(!addedTerms.Contains(termString) &&
					strategy.Matches(search, termString))
				{
					strategy.AppendCommand(commands, search, termString);
					addedTerms.Add(termString);
				}
			}
		}

		/// <summary>
		/// Puts the given results and index on the search, keeping the
		/// ones it held for the next swap.
		/// </summary>
		private void SwapResults(ArrayList results, SearchIndex index)
		{
			// Exchanges the given results and index with the search's current ones and keeps the
			// old ones, so calling it again swaps back.
			ArrayList oldResults = search.GetPendingResults();
			search.pendingResults = results;
			previousResults = oldResults;
			SearchIndex oldIndex = search.GetLastIndex();
			search.lastIndex = index;
			previousIndex = oldIndex;
		}

		private abstract class TermStrategy
		{
			protected abstract int GetPreferredLevel(SearchQuery search);

			public TermStrategy()
			{
			}

			public bool Matches(SearchQuery search, string termString)
			{
				return TermIndex.AddTermCommand.CanAdd(search.TermCollection,
					termString, GetKind(search));
			}

			public virtual void AppendCommand(CompositeCommand cmds,
				SearchQuery search, string termString)
			{
				cmds.Add(new TermIndex.AddTermCommand(search.TermCollection,
					termString, GetKind(search), this.ResolveLevel(search),
					cmds.Log()));
			}

			/// <summary>
			/// Gives -1 when query terms are not added as user terms; otherwise the subclass's
			/// preferred level.
			/// </summary>
			protected int ResolveLevel(SearchQuery search)
			{
				if(!search.SearchSettings.GetAddQueryTermsAsUser())
				{
					return -1;
				}
				return GetPreferredLevel(search);
			}

			/// <summary>
			/// Uses the same setting as ResolveLevel, so the kind and the level always agree.
			/// </summary>
			private WordPair.PairKind GetKind(SearchQuery search)
			{
				if(!search.SearchSettings.GetAddQueryTermsAsUser())
				{
					return WordPair.PairKind.Automatic;
				}
				return WordPair.PairKind.User;
			}
		}

		private class PrimaryTermStrategy : TermStrategy
		{
			public override void AppendCommand(CompositeCommand cmds,
				SearchQuery search, string termString)
			{
				base.AppendCommand(cmds, search, termString);
				// The engine is looked up when the command is built, before the AddTermCommand
				// before it has executed.
				cmds.Add(new Item.SetLevelCommand(
					search.GetTermRegistry().GetEngine(termString),
					this.ResolveLevel(search), search.TermCollection.MaxLevel,
					cmds.Log()));
			}

			protected override int GetPreferredLevel(SearchQuery search)
			{
				// Primary terms go to the top level and secondary ones to the bottom.
				return search.TermCollection.MaxLevel;
			}

			public PrimaryTermStrategy()
			{
			}
		}

		private class SecondaryTermStrategy : TermStrategy
		{
			protected override int GetPreferredLevel(SearchQuery search)
			{
				return search.TermCollection.MinLevel;
			}

			public SecondaryTermStrategy()
			{
			}
		}
	}

	/// <summary>
	/// Puts a query at the front of the query history.
	/// </summary>
	public class AddQueryCommand : UndoableCommand
	{
		private SearchQuery search;
		private string queryString;

		public AddQueryCommand(SearchQuery receiver, string queryString,
			UndoableCommand.LogBlock logInfo) : base(logInfo)
		{
			ValidationException.RequireNonNull(new object[] { receiver, queryString });
			search = receiver;
			this.queryString = queryString;
		}

		protected override void InternalExecute()
		{
			this.Apply();
		}

		protected override void InternalUndo()
		{
			// Assumes the query is still at the front, which holds when commands are undone in
			// reverse order.
			search.internalQueryHistory.RemoveAt(0);
			if(search.queryChanged != null)
			{
				search.queryChanged(search, new QueryActionEventArgs(
					QueryActionEventArgs.QueryAction.Removed, queryString, 0));
			}
		}

		protected override void InternalRedo()
		{
			this.Apply();
		}

		protected override string GetLoggingInfo()
		{
			return StringDecoder.Decode("");
		}

		protected override void Validate(UndoableCommand.CommandState cmdState)
		{
		}

		private void Apply()
		{
			search.internalQueryHistory.Insert(0, queryString);
			if(search.queryChanged != null)
			{
				search.queryChanged(search, new QueryActionEventArgs(
					QueryActionEventArgs.QueryAction.Added, queryString, 0));
			}
		}
	}

	/// <summary>
	/// Edits the query text of a search.
	/// </summary>
	public class QueryFieldCommand : IdentifiedObject.FieldEditCommand
	{
		public QueryFieldCommand(SearchQuery receiver, string queryString,
			UndoableCommand.LogBlock logInfo) : base(receiver, queryString, logInfo)
		{
			// Null text is rejected.
			ValidationException.RequireNonNull(new object[] { queryString });
		}

		protected override object FieldValue
		{
			get
			{
				return ((SearchQuery) target).GetQueryText();
			}
			set
			{
				((SearchQuery) target).SetQueryText((string) value);
			}
		}

		protected override string FieldDisplayName
		{
			get
			{
				return StringDecoder.Decode("+/?(#z).(34=");
			}
		}
	}

	/// <summary>
	/// Disables every entry of the search's registry.
	/// </summary>
	public class RestoreEntriesCommand : UndoableCommand
	{
		private SearchQuery search;
		private CompositeCommand commands;

		public RestoreEntriesCommand(SearchQuery receiver,
			UndoableCommand.LogBlock logInfo) : base(logInfo)
		{
			IDictionaryEnumerator enumerator;
			Item item;
			ValidationException.RequireNonNull(new object[] { receiver });
			search = receiver;
			// One DisableCommand is built for each entry in the registry when the command is
			// constructed; entries added later are not included.
			commands = new CompositeCommand(logInfo);
			enumerator = receiver.GetTermRegistry().GetEnumerator();
			while(enumerator.MoveNext())
			{
				item = (Item) enumerator.Value;
				commands.Add(new Item.DisableCommand(item, commands.Log()));
			}
		}

		protected override void Validate(UndoableCommand.CommandState cmdState)
		{
		}

		protected override void InternalExecute()
		{
			commands.Execute();
		}

		protected override void InternalUndo()
		{
			commands.Undo();
		}

		protected override void InternalRedo()
		{
			commands.Redo();
		}

		protected override string GetLoggingInfo()
		{
			return StringDecoder.Decode("") + search + StringDecoder.Decode("}t");
		}
	}

	/// <summary>
	/// Edits the statistics of a search.
	/// </summary>
	public class FeedbackFieldCommand : IdentifiedObject.FieldEditCommand
	{
		public FeedbackFieldCommand(SearchQuery receiver, SearchStatistics feedback,
			UndoableCommand.LogBlock logInfo) : base(receiver, feedback, logInfo)
		{
		}

		protected override string GetLoggingInfo()
		{
			return string.Format(StringDecoder.Decode(""), FieldDisplayName,
				target.GetLabel());
		}

		protected override object FieldValue
		{
			get
			{
				return ((SearchQuery) target).GetResultStore();
			}
			set
			{
				((SearchQuery) target).SetResultStore((SearchStatistics) value);
			}
		}

		protected override string FieldDisplayName
		{
			get
			{
				return StringDecoder.Decode("");
			}
		}
	}

	/// <summary>
	/// Raised by AddQueryCommand on insertion and on its undo.
	/// </summary>
	public delegate void QueryChangedHandler(SearchQuery sender,
		QueryActionEventArgs args);

	public delegate void QueryTextChangedHandler(SearchQuery sender,
		QueryTextChangedEventArgs args);

	/// <summary>
	/// Lets CreateRandomTermsOfType take either a fixed or a random count per candidate.
	/// </summary>
	private interface ICountSource
	{
		int Count
		{
			get;
		}
	}

	/// <summary>
	/// Receives the search's UID rather than the search itself.
	/// </summary>
	public delegate void SearchIdHandler(ulong sender);
	#endregion
}
