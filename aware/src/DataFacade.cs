using System;
using System.Collections;
using com.renbeNor.aware.collections;
using com.renbeNor.aware.domainFacade;
using com.renbeNor.aware.ifSearchEng;

/// <summary>
/// The searches as the views see them: their keywords, sources and settings, and their runs
/// through the search engines with the progress of each.
/// </summary>
public class DataFacade
{
	public delegate void NodeChangedHandler(ulong uid);
	public delegate void NodeRemovedHandler(ulong uid);

	/// <summary>What a search is doing.</summary>
	public enum SearchState
	{
		Idle,
		Running
	}

	private static DataFacade instance = null;
	private static object syncRoot = new object();

	private Hashtable runs = new Hashtable();
	// the handlers by node; EventBridge hands each call to the thread of its control
	private EventBridge changedHandlers = new EventBridge();
	private EventBridge removedHandlers = new EventBridge();

	private DataFacade()
	{
	}

	public static DataFacade GetInstance()
	{
		lock (syncRoot)
		{
			if (instance == null)
			{
				instance = new DataFacade();
			}
			return instance;
		}
	}

	#region Search properties

	/// <summary>The name of the search.</summary>
	public string GetSearchName(ulong searchUid)
	{
		return Search(searchUid).GetLabel();
	}

	/// <summary>The keywords of the search.</summary>
	public string GetKeywords(ulong searchUid)
	{
		return Search(searchUid).GetQueryText();
	}

	/// <summary>Sets the keywords of the search.</summary>
	public void SetKeywords(ulong searchUid, string keywords)
	{
		new SearchQuery.QueryFieldCommand(Search(searchUid), keywords, null).Execute();
	}

	/// <summary>The sources the search is run on.</summary>
	public ArrayList GetSources(ulong searchUid)
	{
		return new ArrayList(Search(searchUid).SearchSettings.GetSources());
	}

	/// <summary>Sets the sources the search is run on.</summary>
	public void SetSources(ulong searchUid, ArrayList sources)
	{
		SearchQuery search = Search(searchUid);
		SearchSettings settings = new SearchSettings(search.SearchSettings);
		settings.SetSources(sources);
		search.SearchSettings = settings;
	}

	/// <summary>The settings of the search.</summary>
	public object GetSettings(ulong searchUid)
	{
		return Search(searchUid).SearchSettings;
	}

	/// <summary>Sets the settings of the search.</summary>
	public void SetSettings(ulong searchUid, CacheSettings settings)
	{
		Search(searchUid).SearchSettings = settings.Settings;
	}

	/// <summary>
	/// The search that shows the node: a search itself, the quick search of a project, the search
	/// owning a folder; 0 for other nodes.
	/// </summary>
	public ulong GetSearchUid(ulong uid)
	{
		IdentifiedObject node = IdentifiedObject.GetByUid(uid);
		if (node is AnnotatedDocument)
		{
			return ((AnnotatedDocument)node).GetSearchGroup().GetChildSearch().UID;
		}
		while (node != null && !(node is SearchQuery))
		{
			node = (node is FileSystemNode) ? ((FileSystemNode)node).Parent() : null;
		}
		return node == null ? 0 : node.UID;
	}

	private static SearchQuery Search(ulong searchUid)
	{
		SearchQuery search = IdentifiedObject.GetByUid(searchUid) as SearchQuery;
		if (search == null)
		{
			throw new ValidationException("The item is not a search.");
		}
		return search;
	}

	#endregion

	#region Runs

	/// <summary>
	/// Runs the search on its sources. The quick search of a project is run as a new search of
	/// the project, under the given name.
	/// </summary>
	public void RunSearch(ushort context, ulong searchUid, string searchName)
	{
		SearchQuery search = Search(searchUid);
		AnnotatedDocument project = IdentifiedObject.GetByUid(((FileSystemNode)search.Parent()).ParentUID()) as AnnotatedDocument;
		if (project != null && project.GetSearchGroup().GetChildSearch() == search)
		{
			search = NewSearch(context, project, search, searchName);
		}

		// the run is known under the node asked for and under the search that runs
		ulong[] uids = new ulong[] { searchUid, search.UID };
		SearchRun run = new SearchRun(search, uids);
		lock (syncRoot)
		{
			if (runs.ContainsKey(searchUid) || runs.ContainsKey(search.UID))
			{
				throw new CategorizedException("The search is running already.");
			}
			foreach (ulong uid in uids)
			{
				runs[uid] = run;
			}
		}
		try
		{
			run.Start(context);
			run.Collect(this);
			run.Finish(context);
		}
		finally
		{
			lock (syncRoot)
			{
				foreach (ulong uid in uids)
				{
					runs.Remove(uid);
				}
			}
			run.Changed(this);
		}
	}

