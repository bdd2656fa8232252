using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The bar shown in place of the search bar while a search runs: how far the run is.
/// </summary>
public class ProgressPanel : HelpAwarePanel
{
    private Label progressLabel;
    private ProgressBar progressBar;
    private bool running;

    /// <summary>
    /// Whether the panel shows a running search.
    /// </summary>
    public bool IsRunning
    {
        get { return running; }
    }

    /// <summary>
    /// Shows how far the run is, in percent; null when the search is not running.
    /// </summary>
    public void SetProgress(object progress)
    {
        running = progress != null;
        int percent = running ? Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, Convert.ToInt32(progress))) : 0;
        progressBar.Value = percent;
        progressLabel.Text = running ? "Searching... " + percent + "%" : string.Empty;
    }

    protected override void InitializeComponent()
    {
        progressLabel = new Label();
        progressBar = new ProgressBar();
        SuspendLayout();
        progressLabel.Font = FormStyler.RegularFont8Point25;
        progressLabel.Location = new Point(8, 8);
        progressLabel.Size = new Size(120, 18);
        progressLabel.TextAlign = ContentAlignment.MiddleLeft;
        progressBar.Location = new Point(132, 8);
        progressBar.Size = new Size(160, 16);
        progressBar.Minimum = 0;
        progressBar.Maximum = 100;
        progressBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        BackColor = FormStyler.ControlColor;
        Controls.Add(progressLabel);
        Controls.Add(progressBar);
        Name = "ProgressPanel";
        Size = new Size(300, 32);
        ResumeLayout(false);
    }
}
