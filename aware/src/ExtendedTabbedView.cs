using System;

public partial class ExtendedTabbedView : TabbedViewBase
{
    private System.Windows.Forms.TabPage resultsTab;
    private System.Windows.Forms.TabPage termsTab;
    private System.Windows.Forms.TabPage documentsTab;
    private System.Windows.Forms.TabPage detailTab;
    private SearchBarPanel searchBar;
    private TermEditorPanel termEditor;
    private DocumentGridPanel documentGrid;
    private SearchResultsPanel searchResults;
    private StatusPanel statusPanel;
    private SplitDetailPanel detailPanel;
    private ProgressPanel progressPanel;
    private System.Windows.Forms.ContextMenu documentsMenu;
    private UiAction.ActionHandler assignDocumentsHandler;

    public ExtendedTabbedView()
    {
        this.assignDocumentsHandler = new UiAction.ActionHandler(this.ShowDocumentsTab);
        return;
    }

    public override void ReinitializeView(ulong uid)
    {
        base.ReinitializeView(uid);
        this.tabControl.SelectedTab = null;
        this.tabControl.SelectedTab = this.resultsTab;
        return;
    }

    public override void SuspendDrawing()
    {
        this.documentGrid.BeginGridUpdate();
        this.detailPanel.SuspendLayouts();
        this.searchResults.BeginGridUpdate();
        this.termEditor.BeginGridUpdate();
        this.statusPanel.SuspendLayout();
        return;
    }

    public override void ResumeDrawing()
    {
        this.documentGrid.EndGridUpdate();
        this.detailPanel.ResumeLayouts();
        this.searchResults.EndGridUpdate();
        this.termEditor.EndGridUpdate();
        this.statusPanel.ResumeLayout();
        return;
    }

    public override void SaveViewSettings()
    {
        this.termEditor.UpdateView(0, base.currentState);
        this.documentGrid.SwitchDocument(0, base.currentState);
        this.searchResults.SwitchDocument(0, base.currentState);
        this.detailPanel.SetNodeId(0);
        return;
    }

    protected override void InitializeControls()
    {
        base.InitializeControls();
        this.InitializeLayout();
        FormStyler.ApplyFlatStyle(this);
        base.tabControl.SelectedIndexChanged += new System.EventHandler(this.OnSelectedTabChanged);
        this.documentsMenu = new System.Windows.Forms.ContextMenu();
        System.Windows.Forms.MenuItem assignItem = new System.Windows.Forms.MenuItem();
        this.documentsMenu.MenuItems.Add(assignItem);
        this.documentsTab.Tag = this.documentsMenu;
        CommandRegistry registry = CommandRegistry.ActiveFlags();
        object[] targets = new object[1];
        targets[0] = assignItem;
        registry.Execute(typeof(AssignDocumentsCommand), targets);
        return;
    }

