using System;

public class TabbedView2 : TabbedViewBase
{
    private System.Windows.Forms.TabPage searchTab;
    private System.Windows.Forms.TabPage detailTab;
    private QuickSearchPanel searchPanel;
    private SplitDetailPanel detailPanel;
    private UiAction.ActionHandler assignDocumentsHandler;

    public TabbedView2()
    {
        this.assignDocumentsHandler = new UiAction.ActionHandler(this.ShowSearchTab);
    }

    public override void ReinitializeView(ulong uid)
    {
        base.ReinitializeView(uid);
        this.tabControl.SelectedTab = null;
        this.tabControl.SelectedTab = this.searchTab;
    }

    public override void SuspendDrawing()
    {
        this.detailPanel.SuspendLayouts();
    }

    public override void ResumeDrawing()
    {
        this.detailPanel.ResumeLayouts();
    }

    public override void SaveViewSettings()
    {
        this.searchPanel.SwitchDocument(0, base.currentState);
        this.detailPanel.SetNodeId(0);
    }

    protected override void InitializeControls()
    {
        base.InitializeControls();
        this.InitializeLayout();
        FormStyler.ApplyFlatStyle(this);
        base.tabControl.SelectedIndexChanged += new System.EventHandler(this.OnSelectedTabChanged);
    }

    protected override void InitializeHelp()
    {
        System.Windows.Forms.HelpProvider helpProvider = new System.Windows.Forms.HelpProvider();
        helpProvider.HelpNamespace = AppStrings.StartupFolderPath;
        helpProvider.SetHelpNavigator(base.tabControl, System.Windows.Forms.HelpNavigator.Topic);
        helpProvider.SetHelpKeyword(base.tabControl, AppStrings.TabbedViewHelp);
    }

    protected override void OnParentChanged(System.EventArgs args)
    {
        base.OnParentChanged(args);
        if (this.Parent == null)
        {
            this.searchPanel.SwitchDocument(0, base.currentState);
        }
    }

    protected override void AddActionEventHandlers()
    {
        base.AddActionEventHandlers();
        CommandRegistry.ActiveFlags().GetPlugin(typeof(AssignDocumentsCommand)).AddBeforePerform(this.assignDocumentsHandler);
    }

    protected override void RemoveActionEventHandlers()
    {
        base.RemoveActionEventHandlers();
        CommandRegistry.ActiveFlags().GetPlugin(typeof(AssignDocumentsCommand)).RemoveBeforePerform(this.assignDocumentsHandler);
    }

    private void OnSelectedTabChanged(object sender, System.EventArgs e)
    {
        this.searchPanel.SwitchDocument(0, base.currentState);
        this.detailPanel.SetNodeId(0);
        this.SetTitle(ServiceLocator.GetTreeViewSelection().SelectedNodeName);
        if (this.tabControl.SelectedTab != this.searchTab)
        {
            if (this.tabControl.SelectedTab == this.detailTab)
            {
                this.detailPanel.SetNodeId(base.currentUid);
            }
        }
        else
        {
            this.searchPanel.SwitchDocument(DataFacade.GetInstance().GetSearchUid(this.currentUid), base.currentState);
        }

        CommandRegistry.ActiveFlags().UpdateAll();
    }

    private void CreateSearchPanel(System.Drawing.Size size)
    {
        this.searchPanel = new QuickSearchPanel(size);
        this.searchPanel.SuspendLayout();
        this.searchPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.searchPanel.Location = new System.Drawing.Point(0, 0);
        this.searchPanel.ResumeLayout(false);
        this.searchTab.SuspendLayout();
        this.searchTab.Controls.Add(this.searchPanel);
        this.searchTab.ResumeLayout(false);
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
        this.components = new System.ComponentModel.Container();
        this.searchTab = new System.Windows.Forms.TabPage();
        this.detailTab = new System.Windows.Forms.TabPage();
        this.tabControl.SuspendLayout();
        this.Height = 420;
        this.tabControl.Size = new System.Drawing.Size(this.Width, this.GetTotalPanelHeight());
        this.tabControl.Location = new System.Drawing.Point(0, this.headerPanel.Bottom);
        this.tabControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.tabControl.Name = StringDecoder.Decode("\u0005.;8\u001954.(56");
        this.tabControl.TabIndex = 0;
        System.Drawing.Size pageSize = new System.Drawing.Size((this.Width - (2 * 4)), (this.tabControl.Height - 22));
        this.searchTab.Size = pageSize;
        this.searchTab.Location = new System.Drawing.Point(4, 22);
        this.searchTab.Name = StringDecoder.Decode("\u0005.;8\u000B/391\t?;(92");
        this.searchTab.TabIndex = 0;
        this.searchTab.Text = StringDecoder.Decode("\u0014?-z\t?;(92");
        this.CreateSearchPanel(pageSize);
        this.detailTab.Location = new System.Drawing.Point(4, 22);
        this.detailTab.Name = StringDecoder.Decode("\u0005.;8\n(5*?(.3?)");
        this.detailTab.TabIndex = 1;
        this.detailTab.Text = StringDecoder.Decode("\n(5*?(.3?)");
        this.detailTab.Size = pageSize;
        this.CreateDetailPanel(pageSize);
        this.tabControl.Controls.Add(this.searchTab);
        this.tabControl.Controls.Add(this.detailTab);
        this.tabControl.SelectedIndex = 0;
        this.Controls.Add(this.tabControl);
        this.Name = StringDecoder.Decode("\n(50?9.\u000C3?-");
        this.tabControl.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    private void ShowSearchTab()
    {
        this.tabControl.SelectedTab = this.searchTab;
    }

    protected override void OnNameChanged(ulong sender, BackendService.DocumentChangedArgs args)
    {
        if (sender == this.currentUid)
        {
            this.SetTitle(args.GetNewName());
            CommandRegistry.ActiveFlags().UpdateAll();
        }
    }
}
