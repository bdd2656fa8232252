/*
 * Exposes one shared service that answers questions about documents and folders and turns edits
 * such as rename, rating, ignore-site, remove, move and add-from-URI into commands recorded in
 * CommandHistory. Most public methods pack their arguments into an object array and pass a
 * matching private delegate to the inherited Invoke, which runs the corresponding Internal method
 * and returns its result. UIDs are resolved through IdentifiedObject and, for container-like
 * entities, mapped to a document folder by FindFolder. Batch edits go through ExecuteCommands,
 * which groups per-folder commands under collection signals and appends term-index rebalancing.
 * Change notifications flow from domain handlers into SignalChange, which calls the subscriber
 * delegates that eventInvoker holds under each document or folder UID.
 */
using com.renbeNor.aware.domainFacade;
using com.renbeNor.aware.collections;
using com.renbeNor.aware.domain;
public partial class DocumentService : SynchronizeInvokeBase
{
    /// <summary>
    /// Lazily created single instance; GetInstance is the only place that assigns it, and the
    /// constructor is private.
    /// </summary>
    private static DocumentService instance = null;
    /// <summary>
    /// Lock object for GetInstance; every call takes this lock, not just the first, so two threads
    /// cannot each create an instance.
    /// </summary>
    private static object syncRoot = new object();
    /// <summary>
    /// Subscriber registry keyed by document or folder UID; each entry exposes a combined Delegate
    /// and the SenderUID passed as the first handler argument, and the indexer yields null for a
    /// UID with no subscribers, which SignalChange and the unsubscribe path both rely on.
    /// </summary>
    private EventBridge eventInvoker;
    
    private DocumentService()
    {
        this.eventInvoker = new EventBridge();
    }
    
    /// <summary>
    /// Returns the shared service, creating it on the first call; the nested command classes reach
    /// eventInvoker and SignalChange through this instance.
    /// </summary>
    public static DocumentService GetInstance()
    {
        lock (syncRoot)
        {
            if ((DocumentService.instance == null))
            {
                DocumentService.instance = new DocumentService();
            }
            return DocumentService.instance;
        }
    }
    
    private bool DocumentExistsInternal(ulong uid)
    {
        // FindFolder is asked with required set to false, so a UID that maps to no folder yields
        // false instead of the ValidationException that GetFolder raises.
        return !(DocumentService.FindFolder(uid, false) == null);
    }
    
    public bool DocumentExists(ulong uid)
    {
        // The pattern repeats across the public methods: a private delegate bound to the Internal
        // method, an argument array in parameter order, and a cast of Invoke's object result back
        // to the declared return type.
        DocumentService.HasDocumentDelegate method = new DocumentService.HasDocumentDelegate(this.DocumentExistsInternal);
        object[] args = new object[1];
        args[0] = uid;
        return (bool)this.Invoke(method, args);
    }
    
    /// <summary>
    /// Subscribes changeDelegate to a folder and to each document it currently holds, then returns
    /// facade wrappers for those documents. The uid must resolve to a DocumentFolder, since the
    /// object is cast directly. Document entries are registered with the folder's UID as sender, so
    /// a handler fired for any document still receives the folder UID as its first argument.
    /// </summary>
    private System.Collections.IList GetDocumentsInternal(ulong uid, DocumentService.DocumentChangedDelegate changeDelegate)
    {
        DocumentFolder folder = (DocumentFolder)IdentifiedObject.GetByUid(uid);
        // Removing the handler before adding it keeps one registration per folder when
        // GetDocuments is called again for the same folder, because delegates bound to the same
        // target and method compare equal.
        folder.RemoveChangeHandler(new DocumentFolder.ResultHandler(this.OnFolderDocumentAdded));
        folder.AddChangeHandler(new DocumentFolder.ResultHandler(this.OnFolderDocumentAdded));
        // Same remove-then-add idea on the subscriber side: calling twice with the same
        // changeDelegate leaves it in the folder's entry once.
        this.eventInvoker.RemoveDelegate(folder.UID, changeDelegate);
        this.eventInvoker.AddDelegate(folder.UID, folder.UID, changeDelegate);
        System.Collections.IList documents = new System.Collections.ArrayList();
        System.Collections.IEnumerator enumerator = folder.Documents.GetEnumerator();
        while (enumerator.MoveNext())
        {
            Document2 document = (Document2)enumerator.Current;
            // Each document gets OnDocumentChanged attached at most once, and its eventInvoker
            // entry receives changeDelegate with folder.UID as the sender.
            document.RemoveChangedHandler(new Document2.DocumentChangedHandler(this.OnDocumentChanged));
            document.AddChangedHandler(new Document2.DocumentChangedHandler(this.OnDocumentChanged));
            this.eventInvoker.RemoveDelegate(document.UID, changeDelegate);
            this.eventInvoker.AddDelegate(document.UID, folder.UID, changeDelegate);
            documents.Add(new com.renbeNor.aware.domainFacade.FacadeDocument(document));
        }
        return documents;
    }
    
    public System.Collections.IList GetDocuments(ulong uid, DocumentService.DocumentChangedDelegate changeDelegate)
    {
        DocumentService.SubscribeAndGetDocumentsDelegate method = new DocumentService.SubscribeAndGetDocumentsDelegate(this.GetDocumentsInternal);
        object[] args = new object[2];
        args[0] = uid;
        args[1] = changeDelegate;
        return (System.Collections.IList)this.Invoke(method, args);
    }
    
    /// <summary>
    /// Reverses what GetDocumentsInternal set up for changeDelegate: the delegate is dropped from
    /// the folder's entry and from each current document's entry. Domain handlers are detached only
    /// when an entry has no delegates left, so other subscribers of the same folder or document
    /// keep receiving events. The RequireNonNull guard on changeDelegate runs before any lookup.
    /// </summary>
    private void SubscribeToDocumentInternal(ulong uid, DocumentService.DocumentChangedDelegate changeDelegate)
    {
        Document2 document;
        ValidationException.RequireNonNull(new object[] { changeDelegate });
        DocumentFolder folder = (DocumentFolder)IdentifiedObject.GetByUid(uid);
        this.eventInvoker.RemoveDelegate(uid, changeDelegate);
        // A null entry means no subscriber remains for the folder, so the folder-level handler is
        // no longer needed.
        if ((this.eventInvoker[uid] == null))
        {
            folder.RemoveChangeHandler(new DocumentFolder.ResultHandler(this.OnFolderDocumentAdded));
        }
        System.Collections.IEnumerator enumerator = folder.Documents.GetEnumerator();
        while (enumerator.MoveNext())
        {
            document = (Document2)enumerator.Current;
            this.eventInvoker.RemoveDelegate(document.UID, changeDelegate);
            // Example: with two listeners on one document and one leaving, the entry stays
            // non-null and OnDocumentChanged remains attached for the other.
            if ((this.eventInvoker[document.UID] == null))
            {
                document.RemoveChangedHandler(new Document2.DocumentChangedHandler(this.OnDocumentChanged));
            }
        }
    }
    
    public void SubscribeToDocument(ulong uid, DocumentService.DocumentChangedDelegate changeDelegate)
    {
        DocumentService.SubscribeDelegate method = new DocumentService.SubscribeDelegate(this.SubscribeToDocumentInternal);
        object[] args = new object[2];
        args[0] = uid;
        args[1] = changeDelegate;
        this.Invoke(method, args);
    }
    
    /// <summary>
    /// The title change is recorded as a DocumentTitleField command in CommandHistory rather than
    /// written to the document directly; GetDocument throws ValidationException when docRefId is
    /// not a Document2.
    /// </summary>
    private void RenameDocumentInternal(ushort context, ulong docRefId, string newTitle)
    {
        Document2 document = this.GetDocument(docRefId);
        CommandHistory.Instance().Record(new Document2.DocumentTitleField(document, newTitle, null), StringDecoder.Decode("Cr91AQ0="));
    }
    
    public void RenameDocument(ushort context, ulong docRefId, string newTitle)
    {
        DocumentService.RenameDocumentDelegate method = new DocumentService.RenameDocumentDelegate(this.RenameDocumentInternal);
        object[] args = new object[3];
        args[0] = context;
        args[1] = docRefId;
        args[2] = newTitle;
        this.Invoke(method, args);
    }
    
    /// <summary>
    /// Gives false for any UID that does not resolve to a Document2 instead of throwing; otherwise
    /// the answer comes from IsInCollection.
    /// </summary>
    private bool CheckDocumentInternal(ulong docRefId)
    {
        bool result = false;
        IdentifiedObject entity = IdentifiedObject.GetByUid(docRefId);
        if ((entity is Document2))
        {
            Document2 document = (Document2)entity;
            result = document.IsInCollection();
        }
        return result;
    }
    