	/// <summary>
	/// Adds a search to the project with the keywords and settings of the quick search.
	/// </summary>
	private SearchQuery NewSearch(ushort context, AnnotatedDocument project, SearchQuery quickSearch, string name)
	{
		SearchGroup group = project.GetSearchGroup();
		CommandHistory.Instance().Record(new SearchGroup.AddSearchCommand(group, project, null), "new search", context);
		SearchQuery search = group.GetChildAt(group.Count - 1);
		// the quick search's own name, which the view offers, leaves the new search its own
		if (name.Trim().Length > 0 && name.Trim() != search.GetLabel() && name.Trim() != quickSearch.GetLabel())
		{
			CommandHistory.Instance().Record(new DocumentItem.RenameChildCommand(group, search, name, null), "rename search", context);
		}
		search.SearchSettings = new SearchSettings(quickSearch.SearchSettings);
		new SearchQuery.QueryFieldCommand(search, quickSearch.GetQueryText(), null).Execute();
		return search;
	}

	/// <summary>The run of the search, null if it is not running.</summary>
	public object FindRunningSearch(ulong searchUid)
	{
		lock (syncRoot)
		{
			return runs[searchUid];
		}
	}

	public NodeInfo GetNodeInfo(ulong uid)
	{
		return new NodeInfo((SearchRun)FindRunningSearch(uid));
	}

	#endregion

	#region Events

	public void AddNodeChangedHandler(ulong uid, NodeChangedHandler handler)
	{
		lock (syncRoot)
		{
			changedHandlers.AddDelegate(uid, uid, handler);
		}
	}

	public void RemoveNodeChangedHandler(ulong uid, NodeChangedHandler handler)
	{
		lock (syncRoot)
		{
			changedHandlers.RemoveDelegate(uid, handler);
		}
	}

	public void AddNodeRemovedHandler(ulong uid, NodeRemovedHandler handler)
	{
		lock (syncRoot)
		{
			removedHandlers.AddDelegate(uid, uid, handler);
		}
	}

	public void RemoveNodeRemovedHandler(ulong uid, NodeRemovedHandler handler)
	{
		lock (syncRoot)
		{
			removedHandlers.RemoveDelegate(uid, handler);
		}
	}

	private void NodeChanged(ulong uid)
	{
		Notify(changedHandlers, uid);
	}

	/// <summary>
	/// Tells the listeners of the node that it is removed from the workspace.
	/// </summary>
	public void NodeRemoved(ulong uid)
	{
		Notify(removedHandlers, uid);
	}

	private void Notify(EventBridge handlers, ulong uid)
	{
		Delegate handler = null;
		lock (syncRoot)
		{
			EventBridge.Presentation entry = handlers[uid];
			if (entry != null)
			{
				handler = entry.Delegate;
			}
		}
		EventBridge.Invoke(handler, new object[] { uid });
	}

	#endregion

	#region Nested types

	/// <summary>
	/// The settings of a search, as they are edited.
	/// </summary>
	public class CacheSettings
	{
		private ArrayList sources;
		private int numHits;
		private int numQueries;
		private double ratioToScore;
		private bool addQueryTermsAsUser;

		public CacheSettings(object settings)
		{
			SearchSettings current = (SearchSettings)settings;
			sources = current.GetSources();
			numHits = current.GetNumHits();
			numQueries = current.GetNumQueries();
			ratioToScore = current.GetRatioToScore();
			addQueryTermsAsUser = current.GetAddQueryTermsAsUser();
		}

		public SearchSettings Settings
		{
			get { return new SearchSettings(sources, numHits, numQueries, ratioToScore, addQueryTermsAsUser); }
		}

		/// <summary>Sets the number of queries a run sends.</summary>
		public void SetNumQueries(int numQueries)
		{
			this.numQueries = numQueries;
		}

		/// <summary>Sets the number of results a run keeps.</summary>
		public void SetNumHits(int numHits)
		{
			this.numHits = numHits;
		}

		/// <summary>Sets the ratio of results that are scored.</summary>
		public void SetRatioToScore(double ratioToScore)
		{
			this.ratioToScore = ratioToScore;
		}
	}

	/// <summary>
	/// What is known of a node while it runs.
	/// </summary>
	public class NodeInfo
	{
		private SearchRun run;

		public NodeInfo(object run)
		{
			this.run = (SearchRun)run;
		}

		/// <summary>How far the run is, in percent; null when the search is not running.</summary>
		public object GetProgress()
		{
			return run == null ? null : (object)run.Progress;
		}
	}

