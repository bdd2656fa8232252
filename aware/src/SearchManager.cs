/*
 * Acts as the single shared manager of search engines and of the named streams that group them.
 * Instance builds it once, opens the update store and reads the stream layout. Refresh then
 * reloads that store, checks availability and queues numbered full and delta updates. If no
 * engines are loaded yet it applies them at once; otherwise it hands performUpdate to the
 * registered update handler. performUpdate applies the queue, reloads the engines or only the
 * streams, and passes a report of the differences to the network state. RunQueries, ResolveNames
 * and the name accessors read the maps that reloadStreams fills. Data is guarded by dataSyncRoot
 * and handler lists by eventSyncRoot.
 */
using com.renbeNor.aware.domain;
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using com.renbeNor.aware.ifSearchEng;

/// <summary>
/// Holds the available search engines and the streams that group them.  Queries are run
/// and engine updates are applied through this class.
/// </summary>
public partial class SearchManager
{
    #region Fields

    // This manager is a singleton.  This is the single instance of this manager.
    private static SearchManager instance = null;
    /// <summary>
    /// Guards the creation of instance in the Instance getter, so concurrent first calls build only
    /// one manager.
    /// </summary>
    private static object creationSyncRoot = new object();

    /* These objects are used for synchronization purposes.  Threads calling methods or properties will
     * get exclusive access to data in this manager until they release the lock.
     */
    private object eventSyncRoot = new object();
    /// <summary>
    /// Held around reads and changes of the stream maps, the engine list and the update queues;
    /// Monitor locks are reentrant, so ResolveNames can call ContainsGroup, which takes the lock
    /// again on the same thread.
    /// </summary>
    private object dataSyncRoot = new object();

    // A listing of the names of all the streams, used for populating droplists.
    private System.Collections.IList listOfAllStreams;

    // Each entry's key is the stream name, and the entry is an ArrayList of engine names.
    // There can be more than one engine per stream.
    private System.Collections.Hashtable streamsToShelfRoomEngineNames;

    // This holds a mapping from engine name to display name.
    private System.Collections.Hashtable enginesToDisplayNames;

    /// <summary>
    /// Stays null until performUpdate loads engines through setEngines; while null, findEngine
    /// finds nothing, ResolveNames returns an empty list and pruneStreams empties every stream.
    /// </summary>
    private SearchEngineList searchEngines = null;

    // The stream that is marked as the default one in the configuration file.
    private string defaultStreamName = null;

    /// <summary>
    /// The store used by Refresh, Save and the update steps; it is assigned only in openConfig.
    /// </summary>
    private ConfigStore config = null;
    /// <summary>
    /// Created by Instance and reused by openConfig; it stays null when that first creation failed,
    /// and openConfig then tries again.
    /// </summary>
    private ConfigStore loadedConfig = null;
    /// <summary>
    /// Rebuilt by every reloadStreams call from the configuration file's name and version, so
    /// checkAvailable and checkUpdates see the version that was last read.
    /// </summary>
    private ChangeTracker changeTracker = null;

    /// <summary>
    /// Numbers 0 to n-1 of the pending full updates counted by config; checkUpdates fills the list
    /// and applyUpdates drains it.
    /// </summary>
    private System.Collections.ArrayList shelfRoomUpdateList = new System.Collections.ArrayList();
    /// <summary>
    /// The same kind of number list for the delta updates counted by changeTracker.
    /// </summary>
    private System.Collections.ArrayList onTheFlyUpdateList = new System.Collections.ArrayList();

    // The version attribute of the configuration file, if any.
    private string configVersion = null;

    /// <summary>
    /// Replaced as a whole through the out parameter of config.LoadEngines whenever engines are
    /// loaded.
    /// </summary>
    System.Collections.Hashtable modelParameter = new System.Collections.Hashtable();

    /// <summary>
    /// Called after engines or streams were reloaded successfully.
    /// </summary>
    private CompletedCallback completedHandler;
    /// <summary>
    /// Status and update handlers are changed and invoked under eventSyncRoot.
    /// </summary>
    protected StatusCallback statusHandler;
    protected UpdateCallback updateHandler;

    #endregion //Fields

    #region Constructors

    /// <summary>
    /// Private, so Instance is the only way to get a manager; the maps start empty until
    /// reloadStreams fills them.
    /// </summary>
    private SearchManager() {
        // These hashtables will store our streams and engines to which they map
        streamsToShelfRoomEngineNames = new System.Collections.Hashtable();
        // These will store our display names
        enginesToDisplayNames = new System.Collections.Hashtable();
        // This is for listing all of the streams, used for the droplists.
        listOfAllStreams = new ArrayList();
    }
    #endregion //Constructors

    #region Public Methods