    public bool CheckDocument(ulong docRefId)
    {
        DocumentService.CheckDocumentDelegate method = new DocumentService.CheckDocumentDelegate(this.CheckDocumentInternal);
        object[] args = new object[1];
        args[0] = docRefId;
        return (bool)this.Invoke(method, args);
    }
    
    /// <summary>
    /// Runs Document2.ValidateTitle directly on the calling thread instead of going through Invoke;
    /// message carries whatever text the validator sets.
    /// </summary>
    public bool TryResolveLocation(string value, out string message)
    {
        return Document2.ValidateTitle(value, out message);
    }
    
    /// <summary>
    /// Both UIDs are checked: GetDocument throws when docRefUid is not a Document2, and the branch
    /// below throws when colUid is not a DocumentFolder; only then is membership tested with
    /// Documents.Contains.
    /// </summary>
    private bool ContainsDocumentInternal(ulong docRefUid, ulong colUid)
    {
        Document2 document = this.GetDocument(docRefUid);
        IdentifiedObject entity = IdentifiedObject.GetByUid(colUid);
        if ((entity is DocumentFolder))
        {
        }
        else
        {
            throw new ValidationException(StringDecoder.Decode("xJKSuavTdMXBj6jWFNB+RsLYBJGs4Boq8saetTEX7OM={jRE300hT5aI=}"));
        }
        DocumentFolder folder = (DocumentFolder)entity;
        return folder.Documents.Contains(document);
    }
    
    public bool ContainsDocument(ulong docRefUid, ulong colUid)
    {
        DocumentService.ContainsDocumentDelegate method = new DocumentService.ContainsDocumentDelegate(this.ContainsDocumentInternal);
        object[] args = new object[2];
        args[0] = docRefUid;
        args[1] = colUid;
        return (bool)this.Invoke(method, args);
    }
    
    /// <summary>
    /// Wraps the single UID in a list so single and batch rating changes share SetRatingsInternal.
    /// </summary>
    public void SetRating(ushort context, ulong docRefId, int newRating)
    {
        System.Collections.ArrayList docRefIds = new System.Collections.ArrayList();
        docRefIds.Add(docRefId);
        this.SetRatings(context, docRefIds, newRating);
    }
    
    public void SetRatings(ushort context, System.Collections.ArrayList docRefIds, int newRating)
    {
        DocumentService.SetRatingDelegate method = new DocumentService.SetRatingDelegate(this.SetRatingsInternal);
        object[] args = new object[3];
        args[0] = context;
        args[1] = docRefIds;
        args[2] = newRating;
        this.Invoke(method, args);
    }
    
    /// <summary>
    /// Builds one RatingCommand per document whose rating, converted to the facade scale, differs
    /// from newRating. Example: for UIDs 5 and 6, where 5 already has facade rating 3 and newRating
    /// is 3, only 6 gets a command. When nothing differs, nothing is recorded, which also keeps
    /// ExecuteCommands from receiving an empty list and throwing.
    /// </summary>
    private void SetRatingsInternal(ushort context, System.Collections.ArrayList docRefIds, int newRating)
    {
        Document2 document;
        object[] documentArgs;
        string description;
        ValidationException.RequireNonNull(new object[] { docRefIds });
        System.Collections.ArrayList changes = new System.Collections.ArrayList();
        System.Collections.IEnumerator enumerator = docRefIds.GetEnumerator();
        while (enumerator.MoveNext())
        {
            // The as cast turns a UID that is not a Document2 into null, which the RequireNonNull
            // check on documentArgs then guards against.
            document = IdentifiedObject.GetByUid((ulong)enumerator.Current) as Document2;
            documentArgs = new object[1];
            documentArgs[0] = document;
            ValidationException.RequireNonNull(documentArgs);
            if ((com.renbeNor.aware.domainFacade.FacadeDocument.ToFacadeDocumentRating(document.Rating) != newRating))
            {
                changes.Add(new DocumentService.RatingCommand((ulong)enumerator.Current, newRating));
            }
        }
        if ((changes.Count > 0))
        {
            description = this.GetRatingDescription(newRating);
            this.ExecuteCommands(context, changes, StringDecoder.Decode("DNDOc0CP1/kEZ+s78wpPUQ=="), description);
        }
    }
    
    public void SetIgnoreSite(ushort context, ulong docRefId, bool ignoreSite)
    {
        System.Collections.ArrayList docRefIds = new System.Collections.ArrayList();
        docRefIds.Add(docRefId);
        this.SetIgnoreSites(context, docRefIds, ignoreSite);
    }
    
    public void SetIgnoreSites(ushort context, System.Collections.ArrayList docRefIds, bool ignoreSite)
    {
        DocumentService.IgnoreSiteDelegate method = new DocumentService.IgnoreSiteDelegate(this.SetIgnoreSitesInternal);
        object[] args = new object[3];
        args[0] = context;
        args[1] = docRefIds;
        args[2] = ignoreSite;
        this.Invoke(method, args);
    }
    
    /// <summary>
    /// Records one composite command that sets the ignore-site flag on each document. When a
    /// document sits in the result set of a SearchQuery, the same composite also detaches it from
    /// that query's term store, wrapped so the document's subscribers get begin and end signals.
    /// The composite is recorded even for an empty list, and its description depends only on
    /// ignoreSite.
    /// </summary>
    private void SetIgnoreSitesInternal(ushort context, System.Collections.ArrayList docRefIds, bool ignoreSite)
    {
        Document2 document;
        DocumentFolder folder;
        IdentifiedObject parent;
        DocumentFolder termFolder;
        ValidationException.RequireNonNull(new object[] { docRefIds });
        CompositeCommand command = new CompositeCommand(StringDecoder.Decode("DNDOc0CP1/kEZ+s78wpPUQ=="), null);
        System.Collections.IEnumerator enumerator = docRefIds.GetEnumerator();
        while (enumerator.MoveNext())
        {
            document = this.GetDocument((ulong)enumerator.Current);
            // GetFolder on the parent UID returns the parent folder itself when that parent is a
            // DocumentFolder; the folder's own parent decides the search-result case below.
            folder = DocumentService.GetFolder(document.ParentUID());
            command.Add(new Document2.IgnoreSiteField(document, ignoreSite, command.Log()));
            parent = IdentifiedObject.GetByUid(folder.ParentUID());
            // Both tests are needed: the parent must be a SearchQuery, and this folder must be
            // that query's result set rather than its term store.
            if (((parent is SearchQuery) 
                        && (((SearchQuery)parent).GetResultSet().UID == folder.UID)))
            {
                termFolder = ((SearchQuery)parent).GetTermStore();
                // command.Log() is passed to each child so all parts log under the one composite.
                command.Add(new DocumentService.DocumentSignalCommand(document, new DocumentFolder.DetachDocumentCommand(termFolder, document, command.Log()), command.Log()));
            }
        }
        string description = null;
        if (ignoreSite)
        {
            description = StringDecoder.Decode("TpHrUQrNEqkytTpWn+5sAw==");
        }
        else
        {
            description = StringDecoder.Decode("ZbZLRW+PQuk=");
        }
        // Unlike ExecuteCommands, this call to Record passes no context.
        CommandHistory.Instance().Record(command, description);
    }
    
    /// <summary>
    /// Wraps each UID in a RemoveDocumentCommand and runs them as one batch.
    /// RemoveDocumentCommand's constructor throws for a UID that is not a Document2 or has no
    /// DocumentFolder parent, which stops the whole batch before anything is recorded. An empty
    /// list makes ExecuteCommands throw.
    /// </summary>
    private void RemoveDocumentsInternal(ushort context, System.Collections.ArrayList docUids, bool keepSearchResult)
    {
        ValidationException.RequireNonNull(new object[] { docUids });
        System.Collections.ArrayList changes = new System.Collections.ArrayList();
        System.Collections.IEnumerator enumerator = docUids.GetEnumerator();
        while (enumerator.MoveNext())
        {
            changes.Add(new DocumentService.RemoveDocumentCommand((ulong)enumerator.Current, keepSearchResult));
        }
        this.ExecuteCommands(context, changes, StringDecoder.Decode("tAyz2lpjxxg50xeAatPXLA=="), StringDecoder.Decode("81GX29ChfqQ="));
    }
    
    public void RemoveDocuments(ushort context, System.Collections.ArrayList docUids, bool keepSearchResult)
    {
        DocumentService.RemoveDocumentsDelegate method = new DocumentService.RemoveDocumentsDelegate(this.RemoveDocumentsInternal);
        object[] args = new object[3];
        args[0] = context;
        args[1] = docUids;
        args[2] = keepSearchResult;
        this.Invoke(method, args);
    }
    
