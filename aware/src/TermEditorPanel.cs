using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The terms of a search in the term grid, following the changes of the terms; a new term is typed
/// and added above the grid. It is the term view of the commands that edit, remove and rate terms.
/// </summary>
public class TermEditorPanel : HelpAwarePanel, ITermView
{
    private Label newTermLabel;
    private TextBox newTermTextBox;
    private Button addTermButton;
    private SortableGridControl termGrid;
    private TermManager.TermChangeHandler termChangeHandler;
    private Hashtable gridState;

    public TermEditorPanel(Size size) : base(size)
    {
        termChangeHandler = new TermManager.TermChangeHandler(OnTermsChanged);
        if (!ServiceLocator.HasTermView())
        {
            ServiceLocator.SetTermViewInstance(this);
        }
    }

    public void BeginGridUpdate()
    {
        termGrid.BeginUpdate();
    }

    public void EndGridUpdate()
    {
        termGrid.EndUpdate();
    }

    /// <summary>
    /// Shows the terms of the search of the id and follows their changes; 0 stores the grid's
    /// settings and lets the shown search go.
    /// </summary>
    public void UpdateView(ulong uid, Hashtable state)
    {
        if (uid == GetNodeId())
        {
            return;
        }
        if (HasNode())
        {
            termGrid.SaveState(state);
            termGrid.UnsubscribeEvents();
            TermManager.GetInstance().DetachTermHandlers(GetNodeId(), termChangeHandler);
        }
        gridState = state == null ? new Hashtable() : state;
        newTermTextBox.Text = string.Empty;
        SetNodeId(uid);
        if (uid == 0)
        {
            termGrid.LoadItems(new ArrayList(), null);
            return;
        }
        termGrid.LoadItems(TermManager.GetInstance().ListenForTerms(uid, termChangeHandler), state);
        termGrid.SubscribeEvents();
        ServiceLocator.SetTermViewInstance(this);
    }

    #region ITermView

    public string GetNewTermText()
    {
        return newTermTextBox.Text.Trim();
    }

    public ulong GetViewUID()
    {
        return GetNodeId();
    }

    public bool IsViewReady()
    {
        return HasNode();
    }

    public bool IsTermEdited
    {
        get { return HasNode() && termGrid.IsEditingFirstColumn(); }
    }

    public bool AreAnyTermsSelected
    {
        get { return HasNode() && termGrid.HasSelection(); }
    }

    public ArrayList SelectedTerms
    {
        get { return HasNode() ? termGrid.GetSelectedItems() : new ArrayList(); }
    }

    public TermManager.TermItem FocusedTerm
    {
        get { return HasNode() && termGrid.GetItemCount() > 0 ? termGrid.GetCurrentItem() : null; }
    }

    public int TermCount
    {
        get { return HasNode() ? termGrid.GetItemCount() : 0; }
    }

    public bool AreAnyTermsVisible
    {
        get { return HasNode() && termGrid.HasVisibleRows(); }
    }

    public bool AreAnyNonFocusTermsSelected
    {
        get { return HasNode() && termGrid.HasMultiSelection(); }
    }

    public bool IsNewTermEdited
    {
        get { return newTermTextBox.ContainsFocus; }
    }

    #endregion

    /// <summary>
    /// Adds the typed term to the terms of the search.
    /// </summary>
    public void AddNewTerm()
    {
        string text = GetNewTermText();
        if (!HasNode() || text.Length == 0)
        {
            return;
        }
        TermManager.GetInstance().AddTerms(GetNodeId(), new ArrayList(new object[] { new TermManager.TermItem(text) }));
        newTermTextBox.Text = string.Empty;
    }

    /// <summary>
    /// Follows a change of the shown terms in the grid.
    /// </summary>
    private void OnTermsChanged(ulong sender, TermManager.TermChangeEventArgs args)
    {
        if (sender != GetNodeId())
        {
            return;
        }
        switch (args.Action)
        {
            case TermManager.TermChangeEventArgs.TermChangeAction.Added:
                termGrid.AppendItem(args.Term);
                break;
            case TermManager.TermChangeEventArgs.TermChangeAction.Changed:
                termGrid.UpdateItem(args.Term, args.OldTerm == null ? args.Term.Text : args.OldTerm.Text, false);
                break;
            case TermManager.TermChangeEventArgs.TermChangeAction.Removed:
                termGrid.RemoveItem(args.Term.Text);
                break;
            case TermManager.TermChangeEventArgs.TermChangeAction.Refreshed:
                termGrid.SaveState(gridState);
                termGrid.LoadItems(TermManager.GetInstance().GetTerms(sender), gridState);
                break;
        }
    }

    protected override void InitializeSizedComponent(Size panelSize)
    {
        newTermLabel = new Label();
        newTermTextBox = new TextBox();
        addTermButton = new Button();
        termGrid = new SortableGridControl();
        SuspendLayout();
        newTermLabel.Font = FormStyler.RegularFont8Point25;
        newTermLabel.Location = new Point(8, 8);
        newTermLabel.Size = new Size(60, 18);
        newTermLabel.Text = "New term";
        newTermLabel.TextAlign = ContentAlignment.MiddleLeft;
        newTermTextBox.Font = FormStyler.RegularFont8Point25;
        newTermTextBox.Location = new Point(72, 6);
        newTermTextBox.Size = new Size(Math.Max(60, panelSize.Width - 72 - 88), 20);
        newTermTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        newTermTextBox.TabIndex = 0;
        newTermTextBox.KeyPress += new KeyPressEventHandler(OnNewTermKeyPress);
        addTermButton.BackColor = FormStyler.ControlColor;
        addTermButton.Location = new Point(panelSize.Width - 84, 5);
        addTermButton.Size = new Size(76, 22);
        addTermButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        addTermButton.Text = "Add term";
        addTermButton.TabIndex = 1;
        addTermButton.Click += new EventHandler(OnAddTermClick);
        termGrid.Location = new Point(0, 32);
        termGrid.Size = new Size(panelSize.Width, Math.Max(0, panelSize.Height - 32));
        termGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        termGrid.TabIndex = 2;
        Controls.Add(newTermLabel);
        Controls.Add(newTermTextBox);
        Controls.Add(addTermButton);
        Controls.Add(termGrid);
        Name = "TermEditorPanel";
        Size = panelSize;
        ResumeLayout(false);
    }

    protected override void AddToolTips(ToolTip panelToolTip)
    {
        panelToolTip.SetToolTip(newTermTextBox, "A term to add to the terms of the search");
    }

    private void OnAddTermClick(object sender, EventArgs e)
    {
        AddNewTerm();
    }

    private void OnNewTermKeyPress(object sender, KeyPressEventArgs e)
    {
        if (e.KeyChar == '\r')
        {
            e.Handled = true;
            AddNewTerm();
        }
    }
}