    /// <summary>
    /// The single instance of this manager.  It is created on first access.
    /// </summary>
    public static SearchManager Instance
    {
        get
        {
            // Captured inside the lock and thrown at the end, so the instance is kept even when
            // opening the update store failed: only that first access throws, and later ones
            // return the same manager with loadedConfig still null.
            Exception failure;
            lock (creationSyncRoot)
            {
                failure = null;
                if (instance == null)
                {
                    instance = new SearchManager();
                    try
                    {
                        instance.loadedConfig = new ConfigStore(AwareEnvironment.UpdateDir);
                    }
                    catch (Exception e)
                    {
                        // A CriticalException is passed on unchanged, while any other failure is
                        // replaced by a CategorizedException built around the update directory.
                        if (e is CriticalException)
                        {
                            failure = e;
                        }
                        else
                        {
                            failure = new CategorizedException(string.Concat(
                                StringDecoder.Decode("Unable to open the configuration at "),
                                AwareEnvironment.UpdateDir,
                                StringDecoder.Decode(".")));
                        }
                        instance.loadedConfig = null;
                    }
                    // Runs even after a failure because it also creates changeTracker, which
                    // checkAvailable needs. With no engines loaded yet, pruneStreams drops every
                    // display name and so every stream, and the streams stay empty until the first
                    // update loads engines.
                    instance.reloadStreams();
                }
                if (failure != null)
                {
                    throw failure;
                }
                return instance;
            }
        }
    }

    /// <summary>
    /// Returns the display names of the engines of a stream.
    /// </summary>
    /// <param name="streamName">stream name</param>
    /// <returns>the display names of the engines in the stream, null if there is no such stream.</returns>
    public System.Collections.IList GetGroupMembers(string streamName)
    {
        ValidationException.RequireNonNull(new object[] { streamName });
        System.Collections.IList returnList;
        lock (dataSyncRoot)
        {
            returnList = null;
            // A stream's value is its ArrayList of engine names; a missing stream gives null, and
            // the method then returns null rather than an empty list.
            System.Collections.IList indexList =
                (System.Collections.IList) streamsToShelfRoomEngineNames[streamName];
            if (indexList != null)
            {
                returnList = new System.Collections.ArrayList();
                foreach (string indexEngineName in indexList)
                {
                    // Engine names are mapped one to one and in stream order: a stream holding
                    // [e1, e2] yields [display name of e1, display name of e2], with null for an
                    // engine that has no display name.
                    returnList.Add(enginesToDisplayNames[indexEngineName]);
                }
            }
        }
        return returnList;
    }

    /// <summary>
    /// Resolves stream names and engine names to the names of the engines they stand for.
    /// </summary>
    /// <param name="names">arrayList of stream or engine names</param>
    /// <returns>the engine names without duplicates.</returns>
    public System.Collections.ArrayList ResolveNames(System.Collections.ArrayList names)
    {
        ValidationException.RequireNonNull(new object[] { names });
        ValidationException.RequireElementsOfType(names, typeof(string));

        System.Collections.ArrayList returnVal = new System.Collections.ArrayList();
        lock (dataSyncRoot)
        {
            // Nothing resolves while no engines are loaded, so the result is empty in that case.
            if ((searchEngines != null) && (names.Count > 0))
            {
                // temp list may hold duplicates
                System.Collections.ArrayList tempHolder = new System.Collections.ArrayList();
                foreach (string name in names)
                {
                    // A name that is both a stream and an engine is treated as a stream, and names
                    // that match neither are ignored without error.
                    if (ContainsGroup(name))
                    {
                        tempHolder.AddRange((System.Collections.ArrayList)streamsToShelfRoomEngineNames[name]);
                    }
                    else if (enginesToDisplayNames.ContainsKey(name))
                    {
                        tempHolder.Add(name);
                    }
                }

                // Removes duplicates and keeps first-seen order: names [S, e1], with stream S
                // holding [e1, e2], give tempHolder [e1, e2, e1] and the result [e1, e2].
                foreach (string name in tempHolder)
                {
                    if (!returnVal.Contains(name))
                    {
                        returnVal.Add(name);
                    }
                }
            }
        }
        return returnVal;
    }

    /// <summary>
    /// Loads the configuration and checks for updates.  Performs the first update directly,
    /// later updates are offered through the error handler.
    /// </summary>
    public void Refresh()
    {
        bool updatesAvailable;
        bool accessible;

        lock (dataSyncRoot)
        {
            // Updates queued by an earlier Refresh are discarded, so only what checkUpdates finds
            // now can be applied.
            shelfRoomUpdateList.Clear();
            onTheFlyUpdateList.Clear();

            try
            {
                // May throw when the store cannot be created or loaded; the finally block still
                // reports Idle before the exception leaves.
                openConfig();

                updatesAvailable = false;
                accessible = false;

                if (checkAvailable())
                {
                    // accessible stays false when the store or the tracker is unavailable, which
                    // sends that case to the warning branch below.
                    updatesAvailable = checkUpdates(out accessible);
                }

                // On the first load, updates are applied without asking the handler; performUpdate
                // then loads the engines even if no update was queued.
                if (searchEngines == null)
                {
                    performUpdate();
                }
                else if (accessible)
                {
                    // With engines loaded, the update handler decides when to apply; without a
                    // handler, the queued numbers stay in place until the next Refresh clears
                    // them.
                    if (updatesAvailable)
                    {
                        raiseUpdatesAvailable();
                    }
                }
                else
                {
                    TraceLogger.GetInstance().LogWarning(StringDecoder.Decode("No updates available. ") + DateTime.Now.ToString());
                }
            }
            finally
            {
                // Idle is reported last on every path, including when an earlier step throws.
                raiseStatus(StatusEventArgs.EngineStatus.Idle);
            }
        }
    }