    /// <summary>
    /// Turns each DocumentChange into its command through DocumentChangeCommand.Create and runs
    /// them as one batch; uriFiles supplies the downloaded file for each add location, so each add
    /// in changes needs an UploadedFile there.
    /// </summary>
    private void ApplyChangesInternal(ushort context, System.Collections.IList changes, System.Collections.IDictionary uriFiles)
    {
        System.Collections.IList commands = new System.Collections.ArrayList(changes.Count);
        System.Collections.IEnumerator enumerator = changes.GetEnumerator();
        while (enumerator.MoveNext())
        {
            commands.Add(DocumentService.DocumentChangeCommand.Create((DocumentService.DocumentChange)enumerator.Current, uriFiles));
        }
        this.ExecuteCommands(context, commands, StringDecoder.Decode("tAyz2lpjxxg50xeAatPXLA=="), StringDecoder.Decode("81GX29ChfqQ="));
    }
    
    /// <summary>
    /// Downloads first, on the calling thread and outside Invoke, then applies only the changes
    /// that can proceed and reports the failed locations afterwards. Example: a rating change plus
    /// two adds, one of whose URIs fails, applies the rating change and one add as a single batch,
    /// then throws FailedUrisException listing the failed URI. Remove and rating changes need no
    /// download, so they always pass the filter.
    /// </summary>
    public void ApplyChanges(ushort context, System.Collections.IList changes)
    {
        // Gathers only the locations of add changes; this list feeds DownloadUris, which requires
        // each element to be a Uri.
        System.Collections.IList uris = new System.Collections.ArrayList();
        System.Collections.IEnumerator enumerator = changes.GetEnumerator();
        while (enumerator.MoveNext())
        {
            DocumentService.DocumentChange change = (DocumentService.DocumentChange)enumerator.Current;
            if ((change is DocumentService.AddDocumentChange))
            {
                DocumentService.AddDocumentChange addChange = (DocumentService.AddDocumentChange)change;
                uris.Add(addChange.Location);
            }
        }
        // The result maps each location to an UploadedFile, or to null when DownloadJob could not
        // fetch it.
        System.Collections.IDictionary uriFiles = this.DownloadUris(uris);
        // the documents that could not be fetched are left out and reported once the rest are added
        System.Collections.ArrayList failed = new System.Collections.ArrayList();
        System.Collections.ArrayList fetched = new System.Collections.ArrayList();
        foreach (DocumentService.DocumentChange change in changes)
        {
            // A null entry marks a failed download; that change is dropped and its location
            // remembered.
            if ((change is DocumentService.AddDocumentChange) && (uriFiles[((DocumentService.AddDocumentChange)change).Location] == null))
            {
                failed.Add(((DocumentService.AddDocumentChange)change).Location);
            }
            else
            {
                fetched.Add(change);
            }
        }
        DocumentService.ApplyChangesDelegate method = new DocumentService.ApplyChangesDelegate(this.ApplyChangesInternal);
        object[] args = new object[3];
        args[0] = context;
        args[1] = fetched;
        args[2] = uriFiles;
        // Skipping Invoke when nothing is left matters because ExecuteCommands throws on an empty
        // list.
        if ((fetched.Count > 0))
        {
            this.Invoke(method, args);
        }
        // Thrown only after the successful changes are applied, so a failed URI does not discard
        // the adds that did download.
        if ((failed.Count > 0))
        {
            throw new FailedUrisException(failed);
        }
    }
    
    /// <summary>
    /// Builds a MoveDocumentCommand per UID, all aimed at the folder that targetNodeUID maps to
    /// through GetFolder, and runs them as one batch; these commands are not groupable, so they go
    /// directly into the top-level composite.
    /// </summary>
    private void MoveDocumentsInternal(ushort context, System.Collections.ArrayList docUIDs, ulong targetNodeUID)
    {
        ValidationException.RequireNonNull(new object[] { docUIDs });
        System.Collections.ArrayList changes = new System.Collections.ArrayList();
        System.Collections.IEnumerator enumerator = docUIDs.GetEnumerator();
        while (enumerator.MoveNext())
        {
            changes.Add(new DocumentService.MoveDocumentCommand((ulong)enumerator.Current, targetNodeUID));
        }
        this.ExecuteCommands(context, changes, StringDecoder.Decode("tAyz2lpjxxg50xeAatPXLA=="), StringDecoder.Decode("81GX29ChfqQ="));
    }
    
    public void MoveDocuments(ushort context, System.Collections.ArrayList docUIDs, ulong targetNodeUID)
    {
        DocumentService.MoveDocumentsDelegate method = new DocumentService.MoveDocumentsDelegate(this.MoveDocumentsInternal);
        object[] args = new object[3];
        args[0] = context;
        args[1] = docUIDs;
        args[2] = targetNodeUID;
        this.Invoke(method, args);
    }
    
    /// <summary>
    /// Walks from a result folder to its parent SearchQuery and returns the UID of that query's
    /// term store; the direct casts require resultsUid to be a DocumentFolder whose parent is a
    /// SearchQuery.
    /// </summary>
    private ulong FindSearchResultsUidInternal(ulong resultsUid)
    {
        DocumentFolder folder = (DocumentFolder)IdentifiedObject.GetByUid(resultsUid);
        SearchQuery query = (SearchQuery)IdentifiedObject.GetByUid(folder.ParentUID());
        return query.GetTermStore().UID;
    }
    
    public ulong FindSearchResultsUid(ulong resultsUid)
    {
        DocumentService.GetResultsUidDelegate method = new DocumentService.GetResultsUidDelegate(this.FindSearchResultsUidInternal);
        object[] args = new object[1];
        args[0] = resultsUid;
        return (ulong)this.Invoke(method, args);
    }
    
    /// <summary>
    /// Counts only the documents in the query's result set; term-store documents flagged as search
    /// results are not included, unlike in FindSearchResultDocumentsInternal.
    /// </summary>
    private int CountDocumentsInternal(ulong searchUid)
    {
        SearchQuery query = IdentifiedObject.GetByUid(searchUid) as SearchQuery;
        if ((query == null))
        {
            throw new ValidationException(StringDecoder.Decode("aDjUfG3DC3twUCkhK5weFQ=="));
        }
        return query.GetResultSet().Documents.Count;
    }
    
    public int CountDocuments(ulong searchUid)
    {
        DocumentService.CountDocumentsDelegate method = new DocumentService.CountDocumentsDelegate(this.CountDocumentsInternal);
        object[] args = new object[1];
        args[0] = searchUid;
        return (int)this.Invoke(method, args);
    }
    
    /// <summary>
    /// Returns the UID of the folder that FindFolder maps uid to, for example a SearchQuery's term
    /// store or a GlossaryFolder's term index; GetFolder throws when uid maps to no folder.
    /// </summary>
    private ulong FindDocumentUidInternal(ulong uid)
    {
        return DocumentService.GetFolder(uid).UID;
    }
    
    public ulong FindDocumentUid(ulong uid)
    {
        DocumentService.GetDocumentUidDelegate method = new DocumentService.GetDocumentUidDelegate(this.FindDocumentUidInternal);
        object[] args = new object[1];
        args[0] = uid;
        return (ulong)this.Invoke(method, args);
    }
    
    /// <summary>
    /// Accepts either a SearchQuery or the result-set folder of one, and returns the result set's
    /// UID in both cases. A DocumentFolder that is a query's term store, or any other type, leaves
    /// containerUid at 0 and leads to a ValidationException.
    /// </summary>
    private ulong GetContainerUidInternal(ulong uid)
    {
        ulong containerUid = 0;
        IdentifiedObject entity = IdentifiedObject.GetByUid(uid);
        if ((entity is SearchQuery))
        {
            containerUid = ((SearchQuery)entity).GetResultSet().UID;
        }
        else
        {
            if ((entity is DocumentFolder))
            {
                DocumentFolder folder = (DocumentFolder)entity;
                SearchQuery query = IdentifiedObject.GetByUid(folder.ParentUID()) as SearchQuery;
                if (((query != null) 
                            && (query.GetResultSet().UID == folder.UID)))
                {
                    containerUid = folder.UID;
                }
            }
        }
        // 0 serves as the not-found marker left by the branches above.
        if ((containerUid == 0))
        {
            throw new ValidationException(StringDecoder.Decode("GK7iQJLUS1Xe5QMosHeglqFiJxwNXQxakvV9te5XD9xWfuXwgqGBXtij6+fxIYfF"));
        }
        return containerUid;
    }
    
    public ulong GetContainerUid(ulong uid)
    {
        DocumentService.GetContainerUidDelegate method = new DocumentService.GetContainerUidDelegate(this.GetContainerUidInternal);
        object[] args = new object[1];
        args[0] = uid;
        return (ulong)this.Invoke(method, args);
    }
    