    protected override void InitializeHelp()
    {
        System.Windows.Forms.HelpProvider helpProvider = new System.Windows.Forms.HelpProvider();
        helpProvider.HelpNamespace = AppStrings.StartupFolderPath;
        helpProvider.SetHelpNavigator(base.tabControl, System.Windows.Forms.HelpNavigator.Topic);
        helpProvider.SetHelpKeyword(base.tabControl, AppStrings.SearchViewHelp);
        base.tabControl.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnTabControlHelpRequested);
        this.statusPanel.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnStatusPanelHelpRequested);
        return;
    }

    protected override void AddActionEventHandlers()
    {
        base.AddActionEventHandlers();
        CommandRegistry.ActiveFlags().GetPlugin(typeof(AssignDocumentsCommand)).AddBeforePerform(this.assignDocumentsHandler);
        return;
    }

    protected override void RemoveActionEventHandlers()
    {
        base.RemoveActionEventHandlers();
        CommandRegistry.ActiveFlags().GetPlugin(typeof(AssignDocumentsCommand)).RemoveBeforePerform(this.assignDocumentsHandler);
        return;
    }

    protected override int GetTotalPanelHeight()
    {
        return (base.GetTotalPanelHeight() - this.searchBar.Height);
    }

    protected override void OnParentChanged(System.EventArgs args)
    {
        base.OnParentChanged(args);
        this.searchBar.SetActive(this.Parent != null);
        if (this.Parent != null)
        {
            DataFacade.NodeInfo nodeInfo = DataFacade.GetInstance().GetNodeInfo(this.currentUid);
            if ((nodeInfo != null) || !this.Controls.Contains(this.progressPanel))
            {
                if (nodeInfo != null)
                {
                    this.progressPanel.SetProgress(nodeInfo.GetProgress());
                    if (this.Controls.Contains(this.searchBar))
                    {
                        this.ShowPanel(1);
                    }
                }
            }
            else
            {
                this.ShowPanel(2);
            }
        }
        else
        {
            this.termEditor.UpdateView(0, base.currentState);
            this.documentGrid.SwitchDocument(0, base.currentState);
            this.searchResults.SwitchDocument(0, base.currentState);
            this.progressPanel.SetProgress(null);
            this.ShowPanel(SearchBar);
        }

        return;
    }

    protected override void AddFacadeEventHandlers()
    {
        base.AddFacadeEventHandlers();
        DataFacade.GetInstance().AddNodeChangedHandler(this.currentUid, new DataFacade.NodeChangedHandler(this.OnNodeChanged));
        DataFacade.GetInstance().AddNodeRemovedHandler(this.currentUid, new DataFacade.NodeRemovedHandler(this.OnNodeRemoved));
        return;
    }

    protected override void RemoveFacadeEventHandlers()
    {
        base.RemoveFacadeEventHandlers();
        DataFacade.GetInstance().RemoveNodeChangedHandler(this.currentUid, new DataFacade.NodeChangedHandler(this.OnNodeChanged));
        DataFacade.GetInstance().RemoveNodeRemovedHandler(this.currentUid, new DataFacade.NodeRemovedHandler(this.OnNodeRemoved));
        return;
    }

    private void OnSelectedTabChanged(object sender, System.EventArgs e)
    {
        this.searchResults.SwitchDocument(0, base.currentState);
        this.termEditor.UpdateView(0, base.currentState);
        this.documentGrid.SwitchDocument(0, base.currentState);
        this.detailPanel.SetNodeId(0);
        this.SetTitle(ServiceLocator.GetTreeViewSelection().SelectedNodeName);
        if (this.tabControl.SelectedTab != this.resultsTab)
        {
            if (this.tabControl.SelectedTab != this.termsTab)
            {
                if (this.tabControl.SelectedTab != this.documentsTab)
                {
                    if (this.tabControl.SelectedTab == this.detailTab)
                    {
                        this.detailPanel.SetNodeId(this.currentUid);
                    }
                }
                else
                {
                    this.documentGrid.SwitchDocument(DocumentService.GetInstance().FindDocumentUid(this.currentUid), base.currentState);
                }
            }
            else
            {
                this.termEditor.UpdateView(this.currentUid, base.currentState);
            }
        }
        else
        {
            this.searchResults.SwitchDocument(DocumentService.GetInstance().GetContainerUid(this.currentUid), base.currentState);
            this.statusPanel.ShowNodeInfo(this.currentUid);
        }

        CommandRegistry.ActiveFlags().UpdateAll();
        return;
    }

    private void CreateTermEditor(System.Drawing.Size size)
    {
        this.termEditor = new TermEditorPanel(size);
        this.termEditor.Location = new System.Drawing.Point(0, 0);
        this.termEditor.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.termEditor.BackColor = FormStyler.WindowColor;
        this.termsTab.SuspendLayout();
        this.termsTab.Controls.Add(this.termEditor);
        this.termsTab.ResumeLayout(false);
        return;
    }

    private void CreateDocumentGrid(System.Drawing.Size size)
    {
        this.documentGrid = new DocumentGridPanel(size);
        this.documentGrid.SuspendLayout();
        this.documentGrid.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.documentGrid.Location = new System.Drawing.Point(0, 0);
        this.documentGrid.ResumeLayout(false);
        this.documentsTab.SuspendLayout();
        this.documentsTab.Controls.Add(this.documentGrid);
        this.documentsTab.ResumeLayout(false);
        return;
    }

    private void CreateResultsPage(System.Drawing.Size size)
    {
        System.Drawing.Size resultsSize = new System.Drawing.Size(size.Width, (size.Height - 20));
        this.statusPanel = new StatusPanel();
        this.statusPanel.SuspendLayout();
        this.statusPanel.Size = new System.Drawing.Size(size.Width, 20);
        this.statusPanel.Location = new System.Drawing.Point(0, 0);
        this.statusPanel.ResumeLayout(false);
        this.searchResults = new SearchResultsPanel(resultsSize);
        this.searchResults.SuspendLayout();
        this.searchResults.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.searchResults.Location = new System.Drawing.Point(0, 20);
        this.searchResults.ResumeLayout(false);
        this.resultsTab.SuspendLayout();
        this.resultsTab.Controls.Add(this.statusPanel);
        this.resultsTab.Controls.Add(this.searchResults);
        this.resultsTab.ResumeLayout(false);
        return;
    }

    private void CreateDetailPanel(System.Drawing.Size size)
    {
        this.detailPanel = new SplitDetailPanel(size);
        this.detailPanel.SuspendLayout();
        this.detailPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.detailPanel.Location = new System.Drawing.Point(0, 0);
        this.detailPanel.ResumeLayout(false);
        this.detailTab.SuspendLayout();
        this.detailTab.Controls.Add(this.detailPanel);
        this.detailTab.ResumeLayout(false);
        return;
    }

    private void SwitchControls(System.Windows.Forms.Control newControl, System.Windows.Forms.Control oldControl)
    {
        object[] arguments = new object[2];
        arguments[0] = newControl;
        arguments[1] = oldControl;
        ValidationException.RequireNonNull(arguments);
        int oldIndex = this.Controls.IndexOf(oldControl);
        int newIndex = this.Controls.IndexOf(newControl);
        if ((newIndex == -1) || (oldIndex != -1))
        {
            if (oldIndex != -1)
            {
                this.SuspendLayout();
                oldControl.SuspendLayout();
                newControl.Location = oldControl.Location;
                newControl.Size = oldControl.Size;
                newControl.Anchor = oldControl.Anchor;
                this.Controls.Remove(oldControl);
                this.Controls.Add(newControl);
                this.Controls.SetChildIndex(newControl, oldIndex);
                newControl.ResumeLayout();
                newControl.Focus();
                this.ResumeLayout();
            }
            else
            {
                throw new ValidationException("Unable to switch views. One control was not found in the anchor panel\'s control collection");
            }
        }
        else
        {
            TraceLogger.GetInstance().LogWarning("Unable to switch views. The new view is already in the anchor panel\'s control collection");
        }

        return;
    }

    public ulong Uid
    {
        get
        {
            return base.currentUid;
        }
    }

    private void InitializeLayout()
    {
        this.SuspendLayout();
        this.searchBar = new SearchBarPanel();
        this.resultsTab = new System.Windows.Forms.TabPage();
        this.termsTab = new System.Windows.Forms.TabPage();
        this.documentsTab = new System.Windows.Forms.TabPage();
        this.detailTab = new System.Windows.Forms.TabPage();
        this.progressPanel = new ProgressPanel();
        this.tabControl.SuspendLayout();
        this.Height = 420;
        this.searchBar.Location = new System.Drawing.Point(0, this.headerPanel.Bottom);
        this.searchBar.Width = this.Width;
        this.searchBar.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.tabControl.Size = new System.Drawing.Size(this.Width, this.GetTotalPanelHeight());
        this.tabControl.Location = new System.Drawing.Point(0, this.searchBar.Bottom);
        this.tabControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.tabControl.Name = StringDecoder.Decode("\u0005.;8\u001954.(56");
        System.Drawing.Size pageSize = new System.Drawing.Size((this.Width - (2 * 4)), (this.tabControl.Height - 22));
        this.resultsTab.Size = pageSize;
        this.resultsTab.Location = new System.Drawing.Point(4, 22);
        this.resultsTab.Name = StringDecoder.Decode("\u0005.;8\u0008?)/6.)");
        this.resultsTab.Text = StringDecoder.Decode("\u0008?)/6.)");
        this.CreateResultsPage(pageSize);
        this.termsTab.Size = pageSize;
        this.termsTab.Location = new System.Drawing.Point(4, 22);
        this.termsTab.Name = StringDecoder.Decode("\u0005.;8\u000E?(7)");
        this.termsTab.Text = StringDecoder.Decode("\u000E?(7)");
        this.CreateTermEditor(pageSize);
        this.documentsTab.Size = pageSize;
        this.documentsTab.Location = new System.Drawing.Point(4, 22);
        this.documentsTab.Name = StringDecoder.Decode("\u0005.;8\u0019566?9.354");
        this.documentsTab.Text = StringDecoder.Decode("\u0019566?9.354");
        this.CreateDocumentGrid(pageSize);
        this.detailTab.Location = new System.Drawing.Point(4, 22);
        this.detailTab.Name = StringDecoder.Decode("\u0005.;8\n(5*?(.3?)");
        this.detailTab.Text = StringDecoder.Decode("\n(5*?(.3?)");
        this.detailTab.Size = pageSize;
        this.CreateDetailPanel(pageSize);
        this.tabControl.Controls.Add(this.resultsTab);
        this.tabControl.Controls.Add(this.termsTab);
        this.tabControl.Controls.Add(this.documentsTab);
        this.tabControl.Controls.Add(this.detailTab);
        this.tabControl.SelectedIndex = 0;
        this.Controls.Add(this.searchBar);
        this.Controls.Add(this.tabControl);
        this.Name = StringDecoder.Decode("\t?;(92\u000C3?-");
        this.tabControl.ResumeLayout(false);
        this.ResumeLayout(false);
        return;
    }

    protected override void OnNameChanged(ulong sender, BackendService.DocumentChangedArgs args)
    {
        if (sender == this.currentUid)
        {
            this.SetTitle(args.GetNewName());
            CommandRegistry.ActiveFlags().UpdateAll();
        }

        return;
    }

    private void ShowDocumentsTab()
    {
        this.tabControl.SelectedTab = this.documentsTab;
        return;
    }

    private void OnTabControlHelpRequested(object sender, System.Windows.Forms.HelpEventArgs helpArgs)
    {
        System.Windows.Forms.Help.ShowHelp(MainForm.GetMainForm(), AppStrings.StartupFolderPath, System.Windows.Forms.HelpNavigator.Topic, AppStrings.SearchViewTabsHelp);
        helpArgs.Handled = true;
        return;
    }

    private void OnStatusPanelHelpRequested(object sender, System.Windows.Forms.HelpEventArgs helpArgs)
    {
        System.Windows.Forms.Help.ShowHelp(MainForm.GetMainForm(), AppStrings.StartupFolderPath, System.Windows.Forms.HelpNavigator.Topic, AppStrings.SearchResultsHelp);
        helpArgs.Handled = true;
        return;
    }

    private void OnNodeChanged(ulong uid)
    {
        if (uid == this.currentUid)
        {
            this.statusPanel.ShowNodeInfo(this.currentUid);
            this.ShowRunState();
        }

        return;
    }
}