    /// <summary>
    /// Saves the current configuration.
    /// </summary>
    public void Save()
    {
        // config is assigned only in openConfig, so this needs Refresh to have run at least once.
        config.Save();
    }

    /// <summary>
    /// Determines if a stream of the given name exists.
    /// </summary>
    public bool ContainsGroup(string streamName)
    {
        bool retVal;
        lock (dataSyncRoot)
        {
            retVal = streamsToShelfRoomEngineNames.ContainsKey(streamName);
        }
        return retVal;
    }

    /// <summary>
    /// Submits every query to each of the named engines.
    /// </summary>
    /// <param name="queries">the queries to run</param>
    /// <param name="engineNames">the names of the engines to search</param>
    /// <returns>one synchronized hashtable per query, mapping each engine to its results.</returns>
    public System.Collections.ArrayList RunQueries(System.Collections.ICollection queries, System.Collections.ArrayList engineNames)
    {
        ValidationException.RequireNonNull(new object[] { queries, engineNames });
        ValidationException.RequireElementsOfType(new System.Collections.ArrayList(queries), typeof(AnchoredQuery));
        ValidationException.RequireElementsOfType(engineNames, typeof(string));

        System.Collections.ArrayList selectedEngines = new System.Collections.ArrayList();
        System.Collections.ArrayList results;
        // Queries run while dataSyncRoot is held, so a refresh or update waits until they finish
        // and the engines cannot change during a run.
        lock (dataSyncRoot)
        {
            // Each name must match a loaded engine exactly; the first unknown name aborts the call
            // before any query runs.
            foreach (string engineName in engineNames)
            {
                ISearchEngine engine = findEngine(engineName);
                if (engine == null)
                {
                    throw new ValidationException(StringDecoder.Decode("Unknown search engine: ") + engineName);
                }
                selectedEngines.Add(engine);
            }
            // Reached only when engineNames is empty, since each name either adds an engine or
            // throws.
            if (selectedEngines.Count == 0)
            {
                throw new CategorizedException(StringDecoder.Decode("No search engines were selected."));
            }

            results = new System.Collections.ArrayList();
            // Results follow the enumeration order of queries: entry k holds the per-engine
            // results of the k-th query.
            foreach (AnchoredQuery query in queries)
            {
                System.Collections.Hashtable queryResults = runQuery(query, selectedEngines);
                // Wrapped in a synchronized Hashtable so callers can share the per-query tables
                // between threads.
                if (!queryResults.IsSynchronized)
                {
                    queryResults = System.Collections.Hashtable.Synchronized(queryResults);
                }
                results.Add(queryResults);
            }
        }
        return results;
    }

    /// <summary>
    /// A copy of the parameters delivered with the last engine load.
    /// </summary>
    public System.Collections.Hashtable ModelParameters
    {
        get
        {
            lock (dataSyncRoot)
            {
                // A shallow copy made under the lock, so callers cannot alter the stored table.
                return new System.Collections.Hashtable(modelParameter);
            }
        }
    }

    /// <summary>
    /// The name of the stream marked as default in the configuration file.
    /// </summary>
    public string DefaultStreamName
    {
        get
        {
            // Read without the lock; reloadStreams sets or clears the value.
            return defaultStreamName;
        }
    }

    /// <summary>
    /// A copy of the names of all streams.
    /// </summary>
    public System.Collections.IList StreamNames
    {
        get
        {
            lock (dataSyncRoot)
            {
                return new System.Collections.ArrayList(listOfAllStreams);
            }
        }
    }

    /// <summary>
    /// Returns a copy of the mapping from engine name to display name.
    /// </summary>
    public System.Collections.Hashtable GetDisplayNames()
    {
        lock (dataSyncRoot)
        {
            return new System.Collections.Hashtable(enginesToDisplayNames);
        }
    }

    /// <summary>
    /// completedHandler is changed under a lock on the manager object, not under eventSyncRoot;
    /// performUpdate and setEngines call it while holding only dataSyncRoot.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddCompletedHandler(CompletedCallback callback)
    {
        completedHandler += callback;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveCompletedHandler(CompletedCallback callback)
    {
        completedHandler -= callback;
    }

    public void AddStatusHandler(StatusCallback callback)
    {
        lock (eventSyncRoot)
        {
            statusHandler += callback;
        }
    }

    public void RemoveStatusHandler(StatusCallback callback)
    {
        lock (eventSyncRoot)
        {
            statusHandler -= callback;
        }
    }

    /// <summary>
    /// Registers the handler that is asked to perform available updates.  Only one may be registered.
    /// </summary>
    public void AddUpdateHandler(UpdateCallback callback)
    {
        // Registering a second handler while one is present throws; once RemoveUpdateHandler has
        // removed the only one, a new one may be added.
        if (updateHandler != null && updateHandler.GetInvocationList().Length > 0)
        {
            throw new ValidationException(StringDecoder.Decode("Only one error handler may be registered."));
        }
        lock (eventSyncRoot)
        {
            updateHandler += callback;
        }
    }

    public void RemoveUpdateHandler(UpdateCallback callback)
    {
        lock (eventSyncRoot)
        {
            updateHandler -= callback;
        }
    }
    #endregion //Public Methods

    #region Private Methods

    private ISearchEngine findEngine(string engineName)
    {
        if (searchEngines == null)
        {
            return null;
        }
        // Searches linearly with exact, case-sensitive name comparison and returns the first
        // match.
        SearchEngineList.SearchEngineEnumerator enumerator = searchEngines.CreateEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                ISearchEngine engine = enumerator.Current();
                if (engineName.Equals(engine.Name))
                {
                    return engine;
                }
            }
        }
        finally
        {
            // The enumerator is disposed when it supports IDisposable, also when a match returns
            // early from inside the loop.
            IDisposable disposable = enumerator as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
        return null;
    }