    /// <summary>
    /// Returns the parent UID of the folder that uid maps to, so for a SearchQuery it is the parent
    /// of that query's term store.
    /// </summary>
    private ulong FindOwnerUidInternal(ulong uid)
    {
        return DocumentService.GetFolder(uid).ParentUID();
    }
    
    public ulong FindOwnerUid(ulong uid)
    {
        DocumentService.GetOwnerUidDelegate method = new DocumentService.GetOwnerUidDelegate(this.FindOwnerUidInternal);
        object[] args = new object[1];
        args[0] = uid;
        return (ulong)this.Invoke(method, args);
    }
    
    /// <summary>
    /// Same listing as GetDocumentsInternal but without touching any subscriptions, and uid may be
    /// any entity that FindFolder can map to a folder.
    /// </summary>
    private System.Collections.ArrayList GetDocumentListInternal(ulong uid)
    {
        DocumentFolder folder = DocumentService.GetFolder(uid);
        System.Collections.ArrayList documents = new System.Collections.ArrayList();
        System.Collections.IEnumerator enumerator = folder.Documents.GetEnumerator();
        while (enumerator.MoveNext())
        {
            Document2 document = (Document2)enumerator.Current;
            documents.Add(new com.renbeNor.aware.domainFacade.FacadeDocument(document));
        }
        return documents;
    }
    
    public System.Collections.ArrayList GetDocumentList(ulong uid)
    {
        DocumentService.GetDocumentsDelegate method = new DocumentService.GetDocumentsDelegate(this.GetDocumentListInternal);
        object[] args = new object[1];
        args[0] = uid;
        return (System.Collections.ArrayList)this.Invoke(method, args);
    }
    
    /// <summary>
    /// Returns a query's search results from two places: each document in its result set, then
    /// those documents in its term store whose IsSearchResult is set. uid may name the query itself
    /// or a folder directly under it; anything else throws ValidationException.
    /// </summary>
    private System.Collections.ArrayList FindSearchResultDocumentsInternal(ulong uid)
    {
        IdentifiedObject entity = IdentifiedObject.GetByUid(uid);
        SearchQuery query = null;
        if ((entity is SearchQuery))
        {
            query = (SearchQuery)entity;
        }
        else
        {
            if ((entity is DocumentFolder))
            {
                query = IdentifiedObject.GetByUid(((DocumentFolder)entity).ParentUID()) as SearchQuery;
            }
        }
        if ((query == null))
        {
            throw new ValidationException(StringDecoder.Decode("AMfai2t35VlYoZH6xKW6FEUM/KKdX+3MCNJIRgN+gzY="));
        }
        System.Collections.ArrayList documents = new System.Collections.ArrayList();
        System.Collections.IEnumerator enumerator = query.GetResultSet().Documents.GetEnumerator();
        while (enumerator.MoveNext())
        {
            // Result-set members are cast to ResourceDocument, so that folder is expected to hold
            // only resource documents.
            ResourceDocument resource = (ResourceDocument)enumerator.Current;
            documents.Add(new com.renbeNor.aware.domainFacade.FacadeDocument(resource));
        }
        enumerator = query.GetTermStore().Documents.GetEnumerator();
        while (enumerator.MoveNext())
        {
            Document2 document = (Document2)enumerator.Current;
            if (document.IsSearchResult)
            {
                documents.Add(new com.renbeNor.aware.domainFacade.FacadeDocument(document));
            }
        }
        return documents;
    }
    
    public System.Collections.ArrayList FindSearchResultDocuments(ulong uid)
    {
        DocumentService.GetSearchResultsDelegate method = new DocumentService.GetSearchResultsDelegate(this.FindSearchResultDocumentsInternal);
        object[] args = new object[1];
        args[0] = uid;
        return (System.Collections.ArrayList)this.Invoke(method, args);
    }
    
    private string GetDocumentTitleInternal(ulong uid)
    {
        return this.GetDocument(uid).GetTitle();
    }
    
    public string GetDocumentTitle(ulong uid)
    {
        DocumentService.GetDocumentTitleDelegate method = new DocumentService.GetDocumentTitleDelegate(this.GetDocumentTitleInternal);
        object[] args = new object[1];
        args[0] = uid;
        return (string)this.Invoke(method, args);
    }
    
    /// <summary>
    /// The answer is whatever FileExists reports for the resolved document.
    /// </summary>
    private bool IsFlaggedInternal(ulong docUid)
    {
        return this.GetDocument(docUid).FileExists();
    }
    
    public bool IsFlagged(ulong docUid)
    {
        DocumentService.GetFlagDelegate method = new DocumentService.GetFlagDelegate(this.IsFlaggedInternal);
        object[] args = new object[1];
        args[0] = docUid;
        return (bool)this.Invoke(method, args);
    }
    
    public bool IsVisible(ulong docUid)
    {
        DocumentService.GetVisibilityDelegate method = new DocumentService.GetVisibilityDelegate(this.IsVisibleInternal);
        object[] args = new object[1];
        args[0] = docUid;
        return (bool)this.Invoke(method, args);
    }
    
    /// <summary>
    /// The result comes from TrySave on the resolved document.
    /// </summary>
    private bool IsVisibleInternal(ulong docUid)
    {
        bool result = true;
        Document2 document = this.GetDocument(docUid);
        result = document.TrySave();
        return result;
    }
    
    private System.Uri GetUriInternal(ulong uid)
    {
        return this.GetDocument(uid).GetFileLocation();
    }
    
    public System.Uri GetUri(ulong uid)
    {
        DocumentService.GetUriDelegate method = new DocumentService.GetUriDelegate(this.GetUriInternal);
        object[] args = new object[1];
        args[0] = uid;
        return (System.Uri)this.Invoke(method, args);
    }
    
    private com.renbeNor.aware.domainFacade.FacadeDocument GetFacadeInternal(ulong uid)
    {
        return new com.renbeNor.aware.domainFacade.FacadeDocument(this.GetDocument(uid));
    }
    
    public com.renbeNor.aware.domainFacade.FacadeDocument GetFacade(ulong uid)
    {
        DocumentService.GetFacadeDocumentDelegate method = new DocumentService.GetFacadeDocumentDelegate(this.GetFacadeInternal);
        object[] args = new object[1];
        args[0] = uid;
        return (com.renbeNor.aware.domainFacade.FacadeDocument)this.Invoke(method, args);
    }
    
    /// <summary>
    /// Builds a readable location for a document from the labels of its ancestors. Starting at the
    /// node above the document's folder, a GlossaryFolder yields just its own label. Otherwise the
    /// loop climbs until an AnnotatedDocument, prepending a separator and label for each node
    /// except SearchResultsStore and SearchGroup nodes, and finally prepends the
    /// AnnotatedDocument's label. Example: folder under node C, C under SearchGroup G, G under
    /// AnnotatedDocument A gives A's label, the separator, then C's label.
    /// </summary>
    private string GetDocumentPathInternal(ulong uid)
    {
        Document2 document = this.GetDocument(uid);
        DocumentFolder folder = (DocumentFolder)IdentifiedObject.GetByUid(document.ParentUID());
        DocumentItem node = (DocumentItem)IdentifiedObject.GetByUid(folder.ParentUID());
        System.Text.StringBuilder path = new System.Text.StringBuilder();
        if ((node is GlossaryFolder))
        {
            path.Insert(0, node.GetLabel());
        }
        else
        {
            // Insert at index 0 is used because the walk goes upward, so each higher label must
            // land in front of what is already built.
            while (!(node is AnnotatedDocument))
            {
                if ((!(node is SearchResultsStore) 
                        && !(node is SearchGroup)))
                {
                    path.Insert(0, (StringDecoder.Decode("3NxxZ7AKPFE=") + node.GetLabel()));
                }
                node = (DocumentItem)IdentifiedObject.GetByUid(node.ParentUID());
            }
            path.Insert(0, node.GetLabel());
        }
        return path.ToString();
    }
    
    public string GetDocumentPath(ulong uid)
    {
        DocumentService.GetPathDelegate method = new DocumentService.GetPathDelegate(this.GetDocumentPathInternal);
        object[] args = new object[1];
        args[0] = uid;
        return (string)this.Invoke(method, args);
    }
    
    /// <summary>
    /// Strict form of FindFolder that throws ValidationException when uid maps to no folder.
    /// </summary>
    private static DocumentFolder GetFolder(ulong uid)
    {
        return DocumentService.FindFolder(uid, true);
    }
    
