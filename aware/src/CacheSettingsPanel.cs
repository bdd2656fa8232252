using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

/// <summary>
/// The search settings of a project or a search: the number of results a run keeps, the number of
/// queries it sends, the ratio of results that are scored, and the sources it runs on. The settings
/// are checked by the settings themselves: a number out of range is refused with their message.
/// </summary>
public class CacheSettingsPanel : HelpAwarePanel
{
    private GroupBox settingsGroup;
    private Label resultsLabel;
    private TextBox resultsTextBox;
    private Label queriesLabel;
    private TextBox queriesTextBox;
    private Label ratioLabel;
    private TextBox ratioTextBox;
    private Label sourcesLabel;
    private CheckedListBox sourcesList;
    private Button applyButton;

    /// <summary>
    /// Shows the settings of the node of the id; nothing for 0 or a node without settings.
    /// </summary>
    public new void SetNodeId(ulong nodeId)
    {
        ISearchSettingsHolder holder = nodeId == 0 ? null : IdentifiedObject.GetByUid(nodeId) as ISearchSettingsHolder;
        base.SetNodeId(holder == null ? 0 : nodeId);
        settingsGroup.Enabled = holder != null;
        if (holder != null)
        {
            ShowSettings(holder.SearchSettings);
        }
        else
        {
            resultsTextBox.Text = queriesTextBox.Text = ratioTextBox.Text = string.Empty;
            sourcesList.Items.Clear();
        }
    }

    /// <summary>
    /// Stores the settings as shown. When the settings refuse them, the stored ones are shown
    /// again and the settings' message is raised.
    /// </summary>
    public void ApplySettings()
    {
        if (!HasNode())
        {
            return;
        }
        ISearchSettingsHolder holder = (ISearchSettingsHolder)IdentifiedObject.GetByUid(GetNodeId());
        SearchSettings current = holder.SearchSettings;
        SearchSettings chosen = new SearchSettings(current);
        chosen.SetSources(CheckedSources());
        DataFacade.CacheSettings settings = new DataFacade.CacheSettings(chosen);
        settings.SetNumHits(ParseInt(resultsTextBox.Text));
        settings.SetNumQueries(ParseInt(queriesTextBox.Text));
        settings.SetRatioToScore(ParseDouble(ratioTextBox.Text));
        try
        {
            holder.SearchSettings = settings.Settings;
        }
        catch (MessageException ex)
        {
            ShowSettings(current);
            throw new CategorizedException(ex.Message, ex);
        }
        ShowSettings(holder.SearchSettings);
        CommandRegistry.ActiveFlags().UpdateAll();
    }

    private void ShowSettings(SearchSettings settings)
    {
        resultsTextBox.Text = settings.GetNumHits().ToString();
        queriesTextBox.Text = settings.GetNumQueries().ToString();
        ratioTextBox.Text = settings.GetRatioToScore().ToString(CultureInfo.CurrentCulture);
        sourcesList.BeginUpdate();
        sourcesList.Items.Clear();
        CacheService cache = CacheService.Instance;
        foreach (string stream in cache.GetKeys())
        {
            sourcesList.Items.Add(stream);
        }
        foreach (string engine in cache.GetValues())
        {
            if (!sourcesList.Items.Contains(engine))
            {
                sourcesList.Items.Add(engine);
            }
        }
        foreach (string source in settings.GetSources())
        {
            int index = sourcesList.Items.IndexOf(source);
            if (index < 0)
            {
                index = sourcesList.Items.Add(source);
            }
            sourcesList.SetItemChecked(index, true);
        }
        sourcesList.EndUpdate();
    }

    private ArrayList CheckedSources()
    {
        ArrayList sources = new ArrayList();
        foreach (object source in sourcesList.CheckedItems)
        {
            sources.Add(source);
        }
        return sources;
    }

    /// <summary>
    /// A number as typed; what is not a number counts as 0, which the settings refuse.
    /// </summary>
    private static int ParseInt(string text)
    {
        int value;
        return int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out value) ? value : 0;
    }

    private static double ParseDouble(string text)
    {
        double value;
        return double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out value) ? value : 0d;
    }

    protected override void InitializeComponent()
    {
        settingsGroup = new GroupBox();
        resultsLabel = new Label();
        resultsTextBox = new TextBox();
        queriesLabel = new Label();
        queriesTextBox = new TextBox();
        ratioLabel = new Label();
        ratioTextBox = new TextBox();
        sourcesLabel = new Label();
        sourcesList = new CheckedListBox();
        applyButton = new Button();
        SuspendLayout();
        settingsGroup.SuspendLayout();
        settingsGroup.Text = "Search settings";
        settingsGroup.Location = new Point(18, 4);
        settingsGroup.Size = new Size(268, 160);
        settingsGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        AddField(resultsLabel, "Number of results", resultsTextBox, 20, 0);
        AddField(queriesLabel, "Number of queries", queriesTextBox, 46, 1);
        AddField(ratioLabel, "Ratio to score", ratioTextBox, 72, 2);
        sourcesLabel.Location = new Point(10, 100);
        sourcesLabel.Size = new Size(110, 18);
        sourcesLabel.Font = FormStyler.RegularFont8Point25;
        sourcesLabel.Text = "Sources";
        sourcesList.Location = new Point(124, 98);
        sourcesList.Size = new Size(134, 34);
        sourcesList.CheckOnClick = true;
        sourcesList.IntegralHeight = false;
        sourcesList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        sourcesList.TabIndex = 3;
        applyButton.BackColor = FormStyler.ControlColor;
        applyButton.Location = new Point(184, 134);
        applyButton.Size = new Size(74, 22);
        applyButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        applyButton.Text = "Apply";
        applyButton.TabIndex = 4;
        applyButton.Click += new EventHandler(OnApplyClick);
        settingsGroup.Controls.AddRange(new Control[] { resultsLabel, resultsTextBox, queriesLabel, queriesTextBox, ratioLabel, ratioTextBox, sourcesLabel, sourcesList, applyButton });
        settingsGroup.ResumeLayout(false);
        BackColor = SystemColors.Window;
        Controls.Add(settingsGroup);
        Name = "CacheSettingsPanel";
        Size = new Size(304, 168);
        ResumeLayout(false);
    }

    private static void AddField(Label label, string text, TextBox field, int top, int tabIndex)
    {
        label.Location = new Point(10, top + 2);
        label.Size = new Size(110, 18);
        label.Font = FormStyler.RegularFont8Point25;
        label.Text = text;
        field.Location = new Point(124, top);
        field.Size = new Size(60, 20);
        field.Font = FormStyler.RegularFont8Point25;
        field.TabIndex = tabIndex;
    }

    protected override void AddToolTips(ToolTip panelToolTip)
    {
        panelToolTip.SetToolTip(resultsTextBox, "The most documents a search run keeps");
        panelToolTip.SetToolTip(queriesTextBox, "The most queries a search run sends");
        panelToolTip.SetToolTip(ratioTextBox, "The ratio of the results that are scored");
        panelToolTip.SetToolTip(sourcesList, "The sources the search runs on");
    }

    private void OnApplyClick(object sender, EventArgs e)
    {
        ApplySettings();
    }
}