    /// <summary>
    /// Reads the streams and display names from the configuration file.
    /// </summary>
    /// <returns>whether the file was read successfully</returns>
    private bool reloadStreams()
    {
        // Clearing first means a failed read leaves no streams or display names, rather than a mix
        // of old and new.
        enginesToDisplayNames.Clear();
        streamsToShelfRoomEngineNames.Clear();
        listOfAllStreams.Clear();
        defaultStreamName = null;
        bool retVal = true;
        string configFilePath = AwareEnvironment.SearchSourcesFile;
        try
        {
            try
            {
                // Reading the file also fills the stream map and listOfAllStreams through
                // readStreamGroups.
                System.Collections.ArrayList entries = readConfigFile(configFilePath);
                foreach (DisplayEntry entry in entries)
                {
                    enginesToDisplayNames[entry.Name] = entry.DisplayName;
                }
                // Must follow the display-name loop, because pruneStreams treats the names in
                // enginesToDisplayNames as the known engines.
                pruneStreams();
            }
            catch (Exception)
            {
                // Any failure while reading or pruning forgets the version and makes the method
                // return false instead of throwing.
                configVersion = null;
                retVal = false;
            }
        }
        finally
        {
            // Runs whether or not the read succeeded. It keys the tracker by the file name without
            // its directory and passes the version that was read, or a fixed fallback when it is
            // unknown.
            System.Collections.Hashtable versions = new System.Collections.Hashtable();
            versions.Add(System.IO.Path.GetFileName(configFilePath),
                configVersion == null ? StringDecoder.Decode("0") : configVersion);
            changeTracker = new ChangeTracker(versions, AwareEnvironment.UpdateDir);
        }
        return retVal;
    }

    private void addToStream(string streamName, string engineName)
    {
        // Duplicate engine names are kept, so an engine added twice is listed twice;
        // listOfAllStreams is not touched here, because readStreamGroups adds the stream name
        // there.
        if (ContainsGroup(streamName))
        {
            ((System.Collections.ArrayList)streamsToShelfRoomEngineNames[streamName]).Add(engineName);
            return;
        }
        System.Collections.ArrayList engineNames = new System.Collections.ArrayList();
        engineNames.Add(engineName);
        streamsToShelfRoomEngineNames.Add(streamName, engineNames);
    }

    private void removeFromStream(string streamName, string engineName)
    {
        if (ContainsGroup(streamName))
        {
            System.Collections.ArrayList engineNames = (System.Collections.ArrayList)streamsToShelfRoomEngineNames[streamName];
            // ArrayList.Remove drops only the first occurrence of the name.
            engineNames.Remove(engineName);
            // Dropping an emptied stream keeps every stream in the map non-empty, which
            // appendChangedStreams relies on when it reads the last engine.
            if (engineNames.Count == 0)
            {
                // a stream without engines is dropped
                streamsToShelfRoomEngineNames.Remove(streamName);
                listOfAllStreams.Remove(streamName);
            }
        }
        else
        {
            throw new ValidationException(StringDecoder.Decode("Unknown stream name."));
        }
    }

    private System.Collections.Hashtable runQuery(AnchoredQuery query, System.Collections.ArrayList engines)
    {
        ValidationException.RequireNonNull(new object[] { query, engines });
        if (engines.Count == 0)
        {
            throw new ValidationException(StringDecoder.Decode("No search engines were given."));
        }
        System.Collections.Hashtable results = new System.Collections.Hashtable();
        // Engines are queried one after another on the calling thread; an engine given twice is
        // queried twice, and its later result replaces the earlier one under the same key.
        foreach (ISearchEngine engine in engines)
        {
            results[engine] = engine.SubmitQuery(query.GetQuery());
        }
        if (results.Count == 0)
        {
            throw new CategorizedException(StringDecoder.Decode("No search results were returned."));
        }
        return results;
    }