    /// <summary>
    /// Maps a UID to the DocumentFolder that holds documents for that kind of entity: a
    /// ResourceFolder's document folder, a SearchQuery's term store, a DocumentFolder itself, the
    /// term store of an AnnotatedDocument's search group's child search, or a GlossaryFolder's term
    /// index. Other types give null; with required set that becomes a ValidationException naming
    /// the entity, otherwise null is returned.
    /// </summary>
    private static DocumentFolder FindFolder(ulong uid, bool required)
    {
        // required is passed on to FindByUid as well, so the lookup itself follows the same
        // strictness.
        IdentifiedObject entity = IdentifiedObject.FindByUid(uid, required);
        DocumentFolder folder = null;
        if ((entity is ResourceFolder))
        {
            folder = ((ResourceFolder)entity).GetDocumentFolder();
        }
        else
        {
            if ((entity is SearchQuery))
            {
                folder = ((SearchQuery)entity).GetTermStore();
            }
            else
            {
                if ((entity is DocumentFolder))
                {
                    folder = (DocumentFolder)entity;
                }
                else
                {
                    if ((entity is AnnotatedDocument))
                    {
                        folder = ((AnnotatedDocument)entity).GetSearchGroup().GetChildSearch().GetTermStore();
                    }
                    else
                    {
                        if ((entity is GlossaryFolder))
                        {
                            folder = ((GlossaryFolder)entity).GetTermIndex();
                        }
                    }
                }
            }
        }
        if ((folder == null))
        {
            if (required)
            {
                throw new ValidationException((StringDecoder.Decode("GQuvzjKwRNti5keFsRZVH3u69fuoi6l5fqayy+wtR8r8OCUnDfi2Fw==") 
                                + (entity + StringDecoder.Decode("neU+FKSIU1M="))));
            }
        }
        return folder;
    }
    
    /// <summary>
    /// Domain callback for an edit to one document; forwards it to the subscribers registered under
    /// that document's UID, and SignalChange returns at once when there are none.
    /// </summary>
    private void OnDocumentChanged(Document2 document, Document2.DocumentEventArgs e)
    {
        this.SignalChange(this.eventInvoker[document.UID], document, DocumentService.DocumentChangedEventArgs.ChangeKind.DocumentChanged);
    }
    
    /// <summary>
    /// Called when a subscribed folder gains a document: the new document gets OnDocumentChanged
    /// and inherits each of the folder's subscribers, keyed by the document UID with the folder UID
    /// as sender, matching what GetDocumentsInternal does for existing documents.
    /// </summary>
    private void OnFolderDocumentAdded(Document2 document, DocumentFolder folder, EventBridge.Presentation entry)
    {
        document.AddChangedHandler(new Document2.DocumentChangedHandler(this.OnDocumentChanged));
        // GetInvocationList splits the folder's combined delegate so each subscriber is added
        // individually and can later be removed on its own.
        System.Collections.IEnumerator enumerator = entry.Delegate.GetInvocationList().GetEnumerator();
        while (enumerator.MoveNext())
        {
            System.Delegate handler = (System.Delegate)enumerator.Current;
            this.eventInvoker.AddDelegate(document.UID, folder.UID, handler);
        }
    }
    
    /// <summary>
    /// Document form: the folder whose Count goes into the event is the document's parent.
    /// </summary>
    private void SignalChange(EventBridge.Presentation entry, Document2 document, DocumentService.DocumentChangedEventArgs.ChangeKind type)
    {
        ValidationException.RequireNonNull(new object[] { document });
        this.SignalChange(entry, document, document.ParentUID(), type);
    }
    
    /// <summary>
    /// Raises one event for a document or, with document null, for a whole folder. A null entry
    /// means nobody listens, and nothing is built. Otherwise the arguments carry a facade for the
    /// document or null, the change kind and the folder's current document count, and the entry's
    /// delegate is called with its SenderUID and those arguments, matching DocumentChangedDelegate.
    /// </summary>
    private void SignalChange(EventBridge.Presentation entry, Document2 document, ulong folderUid, DocumentService.DocumentChangedEventArgs.ChangeKind type)
    {
        if ((entry == null))
        {
            return;
        }
        // folderUid must resolve to a DocumentFolder, since the cast is direct.
        DocumentFolder folder = (DocumentFolder)IdentifiedObject.GetByUid(folderUid);
        com.renbeNor.aware.domainFacade.FacadeDocument facade = null;
        if ((document != null))
        {
            facade = new com.renbeNor.aware.domainFacade.FacadeDocument(document);
        }
        DocumentService.DocumentChangedEventArgs args = new DocumentService.DocumentChangedEventArgs(facade, type, folder.Count);
        System.Delegate handler = entry.Delegate;
        object[] handlerArgs = new object[2];
        handlerArgs[0] = entry.SenderUID;
        handlerArgs[1] = args;
        EventBridge.Invoke(handler, handlerArgs);
    }
    
    /// <summary>
    /// Resolves a UID that must be a Document2 and throws ValidationException otherwise; most
    /// document operations here go through it.
    /// </summary>
    private Document2 GetDocument(ulong uid)
    {
        IdentifiedObject entity = IdentifiedObject.GetByUid(uid);
        if ((entity is Document2))
        {
        }
        else
        {
            throw new ValidationException(StringDecoder.Decode("MvhQfESiWdRhDEGGK3RFQ7QhblUNXrkMSY6TJcqaccI="));
        }
        return (Document2)entity;
    }
    
    /// <summary>
    /// Combines a list of DocumentChangeCommand objects into one recorded composite. Groupable
    /// commands are collected per Uid, which is the UID of the command's folder, and each group is
    /// added wrapped in a CollectionSignalCommand; other commands go straight into the composite in
    /// list order. After them, one RebalanceTermsCommand is added for each distinct TermIndex seen.
    /// Throws ValidationException when changes is empty.
    /// </summary>
    private void ExecuteCommands(ushort context, System.Collections.IList changes, string commandName, string description)
    {
        DocumentService.DocumentChangeCommand change;
        CompositeCommand group;
        TermIndex termIndex;
        CompositeCommand groupCommand;
        ValidationException.RequireNonNull(new object[] { changes });
        if ((changes.Count == 0))
        {
            throw new ValidationException(StringDecoder.Decode("Xckf0HST14YRYo+EYyyG2UHPnN1Si5xEqloZGaF2eUw="));
        }
        // Top-level composite; its Log() is handed to each child, including those placed inside
        // groups.
        CompositeCommand command = new CompositeCommand(commandName, null);
        // ButtonTracker serves here as a set of term indexes; the Contains check before Add keeps
        // each index once.
        ButtonTracker termIndexes = new ButtonTracker();
        // Maps a folder UID to the composite collecting that folder's groupable commands. Example:
        // three adds into folder 10 and one removal from folder 20 give two groups, each signalled
        // once as a collection change.
        System.Collections.Hashtable groups = new System.Collections.Hashtable();
        System.Collections.IEnumerator enumerator = changes.GetEnumerator();
        while (enumerator.MoveNext())
        {
            change = (DocumentService.DocumentChangeCommand)enumerator.Current;
            if (change.Groupable)
            {
                group = (CompositeCommand)groups[change.Uid];
                if ((group == null))
                {
                    group = new CompositeCommand(commandName, null);
                    groups[change.Uid] = group;
                }
                // GetCommand is called here, when the batch is assembled, not when the change
                // commands were constructed.
                group.Add(change.GetCommand(command.Log()));
            }
            else
            {
                command.Add(change.GetCommand(command.Log()));
            }
            // TermCollection is read from the folder's owner, so commands in the same folder share
            // one rebalance.
            termIndex = change.TermCollection;
            if (((termIndex != null) 
                        && (termIndexes.Contains(termIndex) == false)))
            {
                termIndexes.Add(termIndex);
            }
        }
        // Groups are appended after all non-groupable commands, in Hashtable order, which need not
        // match the order of the input list.
        System.Collections.IDictionaryEnumerator groupEnumerator = groups.GetEnumerator();
        while (groupEnumerator.MoveNext())
        {
            System.Collections.DictionaryEntry entry = (System.Collections.DictionaryEntry)groupEnumerator.Current;
            groupCommand = (CompositeCommand)entry.Value;
            command.Add(new DocumentService.CollectionSignalCommand((ulong)entry.Key, groupCommand, groupCommand.Log()));
        }
        // Rebalancing comes last, after each add, remove, rating or move in the batch.
        System.Collections.IEnumerator indexEnumerator = termIndexes.GetItems().GetEnumerator();
        while (indexEnumerator.MoveNext())
        {
            TermIndex index = (TermIndex)indexEnumerator.Current;
            command.Add(new TermIndex.RebalanceTermsCommand(index, command.Log()));
        }
        // context is only passed through to CommandHistory here.
        CommandHistory.Instance().Record(command, description, context);
    }
    
