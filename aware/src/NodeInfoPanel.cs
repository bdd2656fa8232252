using System;
using System.Drawing;
using System.Windows.Forms;

//-------------------------------------------------------------------------
/// <summary>
/// Panel showing the name, image and annotation of the selected node.
/// </summary>
public class NodeInfoPanel : HelpAwarePanel
{
    #region Instance variables
    /// <summary>
    /// Label holding the node name.
    /// </summary>
    private Label titleLabel;
    /// <summary>
    /// Image of the selected node.
    /// </summary>
    private PictureBox iconBox;
    /// <summary>
    /// Editable annotation of the node.
    /// </summary>
    private TextBox annotationBox;
    /// <summary>
    /// Caption above the annotation box.
    /// </summary>
    private Label annotationLabel;
    #endregion

    #region Constructurs and destructors
    /// <summary>
    /// Create the node info panel
    /// </summary>
    public NodeInfoPanel()
    {
    }
    #endregion

    #region Updating

    /// <summary>
    /// Updates the current node for which to display 
    /// information. Pending annotation changes are stored first.
    /// </summary>
    /// <param name="nodeId">
    /// The id of the node to display, or 0 for none
    /// </param> 
    public new void SetNodeId(ulong nodeId)
    {
        CommitAnnotation();
        Image nodeImage = null;
        string nodeName = string.Empty;
        string annotation = string.Empty;

        if (HasNode())
            UnsubscribeFromChanges();

        if (nodeId == 0)
        {
            base.SetNodeId(nodeId);
        }
        else
        {
            try
            {
                annotation = BackendService.GetInstance().GetAnnotation(nodeId);
            }
            catch (Exception)
            {
                base.SetNodeId(0);
                throw;
            }
            base.SetNodeId(nodeId);
            SubscribeToChanges();
            nodeImage = ServiceLocator.GetTreeViewSelection().SelectedNodeImage;
            nodeName = ServiceLocator.GetTreeViewSelection().SelectedNodeName;
        }

        iconBox.Image = nodeImage;
        titleLabel.Text = nodeName;
        annotationBox.Text = annotation;
    }

    #endregion