    /// <summary>
    /// Reads the configuration file.
    /// </summary>
    /// <param name="configFN">The path to the configuration file.</param>
    /// <returns>the engine entries with their display names</returns>
    private System.Collections.ArrayList readConfigFile(string configFN)
    {
        System.Collections.ArrayList entries = null;
        XmlDocument document = new XmlDocument();
        // Without a resolver, the document does not fetch external DTDs or entities while loading.
        document.XmlResolver = null;
        document.Load(configFN);
        XmlNodeReader reader = new XmlNodeReader(document);
        // Moves past the declaration and comments to the root element, whose name must match or
        // the file is rejected.
        reader.MoveToContent();
        if (reader.Name.Equals(StringDecoder.Decode("\t?;(92\t5/(9?)")))
        {
            // Null when the attribute is absent; reloadStreams passes this value on to the
            // ChangeTracker.
            configVersion = reader.GetAttribute(StringDecoder.Decode(",?()354"));
            reader.Read();
            // Each pass either reads a known section, steps into an element named like the root,
            // or skips an element with its whole subtree; the section readers leave the reader on
            // the node after their section.
            while (!reader.EOF)
            {
                if (reader.Name.Equals(StringDecoder.Decode("\t?;(92\u001F4=34?)")))
                {
                    // A later section of this kind replaces the entries read before; with no such
                    // section, the method returns null.
                    entries = readEngineEntries(reader);
                }
                else if (reader.Name.Equals(StringDecoder.Decode("\t?;(92\u001D(5/*34=)")))
                {
                    readStreamGroups(reader);
                }
                else if (reader.Name.Equals(StringDecoder.Decode("\t?;(92\t5/(9?)")))
                {
                    reader.Read();
                }
                else
                {
                    reader.Skip();
                }
            }
        }
        else
        {
            throw new CategorizedException(StringDecoder.Decode("The configuration file is not valid."));
        }
        return entries;
    }

    private System.Collections.ArrayList readEngineEntries(XmlNodeReader reader)
    {
        System.Collections.ArrayList entries = new System.Collections.ArrayList();
        // Steps from the section's start element to its first child.
        reader.Read();
        // This relies on XmlDocument dropping insignificant whitespace by default, so entry
        // elements follow each other directly and the first node with another name ends the loop.
        while (reader.Name.Equals(StringDecoder.Decode("?4=34?")))
        {
            // The two attributes become the engine name and the display name, and a missing
            // attribute gives null.
            DisplayEntry entry = new DisplayEntry(
                reader.GetAttribute(StringDecoder.Decode("4;7?")),
                reader.GetAttribute(StringDecoder.Decode(">3)*6;#\u0014;7?")));
            entries.Add(entry);
            reader.Read();
        }
        // Consumes the node that ended the loop, normally the section's end tag.
        reader.Read();
        return entries;
    }

    private void readStreamGroups(XmlNodeReader reader)
    {
        reader.Read();
        while (reader.Name.Equals(StringDecoder.Decode("=(5/*34=")))
        {
            System.Collections.ArrayList entries;
            // The attributes are read while the reader is still on the group element, before
            // readEngineEntries moves it into the children.
            string streamName = reader.GetAttribute(StringDecoder.Decode("4;7?"));
            string defaultFlag = reader.GetAttribute(StringDecoder.Decode(">?<;/6."));
            // The name is listed even if the group holds no entries, but addToStream creates a map
            // entry only for an engine, so such a stream appears in StreamNames but not in the
            // map.
            listOfAllStreams.Add(streamName);
            entries = readEngineEntries(reader);
            for (int i = 0; i < entries.Count; i++)
            {
                addToStream(streamName, ((DisplayEntry)entries[i]).Name);
            }
            // A null flag is skipped; if several groups carry the matching flag, the last one read
            // becomes the default.
            if (defaultFlag != null && defaultFlag.Equals(StringDecoder.Decode("#?)")))
            {
                defaultStreamName = streamName;
            }
        }
        reader.Read();
    }

    /// <summary>
    /// Drops display names of engines that are not loaded and removes those engines from the streams.
    /// </summary>
    private void pruneStreams()
    {
        if (searchEngines != null)
        {
            // Keys are copied first because removing from a Hashtable while enumerating it throws.
            System.Collections.ArrayList engineNames = new System.Collections.ArrayList(enginesToDisplayNames.Keys);
            foreach (string engineName in engineNames)
            {
                if (!searchEngines.HasEngine(engineName))
                {
                    enginesToDisplayNames.Remove(engineName);
                }
            }
        }
        else
        {
            // Without loaded engines no engine counts as known, so the step below empties and
            // removes every stream.
            enginesToDisplayNames.Clear();
        }

        System.Collections.ArrayList knownEngines = new System.Collections.ArrayList(enginesToDisplayNames.Keys);
        System.Collections.ArrayList streamNames = new System.Collections.ArrayList(streamsToShelfRoomEngineNames.Keys);
        foreach (string streamName in streamNames)
        {
            // Unknown engines are collected before removal because removeFromStream changes the
            // list being enumerated. For example, stream S with [a, b] and only a loaded keeps
            // [a]; with neither loaded, S leaves both the map and listOfAllStreams.
            System.Collections.ArrayList unknownEngines = new System.Collections.ArrayList();
            foreach (string engineName in (System.Collections.ArrayList)streamsToShelfRoomEngineNames[streamName])
            {
                if (!knownEngines.Contains(engineName))
                {
                    unknownEngines.Add(engineName);
                }
            }
            foreach (string engineName in unknownEngines)
            {
                removeFromStream(streamName, engineName);
            }
        }
    }