    /// <summary>
    /// Picks the undo description for a rating batch; ratings 2 and 3 share one text, and any value
    /// outside 1 to 4 gets string.Empty.
    /// </summary>
    private string GetRatingDescription(int rating)
    {
        switch (rating)
        {
            case 4:
                return StringDecoder.Decode("c3Vthsm83fCwfHurssOv/A==");
            case 1:
                return StringDecoder.Decode("ZbZLRW+PQuk=");
            case 2:
                return StringDecoder.Decode("Eu2Dlkm+PYMACUhiWCsmfA==");
            case 3:
                return StringDecoder.Decode("Eu2Dlkm+PYMACUhiWCsmfA==");
            default:
                return string.Empty;
        }
    }
    
    /// <summary>
    /// Finds the result set of the query that owns the document's folder, going from the document
    /// to its parent folder and then to that folder's parent as a SearchQuery. The null check
    /// covers the lookup yielding no object.
    /// </summary>
    private ulong GetResultSetUid(Document2 document)
    {
        DocumentFolder folder = (DocumentFolder)IdentifiedObject.GetByUid(document.ParentUID());
        SearchQuery query = (SearchQuery)IdentifiedObject.GetByUid(folder.ParentUID());
        if ((query == null))
        {
            throw new ValidationException(StringDecoder.Decode("aDjUfG3DC3twUCkhK5weFaedD8oLUurgYZjeRDg4MTg={jRE300hT5aI=}"));
        }
        return query.GetResultSet().UID;
    }
    
    /// <summary>
    /// Downloads each URI through a JobCoordinator that runs DownloadJob per element;
    /// RequireElementsOfType guards that each element is a Uri. ApplyChanges reads the returned
    /// dictionary by location and treats a null value as a failure.
    /// </summary>
    private System.Collections.IDictionary DownloadUris(System.Collections.IList uris)
    {
        ValidationException.RequireNonNull(new object[] { uris });
        ValidationException.RequireElementsOfType(uris, typeof(System.Uri));
        JobCoordinator coordinator = new JobCoordinator();
        return coordinator.RunJobs(0, new JobCoordinator.JobHandler(this.DownloadJob), uris);
    }
    
    /// <summary>
    /// Downloads one URI into AwareEnvironment.TempDir and returns an UploadedFile with the saved
    /// name and content type. A CriticalException that is a ValidationException or
    /// CategorizedException propagates; any other CriticalException is absorbed and leaves fileName
    /// null, so the result is null. Jobs that are not a Uri also give null.
    /// </summary>
    private object DownloadJob(object job)
    {
        if ((job is System.Uri))
        {
            string contentType = null;
            string fileName = null;
            try
            {
                fileName = DownloadHelper.DownloadResource((System.Uri)job, AwareEnvironment.TempDir, new CaseInsensitiveHashlist(), out contentType);
            }
            catch (CriticalException ex)
            {
                if (((ex is ValidationException) 
                            || (ex is CategorizedException)))
                {
                    throw;
                }
            }
            if ((fileName == null))
            {
                return null;
            }
            return new DocumentService.UploadedFile(fileName, contentType);
        }
        return null;
    }
    
    /// <summary>
    /// Base for the change descriptions a caller passes to ApplyChanges; Uid names the target of
    /// the change.
    /// </summary>
    public abstract class DocumentChange
    {
        private ulong uid;
        public DocumentChange(ulong uid)
        {
            this.uid = uid;
        }
        public ulong Uid
        {
            get
            {
                return this.uid;
            }
        }
    }
    
    /// <summary>
    /// Request to add the document at Location to the container at Uid, with a rating on the facade
    /// scale and a source string; ApplyChanges downloads Location before the add command is built.
    /// </summary>
    public class AddDocumentChange : DocumentService.DocumentChange
    {
        private int rating;
        private string source;
        private System.Uri location;
        public AddDocumentChange(ulong uid, System.Uri location, int rating, string source)
                : 
                base(uid)
        {
            this.location = location;
            this.source = source;
            this.rating = rating;
        }
        public System.Uri Location
        {
            get
            {
                return this.location;
            }
        }
        public int Rating
        {
            get
            {
                return this.rating;
            }
        }
        public string Source
        {
            get
            {
                return this.source;
            }
        }
    }
    
    /// <summary>
    /// Request to remove the document at Uid; Create turns it into a RemoveDocumentCommand with
    /// keepSearchResult false.
    /// </summary>
    public class RemoveDocumentChange : DocumentService.DocumentChange
    {
        public RemoveDocumentChange(ulong uid) : 
                base(uid)
        {
        }
    }
    
    /// <summary>
    /// Request to set the facade-scale rating of the document at Uid.
    /// </summary>
    public class RatingChange : DocumentService.DocumentChange
    {
        private int rating;
        public RatingChange(ulong uid, int rating)
                : 
                base(uid)
        {
            this.rating = rating;
        }
        public int Rating
        {
            get
            {
                return this.rating;
            }
        }
    }
    
    /// <summary>
    /// Base for the batch commands that ExecuteCommands assembles. The constructor resolves uid
    /// into entity and throws when nothing is found; subclasses then set document to the folder the
    /// command acts on. Uid and TermCollection both read that folder, so document must be set
    /// before ExecuteCommands uses them.
    /// </summary>
    private abstract class DocumentChangeCommand
    {
        /// <summary>
        /// Holds a DocumentFolder, not a document: the document's current folder, or for adds and
        /// moves the target folder.
        /// </summary>
        protected DocumentFolder document;
        protected IdentifiedObject entity;
        public abstract UndoableCommand GetCommand(UndoableCommand.LogBlock logInfo);
        protected DocumentChangeCommand(ulong uid)
        {
            IdentifiedObject found = IdentifiedObject.GetByUid(uid);
            this.entity = found;
            if ((found == null))
            {
                throw new ValidationException(StringDecoder.Decode("pq5UtGGSb7w6r5cjc3ro0UiEaIXBl7/WP+q6PLLc1GM={jRE300hT5aI=}"));
            }
        }
        /// <summary>
        /// Factory mapping a change description to its command. Add changes take their file from
        /// uriFiles by location, so uriFiles must hold an UploadedFile for each add location, which
        /// ApplyChanges ensures by filtering out failed downloads. Unknown change types throw
        /// ValidationException.
        /// </summary>
        public static DocumentService.DocumentChangeCommand Create(DocumentService.DocumentChange change, System.Collections.IDictionary uriFiles)
        {
            if ((change is DocumentService.AddDocumentChange))
            {
                DocumentService.AddDocumentChange addChange = (DocumentService.AddDocumentChange)change;
                DocumentService.UploadedFile file = (DocumentService.UploadedFile)uriFiles[addChange.Location];
                return new DocumentService.AddDocumentCommand(addChange.Uid, addChange.Location, addChange.Source, addChange.Rating, file.FileName, file.ContentType);
            }
            else
            {
                if ((change is DocumentService.RemoveDocumentChange))
                {
                    DocumentService.RemoveDocumentChange removeChange = (DocumentService.RemoveDocumentChange)change;
                    return new DocumentService.RemoveDocumentCommand(removeChange.Uid, false);
                }
                else
                {
                    if ((change is DocumentService.RatingChange))
                    {
                        DocumentService.RatingChange ratingChange = (DocumentService.RatingChange)change;
                        return new DocumentService.RatingCommand(ratingChange.Uid, ratingChange.Rating);
                    }
                    else
                    {
                        throw new ValidationException(StringDecoder.Decode("en4Kb/0lCD5DAjvno2/DueRvN0rauAuY+M41BZijo2E={jRE300hT5aI=}"));
                    }
                }
            }
        }
        /// <summary>
        /// The TermIndex of the folder's owner when that owner implements ITermCollectionHolder,
        /// otherwise null, in which case no rebalance is added for this command.
        /// </summary>
        public virtual TermIndex TermCollection
        {
            get
            {
                TermIndex result = null;
                IdentifiedObject owner = IdentifiedObject.GetByUid(this.document.ParentUID());
                if ((owner is ITermCollectionHolder))
                {
                    result = ((ITermCollectionHolder)owner).TermCollection;
                }
                return result;
            }
        }
        /// <summary>
        /// Groupable commands are collected per folder and signalled as one collection change; the
        /// base returns false.
        /// </summary>
        public virtual bool Groupable
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// This is the folder's UID, not the document's, and ExecuteCommands groups on it.
        /// </summary>
        public ulong Uid
        {
            get
            {
                return this.document.UID;
            }
        }
    }
    
    /// <summary>
    /// Adds a new document built from a downloaded file. The constructor already creates the
    /// Document2 under the target folder and calls TrySaveAs with the temp file, before anything is
    /// recorded; GetCommand then only attaches that existing document to the folder.
    /// </summary>
    private class AddDocumentCommand : DocumentService.DocumentChangeCommand
    {
        private Document2 newDocument;
        public AddDocumentCommand(ulong uid, System.Uri location, string source, int rating, string filename, string contentType) : 
                base(uid)
        {
            // entity is the container named by the change, and GetFolder maps it to the folder
            // that actually holds documents, for example a SearchQuery's term store.
            base.document = DocumentService.GetFolder(this.entity.UID);
            // The facade rating is converted to the domain scale here.
            this.newDocument = new Document2(this.document, location, source, com.renbeNor.aware.domainFacade.FacadeDocument.ToDomainRating(rating));
            this.newDocument.TrySaveAs(false, filename, contentType);
        }
        
