using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The keyword bar above the tabs of a search: the keywords of the search and its two runs, the
/// full search and the search seeded with the keywords. While its view is shown it is the keyword
/// source of the commands.
/// </summary>
public class SearchBarPanel : HelpAwarePanel, IKeywordSource
{
    private Label keywordsLabel;
    private TextBox keywordsTextBox;
    private Button searchButton;
    private Button seedButton;
    private ulong searchUid;

    public SearchBarPanel()
    {
        if (!ServiceLocator.HasKeywordSource())
        {
            ServiceLocator.SetKeywordSourceInstance(this);
        }
    }

    /// <summary>
    /// Shows the keywords of the selected search while the view is shown; stores them when it is hidden.
    /// </summary>
    public void SetActive(bool active)
    {
        if (active)
        {
            searchUid = ServiceLocator.GetTreeViewSelection().SelectedNodeId;
            keywordsTextBox.Text = DataFacade.GetInstance().GetKeywords(searchUid);
            ServiceLocator.SetKeywordSourceInstance(this);
        }
        else
        {
            SaveKeywords();
            searchUid = 0;
            keywordsTextBox.Text = string.Empty;
        }
        CommandRegistry.ActiveFlags().UpdateAll();
    }

    public string Keywords
    {
        get { return IsViewReady() ? keywordsTextBox.Text : string.Empty; }
    }

    public bool SearchingTermsExist()
    {
        return IsViewReady() && TermManager.GetInstance().HasTerms(searchUid);
    }

    public bool IsViewReady()
    {
        return searchUid != 0;
    }

    protected override void InitializeComponent()
    {
        keywordsLabel = new Label();
        keywordsTextBox = new TextBox();
        searchButton = new Button();
        seedButton = new Button();
        SuspendLayout();
        keywordsLabel.Font = FormStyler.RegularFont8Point25;
        keywordsLabel.Location = new Point(8, 8);
        keywordsLabel.Size = new Size(60, 18);
        keywordsLabel.Text = "Keywords";
        keywordsLabel.TextAlign = ContentAlignment.MiddleLeft;
        keywordsTextBox.Font = FormStyler.RegularFont8Point25;
        keywordsTextBox.Location = new Point(72, 6);
        keywordsTextBox.Size = new Size(60, 20);
        keywordsTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        keywordsTextBox.TabIndex = 0;
        searchButton.BackColor = FormStyler.ControlColor;
        searchButton.Location = new Point(136, 5);
        searchButton.Size = new Size(76, 22);
        searchButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        searchButton.Text = "Search";
        searchButton.TabIndex = 1;
        seedButton.BackColor = FormStyler.ControlColor;
        seedButton.Location = new Point(216, 5);
        seedButton.Size = new Size(76, 22);
        seedButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        seedButton.Text = "Seed search";
        seedButton.TabIndex = 2;
        BackColor = FormStyler.ControlColor;
        Controls.Add(keywordsLabel);
        Controls.Add(keywordsTextBox);
        Controls.Add(searchButton);
        Controls.Add(seedButton);
        Name = "SearchBarPanel";
        Size = new Size(300, 32);
        ResumeLayout(false);
        keywordsTextBox.TextChanged += new EventHandler(OnKeywordsChanged);
        keywordsTextBox.Leave += new EventHandler(OnKeywordsLeave);
        keywordsTextBox.KeyPress += new KeyPressEventHandler(OnKeywordsKeyPress);
    }

    /// <summary>
    /// Binds the buttons to the full and the seeded search.
    /// </summary>
    protected override void InitializeActions()
    {
        CommandRegistry registry = CommandRegistry.ActiveFlags();
        registry.Execute(typeof(FullSearchCommand), new object[] { searchButton });
        registry.Execute(typeof(SeedSearchCommand), new object[] { seedButton });
    }

    protected override void AddToolTips(ToolTip panelToolTip)
    {
        panelToolTip.SetToolTip(keywordsTextBox, "The keywords of the search");
        panelToolTip.SetToolTip(searchButton, "Search with the terms of the search");
        panelToolTip.SetToolTip(seedButton, "Search with the keywords as the seed");
    }

    /// <summary>
    /// Stores the keywords as those of the search.
    /// </summary>
    private void SaveKeywords()
    {
        if (!IsViewReady())
        {
            return;
        }
        keywordsTextBox.Text = keywordsTextBox.Text.Trim();
        DataFacade facade = DataFacade.GetInstance();
        if (!keywordsTextBox.Text.Equals(facade.GetKeywords(searchUid)))
        {
            facade.SetKeywords(searchUid, keywordsTextBox.Text);
        }
    }

    private void OnKeywordsChanged(object sender, EventArgs e)
    {
        CommandRegistry.ActiveFlags().UpdateAll();
    }

    private void OnKeywordsLeave(object sender, EventArgs e)
    {
        SaveKeywords();
    }

    private void OnKeywordsKeyPress(object sender, KeyPressEventArgs e)
    {
        if (e.KeyChar == '\r')
        {
            e.Handled = true;
            SaveKeywords();
            seedButton.PerformClick();
        }
    }

    /// <summary>
    /// The full search of the search bar: the search runs on its stored keywords and its terms,
    /// where the seeded search first takes the keywords typed in the bar.
    /// </summary>
    public class FullSearchCommand : SeedQueryCommand
    {
        public override void Update()
        {
            Enabled(IsKeywordSearchReady() && !ServiceLocator.GetTreeViewSelection().IsSearching);
        }
    }
}