    private void raiseStatus(StatusEventArgs.EngineStatus status)
    {
        // Handlers run while eventSyncRoot is held, and when called from Refresh or performUpdate
        // also while dataSyncRoot is held.
        lock (eventSyncRoot)
        {
            if (statusHandler != null)
            {
                statusHandler(new StatusEventArgs(status));
            }
        }
    }

    private void raiseUpdatesAvailable()
    {
        lock (eventSyncRoot)
        {
            if (updateHandler != null)
            {
                // The handler receives performUpdate as its callback and decides whether and when
                // to call it; performUpdate takes dataSyncRoot itself, so it can be called later
                // from another thread.
                updateHandler(new UpdateEventArgs(new ItemCallback(this.performUpdate)));
            }
        }
    }

    /// <summary>
    /// Applies the pending updates, reloads engines or streams and reports what changed.
    /// </summary>
    private void performUpdate()
    {
        bool full;
        bool delta;
        bool retVal;
        System.Collections.Hashtable oldStreams;
        System.Collections.Hashtable oldDisplayNames;

        lock (dataSyncRoot)
        {
            // Applying first settles whether a full or delta update succeeded, and that chooses
            // the reload path below.
            retVal = applyUpdates(out full, out delta);
            oldStreams = null;
            oldDisplayNames = null;
            if (full || delta)
            {
                // The snapshots are shallow copies, but the reload refills the cleared maps with
                // new engine lists instead of changing the old ones, so the snapshots keep the
                // pre-update layout.
                oldStreams = new System.Collections.Hashtable(streamsToShelfRoomEngineNames);
                oldDisplayNames = new System.Collections.Hashtable(enginesToDisplayNames);
            }

            // A full update, or having no engines at all, reloads every engine and the model
            // parameters and then the streams through setEngines; a delta alone rereads only the
            // stream file. Either branch replaces the result of applyUpdates with the reload
            // result.
            if (full || searchEngines == null)
            {
                retVal = setEngines(config.LoadEngines(out modelParameter));
            }
            else if (delta)
            {
                retVal = reloadStreams();
                if (retVal && completedHandler != null)
                {
                    completedHandler();
                }
            }

            // Only in this case are the snapshots non-null, which reportChanges requires.
            if (full || delta)
            {
                reportChanges(oldStreams, oldDisplayNames);
            }

            // Thrown after reporting, so listeners still learn of the changes from updates that
            // did apply.
            if (!retVal)
            {
                throw new CategorizedException(StringDecoder.Decode("The update failed."));
            }
        }
    }

    private void openConfig()
    {
        raiseStatus(StatusEventArgs.EngineStatus.LoadingConfiguration);
        // Recreates the store when Instance could not, and reloads it on every call.
        if (loadedConfig == null)
        {
            loadedConfig = new ConfigStore(AwareEnvironment.UpdateDir);
        }
        config = loadedConfig;
        config.Load();
    }

    private bool checkAvailable()
    {
        raiseStatus(StatusEventArgs.EngineStatus.CheckingAvailability);
        // Both the store and changeTracker, which reloadStreams builds, must be available.
        bool available = config.IsAvailable() && changeTracker.IsAvailable();
        if (!available)
        {
            raiseStatus(StatusEventArgs.EngineStatus.Unavailable);
        }
        return available;
    }

    /// <summary>
    /// Determines if updates are available and queues them.
    /// </summary>
    /// <param name="accessible">out parameter of whether the update information could be read</param>
    /// <returns>whether there are full or delta updates.</returns>
    private bool checkUpdates(out bool accessible)
    {
        raiseStatus(StatusEventArgs.EngineStatus.CheckingForUpdates);
        bool updatesAvailable = false;
        int numDeltaUpdates = 0;
        // The tracker is asked only when the store's information was accessible, so accessible
        // ends up false if either source fails.
        int numFullUpdates = config.GetNumUpdates(out accessible);
        if (accessible)
        {
            numDeltaUpdates = changeTracker.GetNumUpdates(out accessible);
        }
        if (!accessible)
        {
            TraceLogger.GetInstance().LogWarning(StringDecoder.Decode("Error accessing engines!  Failed to update?"));
            raiseStatus(StatusEventArgs.EngineStatus.UpdateCheckFailed);
        }
        else
        {
            // Queues the numbers 0 to n-1: for example, 2 full and 1 delta update give
            // shelfRoomUpdateList [0, 1] and onTheFlyUpdateList [0].
            for (int i = 0; i < numFullUpdates; i++)
            {
                shelfRoomUpdateList.Add(i);
            }

            for (int i = 0; i < numDeltaUpdates; i++)
            {
                onTheFlyUpdateList.Add(i);
            }

            updatesAvailable = ((shelfRoomUpdateList.Count > 0) || (onTheFlyUpdateList.Count > 0));

            if (!updatesAvailable)
            {
                raiseStatus(StatusEventArgs.EngineStatus.NoUpdates);
            }
            else
            {
                raiseStatus(StatusEventArgs.EngineStatus.UpdatesAvailable);
            }
        }
        return updatesAvailable;
    }

