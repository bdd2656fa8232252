using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections;

//-------------------------------------------------------------------------
/// <SUMMARY>
/// Panel displaying the documents of the selected node in a grid.
/// </SUMMARY>
public partial class DocumentGridPanel : HelpAwarePanel
{
    #region Instance variables
    private DocumentService.DocumentChangedDelegate documentChangedHandler;
    private Hashtable viewSettings;
    protected DocumentGrid documentGrid = null;
    private bool savedVScroll = false;
    private bool savedHScroll = false;
    private bool updatePending = false;
    #endregion

    #region Constructors
    /// <summary>Constructor of the document grid panel</summary>
    /// <param name="initialSize">
    /// The size of the panel when initially instantiated
    /// </param>
    public DocumentGridPanel(Size initialSize) : base(initialSize)
    {
        // If we're being created, then we need a default view state
        // for the document panes...
        if (!ServiceLocator.HasSelectedDocumentView())
            ServiceLocator.SetSelectedDocumentViewInstance(CreateDocumentViewState(null));

        documentChangedHandler = new DocumentService.DocumentChangedDelegate(OnCollectionChanged);
    }
    #endregion

    #region Update methods
    /// <summary>
    /// Switches the panel to another document.
    /// </summary>
    /// <param name="documentId">The new document id, or 0 for none</param>
    /// <param name="viewSettings">The grid settings of the view</param>
    public void SwitchDocument(ulong documentId, Hashtable viewSettings)
    {
        if (documentId == base.GetNodeId())
            return;

        if (documentId == 0)
        {
            // No document selected!
            documentGrid.SaveGridSettings(viewSettings);
            RemoveFacadeEventHandlers();
            DetachSelection();
            ServiceLocator.SetSelectedDocumentViewInstance(CreateDocumentViewState(null));
            SetNodeId(documentId);
            documentGrid.VScroll = false;
            documentGrid.HScroll = false;
            return;
        }

        if (base.HasNode())
        {
            RemoveFacadeEventHandlers();
            DetachSelection();
        }
        SetNodeId(documentId);
        this.viewSettings = viewSettings;
        IList docs = SyncDocumentFacadeEventHandlers();
        ReinitializeView(viewSettings, docs);
        AttachSelection();
        ServiceLocator.SetSelectedDocumentViewInstance(CreateDocumentViewState(documentGrid));
    }

    /// <summary>
    /// Starts a grid update and hides the scroll bars.
    /// </summary>
    public void BeginGridUpdate()
    {
        documentGrid.BeginUpdate();
        documentGrid.VScroll = false;
        documentGrid.HScroll = false;
    }

    /// <summary>
    /// Restores the scroll bars and ends the grid update.
    /// </summary>
    public void EndGridUpdate()
    {
        documentGrid.VScroll = savedVScroll;
        documentGrid.HScroll = savedHScroll;
        documentGrid.EndUpdate();
    }
    #endregion

    protected override void InitializeSizedComponent(Size initialSize)
    {
        this.BackColor = FormStyler.ControlColor;
        this.Size = initialSize;
        CreateDocumentGrid();
        ((System.ComponentModel.ISupportInitialize)(this.documentGrid)).BeginInit();
        this.documentGrid.Location = new System.Drawing.Point(0, 0);
        this.documentGrid.Size = initialSize;
        this.documentGrid.Anchor = (AnchorStyles.Top | 
                                    AnchorStyles.Bottom | 
                                    AnchorStyles.Left | 
                                    AnchorStyles.Right);
        ((System.ComponentModel.ISupportInitialize)(this.documentGrid)).EndInit();
        this.SuspendLayout();
        this.Controls.Add(documentGrid);
        this.ResumeLayout(false);
    }

    protected override string GetPanelHelp()
    {
        return AppStrings.GetDocumentGridHelp();
    }

    /// <summary>
    /// Follows the changes of the shown documents (the document service has them called on the panel's
    /// thread): a changed document shows its new state; when a change of documents or of the collection ends,
    /// the documents are shown anew, once for the changes that came together: added ones come in, removed or
    /// moved ones go, the selection stays on those that remain.
    /// </summary>
    /// <param name="uid">The collection the change was subscribed for</param>
    /// <param name="args">What changed</param>
    protected void OnCollectionChanged(ulong uid, DocumentService.DocumentChangedEventArgs args)
    {
        if (!HasNode())
            return;

        switch (args.ChangeType)
        {
            case DocumentService.DocumentChangedEventArgs.ChangeKind.DocumentChangeBegin:
            case DocumentService.DocumentChangedEventArgs.ChangeKind.CollectionChangeBegin:
                break;
            case DocumentService.DocumentChangedEventArgs.ChangeKind.DocumentChanged:
                if (!updatePending && args.Document != null)
                    documentGrid.UpdateDocument(args.Document);
                break;
            default:
                if (!updatePending)
                {
                    updatePending = true;
                    if (IsHandleCreated)
                        BeginInvoke(new MethodInvoker(RefreshDocuments));
                    else
                        RefreshDocuments();
                }
                break;
        }
    }

