using System.Collections;
using System.Drawing;

/// <summary>
/// Implements the quick search result panel. 
/// </summary>
public partial class SearchResultsPanel : DocumentGridPanel {
    /*Internal state*/
	private ulong resultsUid;
    private System.Collections.ArrayList resultDocuments;
    private DocumentService.DocumentChangedDelegate documentChangedHandler;

    /// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="size">Initial panel view size</param>
	public SearchResultsPanel(System.Drawing.Size size) : base(size) {
		resultDocuments = new System.Collections.ArrayList();
		documentChangedHandler = new DocumentService.DocumentChangedDelegate (OnResultsChanged);
	}

    private bool resultsInitialized = false;

	/// <summary>
	/// Follows the changes of the search's results as those of its documents: a result that changes shows its
	/// new state, one that is added comes in, one that is removed or no longer a result goes.
	/// </summary>
	/// <param name="uid">The results' collection</param>
	/// <param name="args">What changed</param>
	private void OnResultsChanged(ulong uid, DocumentService.DocumentChangedEventArgs args) {
		OnCollectionChanged(uid, args);
	}

	/// <summary>
	/// Overriden
	/// </summary>
	protected override string GetPanelHelp() { return AppStrings.SearchResultsHelp; }

	/// <summary>
	/// Overriden
	/// </summary>
	protected override void CreateDocumentGrid() { documentGrid = new DocumentGrid2(new System.Collections.ArrayList()); }

	/// <summary>
	/// Overriden
	/// </summary>
	protected override ISelectedDocumentView CreateDocumentViewState(DocumentGrid grid) {
		if(grid!=null && !(grid is DocumentGrid2)) {
			throw new ValidationException (StringDecoder.Decode(""));
		}
		return new SearchResultsViewState((DocumentGrid2)grid);
	}

	/// <summary>
	/// Reinitializes the view. Overriden.
	/// </summary>
	protected override void ReinitializeView(System.Collections.Hashtable viewSettings, System.Collections.IList docs) {
		base.ReinitializeView (viewSettings, docs);
		resultDocuments.Clear (); 
	}


	/// <summary>
	/// Overriden.
	/// </summary>
	protected override void RemoveFacadeEventHandlers() {
		base.RemoveFacadeEventHandlers ();
		DocumentService.GetInstance().SubscribeToDocument(resultsUid, documentChangedHandler);
	}

    /// <summary>
	/// Overriden
	/// </summary>
	protected override System.Collections.IList SyncDocumentFacadeEventHandlers() {
		System.Collections.IList documents = base.SyncDocumentFacadeEventHandlers();
		//Remember the result folder uid
		DocumentService service = DocumentService.GetInstance();
		resultsUid = service.FindSearchResultsUid(GetNodeId());
		//Add own event handlers and mark result documents
		System.Collections.IList results = service.GetDocuments(resultsUid, documentChangedHandler);
		foreach(com.renbeNor.aware.domainFacade.FacadeDocument result in results) {
			if(result.IsSearchResult) {
				documents.Add(result);
			}
		}
		return documents;
	}
    
    /// <summary>
	/// Identitifes the view as a quick search result list.
	/// </summary>
	protected class SearchResultsViewState : GridViewState {
        /// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="view">Parent object</param>
		public SearchResultsViewState(DocumentGrid2 view) : base (view) {}

		/// <summary>
		/// Overriden.
		/// </summary>
		public override bool IsSelectedDocumentResult() {
			if(!IsViewReady()) {
				return false;
			}
			return true;
		}
	}
}