        public override UndoableCommand GetCommand(UndoableCommand.LogBlock logInfo)
        {
            return new DocumentFolder.AddExistingDocumentCommand(this.document, this.newDocument, logInfo);
        }
        
        public override bool Groupable
        {
            get
            {
                return true;
            }
        }
    }
    
    /// <summary>
    /// Removes one document, choosing among three forms depending on whether it is a search result
    /// and where it sits. The constructor requires a Document2 whose parent is a DocumentFolder and
    /// throws ValidationException otherwise.
    /// </summary>
    private class RemoveDocumentCommand : DocumentService.DocumentChangeCommand
    {
        private bool keepSearchResult;
        public RemoveDocumentCommand(ulong uid, bool keepSearchResult) : 
                base(uid)
        {
            Document2 doc = this.entity as Document2;
            if (doc == null)
            {
                throw new ValidationException(StringDecoder.Decode("EQQYLOnUvQSBMb5UxX0llUdD8heqHqdEWNgpTQg21GI="));
            }
            base.document = (IdentifiedObject.GetByUid(doc.ParentUID()) as DocumentFolder);
            if ((base.document == null))
            {
                throw new ValidationException(StringDecoder.Decode("vG5wF3GQx/QCDASoF8/aBUdD8heqHqdEWNgpTQg21GI="));
            }
            this.keepSearchResult = keepSearchResult;
        }
        
        /// <summary>
        /// Plain documents, and search results that sit in the result set itself, are removed as
        /// children of their folder. A search result elsewhere is either reset and detached from
        /// the result folder when keepSearchResult is set, or handed to SearchResultCommand, which
        /// clears its search-result flag.
        /// </summary>
        public override UndoableCommand GetCommand(UndoableCommand.LogBlock logInfo)
        {
            DocumentItem item = this.document;
            Document2 doc = (Document2)this.entity;
            if ((doc.IsSearchResult == false))
            {
                return new DocumentItem.RemoveChildCommand(item, doc, logInfo);
            }
            // Reached only for search results; the folder's UID is compared with the result set of
            // the query above the document's folder.
            ulong resultSetUid = DocumentService.GetInstance().GetResultSetUid(doc);
            if ((item.UID == resultSetUid))
            {
                return new DocumentItem.RemoveChildCommand(item, doc, logInfo);
            }
            else
            {
                ResourceDocument resource = (ResourceDocument)doc;
                // Keeping the result: the composite detaches it from the result folder, resets its
                // rating to Unrated and clears IgnoreSite, all wrapped so the document's
                // subscribers get begin and end signals.
                if (this.keepSearchResult)
                {
                    CompositeCommand command = new CompositeCommand(StringDecoder.Decode("DNDOc0CP1/kEZ+s78wpPUQ=="), logInfo);
                    DocumentFolder resultFolder = (DocumentFolder)IdentifiedObject.GetByUid(resultSetUid);
                    command.Add(new DocumentFolder.DetachDocumentCommand(resultFolder, resource, command.Log()));
                    command.Add(new ResourceDocument.ResourceRatingCommand(resource, Document2.RatingLevel.Unrated, command.Log()));
                    command.Add(new Document2.IgnoreSiteField(resource, false, command.Log()));
                    return new DocumentService.DocumentSignalCommand(resource, command, command.Log());
                }
                else
                {
                    return new DocumentService.SearchResultCommand(resource, logInfo);
                }
            }
        }
        
        public override bool Groupable
        {
            get
            {
                return true;
            }
        }
    }
    
    private partial class RatingCommand : DocumentService.DocumentChangeCommand
    {
        /// <summary>
        /// Same constructor checks as RemoveDocumentCommand; the rating is converted to the domain
        /// scale once, here.
        /// </summary>
        public RatingCommand(ulong uid, int rating)
                : 
                base(uid)
        {
            Document2 doc = this.entity as Document2;
            if ((doc == null))
            {
                throw new ValidationException(StringDecoder.Decode("EQQYLOnUvQSBMb5UxX0llUdD8heqHqdEWNgpTQg21GI="));
            }
            base.document = (IdentifiedObject.GetByUid(doc.ParentUID()) as DocumentFolder);
            if ((base.document == null))
            {
                throw new ValidationException(StringDecoder.Decode("vG5wF3GQx/QCDASoF8/aBUdD8heqHqdEWNgpTQg21GI="));
            }
            this.domainRating = com.renbeNor.aware.domainFacade.FacadeDocument.ToDomainRating(rating);
        }
        
        /// <summary>
        /// A document outside a query's result set gets a plain RatingFieldEditor. For one inside
        /// the result set, rating it also detaches it from the query's term store, and the two
        /// steps are wrapped in a DocumentSignalCommand. RatingCommand is not groupable, so these
        /// go directly into the top-level composite.
        /// </summary>
        public override UndoableCommand GetCommand(UndoableCommand.LogBlock logInfo)
        {
            CompositeCommand command;
            Document2 doc = (Document2)this.entity;
            DocumentFolder folder = DocumentService.GetFolder(doc.ParentUID());
            IdentifiedObject parent = IdentifiedObject.GetByUid(folder.ParentUID());
            if ((((parent is SearchQuery) 
                        && (((SearchQuery)parent).GetResultSet().UID == folder.UID)) == false))
            {
                return new Document2.RatingFieldEditor(doc, this.domainRating, logInfo);
            }
            else
            {
                command = new CompositeCommand(logInfo);
                command.Add(new ResourceDocument.ResourceRatingCommand((ResourceDocument)doc, this.domainRating, logInfo));
                DocumentFolder termFolder = ((SearchQuery)parent).GetTermStore();
                command.Add(new DocumentFolder.DetachDocumentCommand(termFolder, doc, logInfo));
                return new DocumentService.DocumentSignalCommand(doc, command, command.Log());
            }
        }
    }
    
    private class MoveDocumentCommand : DocumentService.DocumentChangeCommand
    {
        public MoveDocumentCommand(ulong uid, ulong targetUid) : 
                base(uid)
        {
            // document is the destination folder resolved from targetUid through GetFolder, while
            // entity is the document being moved.
            base.document = DocumentService.GetFolder(targetUid);
        }
        
        public override UndoableCommand GetCommand(UndoableCommand.LogBlock logInfo)
        {
            return new DocumentFolder.MoveDocumentCommand(this.document, (Document2)this.entity, logInfo);
        }
    }
    
    /// <summary>
    /// Pairs the temp file name from a download with its content type for AddDocumentCommand.
    /// </summary>
    private class UploadedFile
    {
        private string fileName;
        private string contentType;
        public UploadedFile(string filename, string contentType)
        {
            this.fileName = filename;
            this.contentType = contentType;
        }
        public string FileName
        {
            get
            {
                return this.fileName;
            }
        }
        public string ContentType
        {
            get
            {
                return this.contentType;
            }
        }
    }
    
    public partial class DocumentChangedEventArgs : System.EventArgs
    {
        private com.renbeNor.aware.domainFacade.FacadeDocument document;
        private int count;
        public DocumentService.DocumentChangedEventArgs.ChangeKind ChangeType
        {
            get
            {
                return this.changeType;
            }
        }
        /// <summary>
        /// Document count of the signalled folder at the moment the event was built.
        /// </summary>
        public int Count
        {
            get
            {
                return this.count;
            }
        }
    }
    
    public abstract partial class WrappedCommand : UndoableCommand
    {
        private UndoableCommand wrappedCommand;
        /// <summary>
        /// Base for commands that wrap another command and raise begin and end signals around it;
        /// execute, undo and redo all go through DoWrappedCommand, so subclasses supply
        /// SignalChangeEvent plus the BeginSignal and EndSignal kinds. A null cmd is guarded by
        /// RequireNonNull.
        /// </summary>
        public WrappedCommand(UndoableCommand cmd, UndoableCommand.LogBlock logInfo) : 
                base(logInfo)
        {
            ValidationException.RequireNonNull(new object[] { cmd });
            this.wrappedCommand = cmd;
        }
        
        protected override void InternalExecute()
        {
            this.DoWrappedCommand();
        }
        
        protected override void InternalUndo()
        {
            this.DoWrappedCommand();
        }
        
        protected override void InternalRedo()
        {
            this.DoWrappedCommand();
        }
        
        protected override string GetLoggingInfo()
        {
            return StringDecoder.Decode("3ZkKdd5JFNk=");
        }
        
