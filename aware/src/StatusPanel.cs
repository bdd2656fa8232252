using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The line above the results of a search: how far its run is while it runs, otherwise how many
/// documents it holds and what its last run found.
/// </summary>
public class StatusPanel : HelpAwarePanel
{
    private Label statusLabel;

    /// <summary>
    /// The text the panel shows.
    /// </summary>
    public string Status
    {
        get { return statusLabel.Text; }
    }

    /// <summary>
    /// Shows the state of the search of the id; nothing for 0.
    /// </summary>
    public void ShowNodeInfo(ulong uid)
    {
        string text = string.Empty;
        if (uid != 0)
        {
            DataFacade.NodeInfo info = DataFacade.GetInstance().GetNodeInfo(uid);
            object progress = info == null ? null : info.GetProgress();
            if (progress != null)
            {
                text = "Searching... " + progress + "% done";
            }
            else
            {
                int count = DocumentService.GetInstance().CountDocuments(uid);
                SearchQuery.SearchStatistics statistics = ((SearchQuery)IdentifiedObject.GetByUid(uid)).GetResultStore();
                text = count + " documents";
                if (statistics != null)
                {
                    text += string.Format("; last search: {0} results analyzed, {1} rejected, {2} kept",
                        statistics.GetAnalyzedCount(), statistics.GetRejectedCount(), statistics.GetResultCount());
                }
            }
        }
        statusLabel.Text = text;
    }

    protected override void InitializeComponent()
    {
        statusLabel = new Label();
        SuspendLayout();
        statusLabel.Dock = DockStyle.Fill;
        statusLabel.Font = FormStyler.RegularFont8Point25;
        statusLabel.TextAlign = ContentAlignment.MiddleLeft;
        BackColor = FormStyler.WindowColor;
        Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        Controls.Add(statusLabel);
        Name = "StatusPanel";
        Size = new Size(300, 20);
        ResumeLayout(false);
    }
}