    #region InitializeComponent
    protected override void InitializeComponent()
    {
        this.titleLabel = new Label();
        this.iconBox = new PictureBox();
        this.annotationBox = new TextBox();
        this.annotationLabel = new Label();
        this.SuspendLayout();
        // 
        // titleLabel
        // 
        this.titleLabel.FlatStyle = FlatStyle.System;
        this.titleLabel.Font = new Font(StringDecoder.Decode("\u001B(3;6"), 10f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
        this.titleLabel.Location = new Point(48, 16);
        this.titleLabel.Name = StringDecoder.Decode("\u0005686\u000E3.6?");
        this.titleLabel.Size = new Size(208, 20);
        this.titleLabel.TabIndex = 1;
        this.titleLabel.Text = StringDecoder.Decode("\u0014;7?");
        this.titleLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // iconBox
        // 
        this.iconBox.Location = new Point(18, 12);
        this.iconBox.Name = StringDecoder.Decode("\u0005*8\u0013954");
        this.iconBox.Size = new Size(20, 20);
        this.iconBox.TabIndex = 0;
        this.iconBox.TabStop = false;
        // 
        // annotationBox
        // 
        this.annotationBox.AcceptsReturn = true;
        this.annotationBox.Anchor = (AnchorStyles.Top | 
                                     AnchorStyles.Bottom | 
                                     AnchorStyles.Left | 
                                     AnchorStyles.Right);
        this.annotationBox.Location = new Point(18, 68);
        this.annotationBox.Multiline = true;
        this.annotationBox.Name = StringDecoder.Decode("\u0005.8\u001B445.;.354");
        this.annotationBox.ScrollBars = ScrollBars.Vertical;
        this.annotationBox.Size = new Size(268, 52);
        this.annotationBox.TabIndex = 3;
        this.annotationBox.Text = "";
        // 
        // annotationLabel
        // 
        this.annotationLabel.Anchor = (AnchorStyles.Top | 
                                       AnchorStyles.Left | 
                                       AnchorStyles.Right);
        this.annotationLabel.BackColor = SystemColors.Control;
        this.annotationLabel.FlatStyle = FlatStyle.System;
        this.annotationLabel.Font = new Font(StringDecoder.Decode("\u001B(3;6"), 9f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
        this.annotationLabel.Location = new Point(18, 48);
        this.annotationLabel.Name = StringDecoder.Decode("\u0005686\u001E?)9(3*.354");
        this.annotationLabel.Size = new Size(268, 16);
        this.annotationLabel.TabIndex = 2;
        this.annotationLabel.Text = "";
        this.annotationLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // NodeInfoPanel
        // 
        this.BackColor = SystemColors.Window;
        this.Controls.Add(this.annotationLabel);
        this.Controls.Add(this.annotationBox);
        this.Controls.Add(this.titleLabel);
        this.Controls.Add(this.iconBox);
        this.annotationBox.Leave += new EventHandler(this.OnAnnotationLeave);
        this.Name = StringDecoder.Decode("\u001B445.;.354\n;4?6");
        this.Size = new Size(304, 136);
        this.ResumeLayout(false);
    }
    #endregion

    /// <summary>
    /// Adding tooltips. Overrides abstract in supertype.
    /// </summary>
    /// <param name="panelToolTip">
    /// The tool tip to be fed with tip objects
    /// </param>
    protected override void AddToolTips(ToolTip panelToolTip)
    {
        panelToolTip.SetToolTip(this.annotationBox, AppStrings2.DefaultText);
    }

    /// <summary>
    /// Get the help associated with this panel.
    /// </summary>
    /// <returns>The help text associated with this panel</returns>
    protected override string GetPanelHelp()
    {
        return AppStrings.GetBasePath();
    }

    /// <summary>
    /// Listens for changes of the displayed node.
    /// </summary>
    private void SubscribeToChanges()
    {
        BackendService.GetInstance().AddChangeCallback(
            new BackendService.ChangeCallback(OnNodeChanged));
    }

    /// <summary>
    /// Stops listening for changes of the displayed node.
    /// </summary>
    private void UnsubscribeFromChanges()
    {
        BackendService.GetInstance().RemoveChangeCallback(
            new BackendService.ChangeCallback(OnNodeChanged));
    }

    /// <summary>
    /// Stores the annotation of the displayed node.
    /// </summary>
    private void CommitAnnotation()
    {
        if (HasNode())
            BackendService.GetInstance().SaveAnnotation(GetNodeId(), annotationBox.Text);
    }

    /// <summary>
    /// Updates the displayed name when the node has been renamed.
    /// </summary>
    /// <param name="nodeId">The id of the changed node</param>
    /// <param name="args">The change details</param>
    private void OnNodeChanged(ulong nodeId, BackendService.DocumentChangedArgs args)
    {
        if (HasNode() && GetNodeId() != nodeId)
            return;

        if (!HasNode() || !args.GetOldName().Equals(titleLabel.Text))
            throw new ValidationException("");

        titleLabel.Text = args.GetNewName();
        CommandRegistry.ActiveFlags().UpdateAll();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && HasNode())
        {
            UnsubscribeFromChanges();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Stores the annotation when the annotation box loses the focus.
    /// </summary>
    private void OnAnnotationLeave(object sender, EventArgs args)
    {
        CommitAnnotation();
    }

    /// <summary>
    /// Stores pending annotation changes when the mouse leaves the panel.
    /// </summary>
    /// <param name="args">Event arguments</param>
    protected override void OnMouseLeave(EventArgs args)
    {
        CommitAnnotation();
        base.OnMouseLeave(args);
    }
}