    /// <summary>
    /// Shows the documents of the shown collection anew.
    /// </summary>
    private void RefreshDocuments()
    {
        updatePending = false;
        if (HasNode())
            ReinitializeView(viewSettings, SyncDocumentFacadeEventHandlers());
    }

    /// <summary>
    /// Reloads the grid and remembers its scroll bar state.
    /// </summary>
    /// <param name="viewSettings">
    /// Hashtable containing the match criteria for this view.
    /// </param>
    /// <param name="docs">Documents for the view</param>
    protected virtual void ReinitializeView(Hashtable viewSettings, IList docs)
    {
        ResetGridView(viewSettings, docs);
        savedVScroll = documentGrid.VScroll;
        savedHScroll = documentGrid.HScroll;
    }

    /// <summary>
    /// Removes the document service event handler.
    /// </summary>
    protected virtual void RemoveFacadeEventHandlers()
    {
        DocumentService service = DocumentService.GetInstance();
        service.SubscribeToDocument(base.GetNodeId(), documentChangedHandler);
    }

    /// <summary>
    /// Registers the document service event handler.
    /// </summary>
    /// <returns>The documents of the current selection</returns>
    protected virtual IList SyncDocumentFacadeEventHandlers()
    {
        DocumentService service = DocumentService.GetInstance();
        return service.GetDocuments(base.GetNodeId(), documentChangedHandler);
    }

    protected void AttachSelection()
    {
        documentGrid.AttachSelection();
    }

    protected void DetachSelection()
    {
        documentGrid.DetachSelection();
    }

    /// <summary>
    /// Creates the grid displaying the documents.
    /// </summary>
    protected virtual void CreateDocumentGrid()
    {
        documentGrid = new DocumentGrid(new ArrayList());
    }

    /// <summary>
    /// Synchronize the gridview with the view settings
    /// </summary>
    /// <param name="viewSettings">
    /// Hashtable containing the match criteria for this view.
    /// </param>
    /// <param name="docs">Documents for the view</param>
    protected void ResetGridView(Hashtable viewSettings, IList docs)
    {
        documentGrid.Reset(docs, viewSettings);
    }

    /// <summary>
    /// Creates the view state exposing the grid selection.
    /// </summary>
    /// <param name="grid">The grid, or null</param>
    /// <returns>The view state</returns>
    protected virtual ISelectedDocumentView CreateDocumentViewState(DocumentGrid grid)
    {
        return new GridViewState(grid);
    }

    protected override void OnLoad(EventArgs args)
    {
        base.OnLoad(args);
        documentGrid.Load();
    }

    /// <summary>
    /// Exposes the selection of a document grid.
    /// </summary>
    protected class GridViewState : ISelectedDocumentView
    {
        private DocumentGrid grid;

        public GridViewState(DocumentGrid view)
        {
            this.grid = view;
        }

        public bool ContainsFocus
        {
            get
            {
                return IsViewReady() && grid.ContainsFocus;
            }
        }

        /// <summary>
        /// Exposes the document path of the currently selected document: the file of its local copy.
        /// </summary>
        /// <returns>The document path of the current document</returns>
        public string GetSelectedDocumentPath()
        {
            if (IsViewReady() && grid.GetSelectedDocumentIds().Count == 1)
            {
                ulong documentId = (ulong)grid.GetSelectedDocumentIds()[0];
                return DocumentService.GetInstance().GetFacade(documentId).FilePath;
            }
            return null;
        }

        /// <summary>
        /// Exposes the original URI of the last selected document.
        /// </summary>
        /// <returns>The original URI of the document</returns>
        public Uri GetSelectedDocumentOriginalUri()
        {
            if (IsViewReady())
            {
                int count = grid.GetSelectedDocumentIds().Count;
                if (count > 0)
                {
                    ulong documentId = (ulong)grid.GetSelectedDocumentIds()[count - 1];
                    return DocumentService.GetInstance().GetUri(documentId);
                }
            }
            return null;
        }

        /// <summary>
        /// Exposes the ID's of the currently selected document(s).
        /// </summary>
        /// <returns>A list of the selected document ID's</returns>
        public ArrayList GetSelectedDocumentIds()
        {
            if (IsViewReady())
                return grid.GetSelectedDocumentIds();
            return new ArrayList();
        }

        /// <summary>
        /// Check whether the selected documents are ignored.
        /// </summary>
        public bool IsSelectedDocumentIgnored()
        {
            if (!IsViewReady())
                return false;
            return grid.IsSelectionIgnored();
        }

        /// <summary>
        /// Check whether the view is ready for accepting updates.
        /// </summary>
        /// <returns>
        /// True if the view is visible, false otherwise.
        /// </returns>
        public bool IsViewReady()
        {
            return (grid != null) && (grid.Visible);
        }

        public virtual bool IsSelectedDocumentResult()
        {
            return false;
        }
    }
}