	/// <summary>
	/// A run of a search: its queries go to the engines, the results come back, are judged
	/// against the search and the ones kept become documents of the search.
	/// </summary>
	private class SearchRun
	{
		private SearchQuery search;
		private ArrayList queries;
		private SearchQuery.SearchIndex index;
		private Hashtable found;
		private int progress;
		private ulong[] uids;

		public SearchRun(SearchQuery search, ulong[] uids)
		{
			this.search = search;
			this.uids = uids;
			found = new Hashtable();
		}

		/// <summary>Tells the listeners of the run's nodes.</summary>
		public void Changed(DataFacade facade)
		{
			foreach (ulong uid in uids)
			{
				facade.NodeChanged(uid);
			}
		}

		public int Progress
		{
			get { return progress; }
		}

		/// <summary>Builds the queries of the run.</summary>
		public void Start(ushort context)
		{
			CommandHistory.Instance().Record(new SearchQuery.SearchCommand(search, search.GetQueryText().Trim().Length > 0, null), "search", context);
			queries = search.GetPendingResults();
			index = search.GetLastIndex();
		}

		/// <summary>Sends the queries and collects what the engines answer.</summary>
		public void Collect(DataFacade facade)
		{
			ArrayList engineNames = SearchManager.Instance.ResolveNames(index.GetSources());
			ArrayList answers = SearchManager.Instance.RunQueries(queries, engineNames);
			for (int i = 0; i < answers.Count; i++)
			{
				foreach (DictionaryEntry answer in (Hashtable)answers[i])
				{
					Collect((ISearchEngine)answer.Key, (QueryState)answer.Value, (AnchoredQuery)queries[i]);
				}
				progress = (i + 1) * 100 / answers.Count;
				Changed(facade);
			}
		}

		private void Collect(ISearchEngine engine, QueryState state, AnchoredQuery query)
		{
			while (state != null && !state.Finished)
			{
				QueryState next;
				foreach (ISearchResult result in engine.GetResults(state, out next))
				{
					string key = result.Location.AbsoluteUri;
					if (found[key] == null)
					{
						found[key] = new ResultGroup(result, new ArrayList());
					}
					IList foundBy = ((ResultGroup)found[key]).GetQueries();
					if (!foundBy.Contains(query))
					{
						foundBy.Add(query);
					}
				}
				state = next;
			}
		}

		/// <summary>
		/// Keeps the best results that are new to the search (in its results and its collection)
		/// and not from an ignored site, and adds them to the search.
		/// </summary>
		public void Finish(ushort context)
		{
			ArrayList kept = new ArrayList();
			ArrayList scores = new ArrayList();
			int rejected = 0;
			CaseInsensitiveHashlist listed = new CaseInsensitiveHashlist();
			foreach (Document2 document in search.GetResultSet().Documents)
			{
				if (!listed.Contains(document.GetFileLocation().AbsoluteUri))
				{
					listed.Add(document.GetFileLocation().AbsoluteUri);
				}
			}
			foreach (ResultGroup group in found.Values)
			{
				Uri location = group.GetResult().Location;
				if (index.GetLocations().Contains(location.AbsoluteUri) || listed.Contains(location.AbsoluteUri) || index.GetHosts().Contains(location.Host))
				{
					rejected++;
					continue;
				}
				double score = Score(group.GetResult());
				int at = 0;
				while (at < scores.Count && (double)scores[at] >= score)
				{
					at++;
				}
				kept.Insert(at, group);
				scores.Insert(at, score);
			}
			if (kept.Count > index.GetNumHits())
			{
				kept.RemoveRange(index.GetNumHits(), kept.Count - index.GetNumHits());
			}

			CompositeCommand command = new CompositeCommand("search results", null);
			command.Add(new SearchQuery.ExecuteResultsCommand(search, kept, command.Log()));
			command.Add(new SearchQuery.FeedbackFieldCommand(search, new SearchQuery.SearchStatistics(found.Count, rejected, kept.Count), command.Log()));
			CommandHistory.Instance().Record(command, "search results", context);
		}

		/// <summary>How well the title and the snippet of a result match the rated terms of the search.</summary>
		private double Score(ISearchResult result)
		{
			double score = 0d;
			string text = (result.Title + " " + result.Snippet).Trim();
			if (text.Length > 0)
			{
				foreach (WordPair term in index.GetMatcher().Match(text))
				{
					if (index.GetTermScores().ContainsKey(term))
					{
						score += (double)index.GetTermScores()[term];
					}
				}
			}
			return score;
		}
	}

	#endregion
}
