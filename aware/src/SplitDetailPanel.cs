using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Panel combining the node information with the cache settings.
/// </summary>
public class SplitDetailPanel : HelpAwarePanel
{
    private CacheSettingsPanel cacheSettingsPanel;
    private NodeInfoPanel nodeInfoPanel;

    #region Constructurs and destructors
    /// <summary>
    /// Constructor of SplitDetailPanel
    /// </summary>
    /// <param name="initialSize">
    /// Size for sizing the component times 
    /// </param> 
    public SplitDetailPanel(Size initialSize) : base(initialSize)
    {
    }
    #endregion

    /// <summary>
    /// Displays a new node in both sub panels.
    /// </summary>
    /// <param name="nodeId">The id of the node to display</param>
    public new void SetNodeId(ulong nodeId)
    {
        cacheSettingsPanel.SetNodeId(nodeId);
        nodeInfoPanel.SetNodeId(nodeId);
    }

    /// <summary>
    /// Suspends the layout of both sub panels.
    /// </summary>
    public void SuspendLayouts()
    {
        cacheSettingsPanel.SuspendLayout();
        nodeInfoPanel.SuspendLayout();
    }

    /// <summary>
    /// Resumes the layout of both sub panels.
    /// </summary>
    public void ResumeLayouts()
    {
        cacheSettingsPanel.ResumeLayout(true);
        nodeInfoPanel.ResumeLayout(true);
    }

    #region Component designerly stuff
    /// <summary>
    /// This is where components are constructed and connected.
    /// </summary>
    protected override void InitializeSizedComponent(Size panelSize)
    {
        Name = StringDecoder.Decode("\n(5*?(.3?)\n;4?6");
        Size = panelSize;
        Anchor = (AnchorStyles.Top | 
                  AnchorStyles.Bottom | 
                  AnchorStyles.Left | 
                  AnchorStyles.Right);

        cacheSettingsPanel = new CacheSettingsPanel();
        int cacheHeight = cacheSettingsPanel.Height;
        int infoHeight = panelSize.Height - cacheHeight;
        cacheSettingsPanel.Location = new Point(0, infoHeight);
        cacheSettingsPanel.Size = new Size(panelSize.Width, cacheHeight);
        cacheSettingsPanel.Anchor = (AnchorStyles.Bottom | 
                                     AnchorStyles.Left | 
                                     AnchorStyles.Right);

        nodeInfoPanel = new NodeInfoPanel();
        nodeInfoPanel.Location = new Point(0, 0);
        nodeInfoPanel.Size = new Size(panelSize.Width, infoHeight);
        nodeInfoPanel.Anchor = (AnchorStyles.Top | 
                                AnchorStyles.Bottom | 
                                AnchorStyles.Left | 
                                AnchorStyles.Right);
        nodeInfoPanel.TabIndex = 0;
        cacheSettingsPanel.TabIndex = 1;

        SuspendLayout();
        Controls.Add(cacheSettingsPanel);
        Controls.Add(nodeInfoPanel);
        ResumeLayout(false);
    }
    #endregion
}