    /// <summary>
    /// Applies the queued full and delta updates.
    /// </summary>
    /// <param name="full">out parameter of whether there were successful full updates</param>
    /// <param name="delta">out parameter of whether there were successful delta updates</param>
    /// <returns>whether all updates succeeded</returns>
    private bool applyUpdates(out bool full, out bool delta)
    {
        // Counts are taken before draining because the lists shrink inside the loops.
        int numSrUpdates = shelfRoomUpdateList.Count;
        int numOtfUpdates = onTheFlyUpdateList.Count;
        bool updatesCompleted = true;
        full = false;
        delta = false;

        if ((numSrUpdates > 0) || (numOtfUpdates > 0))
        {
            raiseStatus(StatusEventArgs.EngineStatus.Updating);
            for (int i = 0; i < numSrUpdates; i++)
            {
                // Removes the boxed value i, not position i, so each queued number is removed once
                // whatever its place in the list.
                shelfRoomUpdateList.Remove(i);
                // Every queued update is attempted, even after one fails; full becomes true if at
                // least one succeeded, while a single failure makes the result false.
                if (config.ApplyUpdate(i))
                {
                    full = true;
                }
                else
                {
                    updatesCompleted = false;
                }
            }
            for (int i = 0; i < numOtfUpdates; i++)
            {
                onTheFlyUpdateList.Remove(i);
                if (changeTracker.ApplyUpdate(i))
                {
                    delta = true;
                }
                else
                {
                    updatesCompleted = false;
                }
            }
            if (full || searchEngines == null)
            {
                // Commit runs only after a successful full update or before the first engine load,
                // and because of && it is skipped once any update has failed. For example, two
                // full updates where the second fails leave full true but make no commit.
                updatesCompleted = updatesCompleted && config.Commit();
            }
            if (!updatesCompleted)
            {
                raiseStatus(StatusEventArgs.EngineStatus.UpdateFailed);
            }
        }
        return updatesCompleted;
    }

    private bool setEngines(SearchEngineList engines)
    {
        // Assigned before reloadStreams because pruneStreams checks display names against this
        // list.
        searchEngines = engines;
        bool retVal = reloadStreams();
        if (retVal && completedHandler != null)
        {
            completedHandler();
        }
        return retVal;
    }

    /// <summary>
    /// Compares the engines and streams with those before the update and reports the differences.
    /// </summary>
    private void reportChanges(System.Collections.Hashtable oldStreams, System.Collections.Hashtable oldDisplayNames)
    {
        ValidationException.RequireNonNull(new object[] { oldStreams, oldDisplayNames });
        StringBuilder report = new StringBuilder();
        report.Append(StringDecoder.Decode("The search configuration has changed."));
        bool changed = false;
        System.Collections.ArrayList names = new System.Collections.ArrayList();
        int count;

        // engines that were added
        foreach (string engineName in enginesToDisplayNames.Keys)
        {
            // An engine counts as added when the old display-name table has no value for it.
            if (oldDisplayNames[engineName] == null)
            {
                names.Add(enginesToDisplayNames[engineName]);
            }
        }
        count = names.Count;
        if (count > 0)
        {
            report.Append(StringDecoder.Decode("zzzz"));
            report.Append(StringDecoder.Decode("Added engines:"));
            report.Append(StringDecoder.Decode("zzzz"));
            report.Append(StringDecoder.Decode("zzzz"));
            // Joins the names with a separator and appends the last one alone, which count > 0
            // makes valid; names is cleared after each section so the next comparison starts
            // empty.
            for (int i = 0; i < count - 1; i++)
            {
                report.Append(names[i]);
                report.Append(StringDecoder.Decode("vz"));
            }
            report.Append(names[count - 1]);
            names.Clear();
            report.Append(StringDecoder.Decode("WP"));
            changed = true;
        }

        // engines that were removed
        foreach (string engineName in oldDisplayNames.Keys)
        {
            // An engine counts as removed when the current table has no value for it; the stream
            // sections below compare keys in the same way.
            if (enginesToDisplayNames[engineName] == null)
            {
                names.Add(oldDisplayNames[engineName]);
            }
        }
        count = names.Count;
        if (count > 0)
        {
            report.Append(StringDecoder.Decode("zzzz"));
            report.Append(StringDecoder.Decode("Removed engines:"));
            report.Append(StringDecoder.Decode("zzzz"));
            report.Append(StringDecoder.Decode("zzzz"));
            for (int i = 0; i < count - 1; i++)
            {
                report.Append(names[i]);
                report.Append(StringDecoder.Decode("vz"));
            }
            report.Append(names[count - 1]);
            report.Append(StringDecoder.Decode("WP"));
            names.Clear();
            changed = true;
        }

        // streams that were added
        foreach (string streamName in streamsToShelfRoomEngineNames.Keys)
        {
            if (oldStreams[streamName] == null)
            {
                names.Add(streamName);
            }
        }
        count = names.Count;
        if (count > 0)
        {
            report.Append(StringDecoder.Decode("zzzz"));
            report.Append(StringDecoder.Decode("Added streams:"));
            report.Append(StringDecoder.Decode("zzzz"));
            report.Append(StringDecoder.Decode("zzzz"));
            for (int i = 0; i < count - 1; i++)
            {
                report.Append(names[i]);
                report.Append(StringDecoder.Decode("vz"));
            }
            report.Append(names[count - 1]);
            report.Append(StringDecoder.Decode("WP"));
            names.Clear();
            changed = true;
        }

        // streams that were removed
        foreach (string streamName in oldStreams.Keys)
        {
            if (streamsToShelfRoomEngineNames[streamName] == null)
            {
                names.Add(streamName);
            }
        }
        count = names.Count;
        if (count > 0)
        {
            report.Append(StringDecoder.Decode("zzzz"));
            report.Append(StringDecoder.Decode("Removed streams:"));
            report.Append(StringDecoder.Decode("zzzz"));
            report.Append(StringDecoder.Decode("zzzz"));
            for (int i = 0; i < count - 1; i++)
            {
                report.Append(names[i]);
                report.Append(StringDecoder.Decode("vz"));
            }
            report.Append(names[count - 1]);
            report.Append(StringDecoder.Decode("WP"));
            names.Clear();
            changed = true;
        }

        // appendChangedStreams is called first so the || cannot skip it once an earlier section
        // has already set changed.
        changed = appendChangedStreams(oldStreams, ref report) || changed;
        if (changed)
        {
            // The report goes to the network state's Notify only when at least one section was
            // written.
            ConnectionState.GetInstance().GetNetworkState().Notify(report.ToString());
        }
    }