        /// <summary>
        /// Empty override, so no state check runs before the command.
        /// </summary>
        protected override void Validate(UndoableCommand.CommandState cmdState)
        {
        }
    }
    
    /// <summary>
    /// Wraps a command so the subscribers of one document get DocumentChangeBegin and
    /// DocumentChangeEnd; the document's parent folder supplies the count.
    /// </summary>
    public class DocumentSignalCommand : DocumentService.WrappedCommand
    {
        private Document2 document;
        public DocumentSignalCommand(Document2 docRef, UndoableCommand cmd, UndoableCommand.LogBlock logInfo) : 
                base(cmd, logInfo)
        {
            ValidationException.RequireNonNull(new object[] { docRef });
            this.document = docRef;
        }
        
        protected override string GetLoggingInfo()
        {
            return StringDecoder.Decode("RE3ILUYS8MvB1BJDCqKpn3bz/x2TU7lbSVXXbnrzraQ=");
        }
        
        protected override void SignalChangeEvent(DocumentService.DocumentChangedEventArgs.ChangeKind type)
        {
            DocumentService service = DocumentService.GetInstance();
            service.SignalChange(service.eventInvoker[this.document.UID], this.document, type);
        }
        
        protected override DocumentService.DocumentChangedEventArgs.ChangeKind BeginSignal
        {
            get
            {
                return DocumentService.DocumentChangedEventArgs.ChangeKind.DocumentChangeBegin;
            }
        }
        
        protected override DocumentService.DocumentChangedEventArgs.ChangeKind EndSignal
        {
            get
            {
                return DocumentService.DocumentChangedEventArgs.ChangeKind.DocumentChangeEnd;
            }
        }
    }
    
    /// <summary>
    /// Wraps a folder's grouped commands so that folder's subscribers get CollectionChangeBegin and
    /// CollectionChangeEnd; the event carries no document, only the folder's count.
    /// </summary>
    public class CollectionSignalCommand : DocumentService.WrappedCommand
    {
        private ulong collectionUid;
        public CollectionSignalCommand(ulong collectionUID, UndoableCommand cmd, UndoableCommand.LogBlock logInfo) : 
                base(cmd, logInfo)
        {
            this.collectionUid = collectionUID;
        }
        
        protected override string GetLoggingInfo()
        {
            return StringDecoder.Decode("EeMxjNirCqxVl/3G0ulWFIPbDKFwUdWYK0UE0fWv8UKw3/QpE0nEHcZNvr8vBNSO");
        }
        
        protected override void SignalChangeEvent(DocumentService.DocumentChangedEventArgs.ChangeKind type)
        {
            DocumentService service = DocumentService.GetInstance();
            service.SignalChange(service.eventInvoker[this.collectionUid], null, this.collectionUid, type);
        }
        
        protected override DocumentService.DocumentChangedEventArgs.ChangeKind BeginSignal
        {
            get
            {
                return DocumentService.DocumentChangedEventArgs.ChangeKind.CollectionChangeBegin;
            }
        }
        
        protected override DocumentService.DocumentChangedEventArgs.ChangeKind EndSignal
        {
            get
            {
                return DocumentService.DocumentChangedEventArgs.ChangeKind.CollectionChangeEnd;
            }
        }
    }
    
    /// <summary>
    /// Turns a search result that lives outside the result set into an ordinary document by
    /// clearing its search-result flag and applying a SummaryField, and after execute, undo and
    /// redo alike tells the document's subscribers SearchResultRemoved. The constructor rejects
    /// documents that are not search results or that sit in the result set itself.
    /// </summary>
    public class SearchResultCommand : UndoableCommand
    {
        private ResourceDocument resultDocument;
        private UndoableCommand command;
        public SearchResultCommand(ResourceDocument resDocRef, UndoableCommand.LogBlock logInfo) : 
                base(logInfo)
        {
            ValidationException.RequireNonNull(new object[] { resDocRef });
            if ((resDocRef.IsSearchResult == false))
            {
                throw new ValidationException(StringDecoder.Decode("G6olxBXvtxpBV4HDgnrnmUdD8heqHqdEWNgpTQg21GLXwKP5E3+AA2K2OTcCMnQGh/WeQNvv0X4R/gZO/1BiLw=="));
            }
            ulong resultSetUid = DocumentService.GetInstance().GetResultSetUid(resDocRef);
            // Documents inside the result set are removed as children instead, by
            // RemoveDocumentCommand.
            if ((resDocRef.ParentUID() == resultSetUid))
            {
                throw new ValidationException(StringDecoder.Decode("YQyGfNRzXHdwLgxh0LKJt0i5XznC8p+NgVsMyEz2oo7zpea+5TZb7ya6YddaZRtT"));
            }
            CompositeCommand changes = new CompositeCommand(StringDecoder.Decode("DNDOc0CP1/kEZ+s78wpPUQ=="), logInfo);
            changes.Add(new ResourceDocument.SearchResultFlagField(resDocRef, false, changes.Log()));
            changes.Add(new ResourceDocument.SummaryField(resDocRef, changes.Log()));
            this.resultDocument = resDocRef;
            this.command = changes;
        }
        
        protected override void InternalExecute()
        {
            this.command.Execute();
            this.SignalChanged();
        }
        
        protected override void InternalUndo()
        {
            this.command.Undo();
            this.SignalChanged();
        }
        
        protected override void InternalRedo()
        {
            this.command.Redo();
            this.SignalChanged();
        }
        
        protected override string GetLoggingInfo()
        {
            return StringDecoder.Decode("2HZLrDkXZrKyOgQWycO8qf4kkvBk8xLN5UgB8B3XP1QxrYQ2X7HZlQ==");
        }
        
        protected override void Validate(UndoableCommand.CommandState cmdState)
        {
        }
        
        private void SignalChanged()
        {
            DocumentService.GetInstance().SignalChange(DocumentService.GetInstance().eventInvoker[this.resultDocument.UID], this.resultDocument, DocumentService.DocumentChangedEventArgs.ChangeKind.SearchResultRemoved);
        }
    }
    /// <summary>
    /// Each private delegate below matches the signature of one Internal method so that method can
    /// be handed to Invoke.
    /// </summary>
    private delegate System.Collections.ArrayList GetDocumentsDelegate(ulong uid);
    
    private delegate System.Collections.ArrayList GetSearchResultsDelegate(ulong uid);
    
    private delegate string GetDocumentTitleDelegate(ulong uid);
    
    private delegate bool GetFlagDelegate(ulong docUid);
    
    private delegate bool GetVisibilityDelegate(ulong docUid);
    
    private delegate System.Uri GetUriDelegate(ulong uid);
    
    private delegate com.renbeNor.aware.domainFacade.FacadeDocument GetFacadeDocumentDelegate(ulong uid);
    
    private delegate string GetPathDelegate(ulong uid);
    
    /// <summary>
    /// Signature that subscribers supply: the sender UID stored with their registration, which is
    /// the folder UID for document entries, and the event arguments.
    /// </summary>
    public delegate void DocumentChangedDelegate(ulong uid, DocumentService.DocumentChangedEventArgs args);
    
    private delegate bool HasDocumentDelegate(ulong uid);
    
    private delegate System.Collections.IList SubscribeAndGetDocumentsDelegate(ulong uid, DocumentService.DocumentChangedDelegate changeDelegate);
    
    private delegate void SubscribeDelegate(ulong uid, DocumentService.DocumentChangedDelegate changeDelegate);
    
    private delegate void RenameDocumentDelegate(ushort context, ulong docRefId, string newTitle);
    
    private delegate bool CheckDocumentDelegate(ulong docRefId);
    
    private delegate bool ContainsDocumentDelegate(ulong docRefUid, ulong colUid);
    
    private delegate void SetRatingDelegate(ushort context, System.Collections.ArrayList docRefIds, int newRating);
    
    private delegate void IgnoreSiteDelegate(ushort context, System.Collections.ArrayList docRefIds, bool ignoreSite);
    
    private delegate void RemoveDocumentsDelegate(ushort context, System.Collections.ArrayList docUids, bool keepSearchResult);
    
    private delegate void ApplyChangesDelegate(ushort context, System.Collections.IList changes, System.Collections.IDictionary uriFiles);
    
    private delegate void MoveDocumentsDelegate(ushort context, System.Collections.ArrayList docUIDs, ulong targetNodeUID);
    
    private delegate ulong GetResultsUidDelegate(ulong resultsUid);
    
    private delegate int CountDocumentsDelegate(ulong searchUid);
    
    private delegate ulong GetDocumentUidDelegate(ulong uid);
    
    private delegate ulong GetContainerUidDelegate(ulong uid);
    
    private delegate ulong GetOwnerUidDelegate(ulong uid);
}
