using System;

public partial class ExtendedTabbedView
{
    private const int RunningPanel = 1;
    private const int SearchBar = 2;

    /// <summary>
    /// Shows above the tabs either the progress of the running search in place of the search bar
    /// (RunningPanel; only while the search runs) or the search bar again (SearchBar).
    /// </summary>
    private void ShowPanel(int panel)
    {
        if (panel == RunningPanel && this.progressPanel.IsRunning)
        {
            if (this.Controls.Contains(this.searchBar))
            {
                this.SwitchControls(this.progressPanel, this.searchBar);
            }
        }
        else if (this.Controls.Contains(this.progressPanel))
        {
            this.SwitchControls(this.searchBar, this.progressPanel);
        }
    }

    /// <summary>
    /// Follows the run of the shown search: its progress while it runs, the search bar when it ends;
    /// what can be done follows whether it runs.
    /// </summary>
    private void ShowRunState()
    {
        DataFacade.NodeInfo nodeInfo = DataFacade.GetInstance().GetNodeInfo(this.currentUid);
        this.progressPanel.SetProgress(nodeInfo == null ? null : nodeInfo.GetProgress());
        this.ShowPanel(this.progressPanel.IsRunning ? RunningPanel : SearchBar);
        CommandRegistry.ActiveFlags().UpdateAll();
    }

    /// <summary>
    /// The shown search is removed from the workspace: the panels let it go.
    /// </summary>
    private void OnNodeRemoved(ulong uid)
    {
        if (uid != this.currentUid)
        {
            return;
        }
        this.searchBar.SetActive(false);
        this.termEditor.UpdateView(0, base.currentState);
        this.documentGrid.SwitchDocument(0, base.currentState);
        this.searchResults.SwitchDocument(0, base.currentState);
        this.detailPanel.SetNodeId(0);
        this.statusPanel.ShowNodeInfo(0);
        this.progressPanel.SetProgress(null);
        this.ShowPanel(SearchBar);
    }
}