    private bool appendChangedStreams(System.Collections.Hashtable oldStreams, ref StringBuilder report)
    {
        bool appended = false;
        foreach (string streamName in oldStreams.Keys)
        {
            // Only streams present both before and after are compared; added and removed streams
            // are reported by the caller.
            if (streamsToShelfRoomEngineNames[streamName] != null)
            {
                System.Collections.ArrayList oldEngines = (System.Collections.ArrayList)oldStreams[streamName];
                System.Collections.ArrayList newEngines = (System.Collections.ArrayList)streamsToShelfRoomEngineNames[streamName];
                // Streams differ when their engine counts differ or an old engine is missing from
                // the new list; order does not matter, so [a, b] and [b, a] count as unchanged.
                bool differs = oldEngines.Count != newEngines.Count;
                if (!differs)
                {
                    foreach (string engineName in oldEngines)
                    {
                        if (!newEngines.Contains(engineName))
                        {
                            differs = true;
                            break;
                        }
                    }
                }
                if (differs)
                {
                    // The heading is written before the first changed stream, and each later
                    // stream is preceded by a separator instead.
                    if (!appended)
                    {
                        report.Append(StringDecoder.Decode("zzzz"));
                        report.Append(StringDecoder.Decode("Changed streams:"));
                        report.Append(StringDecoder.Decode("zzzz"));
                        report.Append(StringDecoder.Decode("zzzz"));
                        appended = true;
                    }
                    else
                    {
                        report.Append(StringDecoder.Decode("WP"));
                        report.Append(StringDecoder.Decode("zzzz"));
                        report.Append(StringDecoder.Decode("zzzz"));
                    }
                    report.Append(streamName);
                    report.Append(StringDecoder.Decode("zgz"));
                    // newEngines is never empty, because removeFromStream drops emptied streams
                    // and addToStream creates each list with one engine, so index last is valid.
                    int last = newEngines.Count - 1;
                    for (int i = 0; i < last; i++)
                    {
                        report.Append(newEngines[i]);
                        report.Append(StringDecoder.Decode("vz"));
                    }
                    report.Append(newEngines[last]);
                }
            }
        }
        return appended;
    }

    #endregion //Private Methods

    #region Nested Types

    /// <summary>
    /// Pairs an engine name with its display name as read from the configuration file.
    /// </summary>
    private struct DisplayEntry
    {
        public string Name;
        public string DisplayName;

        public DisplayEntry(string name, string displayName)
        {
            this.Name = name;
            this.DisplayName = displayName;
        }
    }

    public partial class StatusEventArgs : System.EventArgs
    {
        public EngineStatus Status
        {
            get
            {
                return status;
            }
        }
    }

    public class UpdateEventArgs : System.EventArgs
    {
        /// <summary>
        /// The action the update handler calls to apply the queued updates; raiseUpdatesAvailable
        /// passes performUpdate here.
        /// </summary>
        private ItemCallback callback;

        public UpdateEventArgs(ItemCallback callback)
        {
            ValidationException.RequireNonNull(new object[] { callback });
            this.callback = callback;
        }

        public ItemCallback Callback
        {
            get
            {
                return callback;
            }
        }
    }

    public delegate void CompletedCallback();
    public delegate void StatusCallback(StatusEventArgs args);
    public delegate void UpdateCallback(UpdateEventArgs args);
    /// <summary>
    /// The parameterless action that update handlers receive through UpdateEventArgs.
    /// </summary>
    public delegate void ItemCallback();

    #endregion //Nested Types
}
