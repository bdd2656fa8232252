/*
 * A modal dialog that runs a setup step on a worker thread and lists, one row per step, the
 * SearchManager status reports it receives. OnShown registers the status handler and starts the
 * thread. The thread flushes CacheService and then closes the form through BeginInvoke, and
 * OnClosed unregisters the handler. Status reports are marshalled to ShowStatus, which ends the
 * running row and appends a new one. A failure caught on the worker is rethrown from ShowDialog
 * after the form closes.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// The search setup at start: reads the search configuration, looks for its updates and
/// applies them, listing each step as it goes, and closes when it is done.
/// </summary>
public partial class SettingsForm : Form
{
    public enum StepState
    {
        Running,
        Done,
        Failed
    }

    public partial struct StringOption
    {
        public string Text;
        public SettingsForm.StepState State;

        public StringOption(string text, SettingsForm.StepState state)
        {
            this.Text = text;
            State = state;
        }

        public override string ToString()
        {
            // A running step shows as "text ...", and a finished one as "text - Done" or "text -
            // Failed".
            return State == SettingsForm.StepState.Running ? Text + " ..." : Text + " - " + State;
        }
    }

    private ListBox stepList;
    private SearchManager.StatusCallback statusHandler;
    private Exception failure;

    public SettingsForm()
    {
        stepList = new ListBox();
        stepList.Dock = DockStyle.Fill;
        stepList.IntegralHeight = false;
        Controls.Add(stepList);
        ClientSize = new Size(360, 160);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        ControlBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Search setup";
        // One delegate instance is kept, so that OnClosed removes the same handler OnShown added.
        statusHandler = new SearchManager.StatusCallback(this.OnStatus);
    }

    /// <summary>
    /// Shows the setup until it ends; a failure of the setup is thrown to the caller.
    /// </summary>
    public new DialogResult ShowDialog(IWin32Window owner)
    {
        DialogResult result = base.ShowDialog(owner);

        if (failure != null)
        {
            throw failure;
        }

        return result;
    }

    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        SearchManager.Instance.AddStatusHandler(statusHandler);
        new Thread(new ThreadStart(this.Setup)).Start();
    }

    protected override void OnClosed(EventArgs e)
    {
        SearchManager.Instance.RemoveStatusHandler(statusHandler);
        base.OnClosed(e);
    }

    private void Setup()
    {
        try
        {
            CacheService.Instance.Flush();
        }
        catch (Exception ex)
        {
            // The exception is stored rather than thrown, because an exception on this thread
            // would not reach the caller of ShowDialog.
            failure = ex;
        }

        // Close is posted because the form must be closed on its UI thread.
        BeginInvoke(new MethodInvoker(this.Close));
    }

    private void OnStatus(SearchManager.StatusEventArgs args)
    {
        BeginInvoke(new SearchManager.StatusCallback(this.ShowStatus), new object[] { args });
    }

    /// <summary>
    /// Ends the step before and lists the new one.
    /// </summary>
    private void ShowStatus(SearchManager.StatusEventArgs args)
    {
        int last = stepList.Items.Count - 1;
        SearchManager.StatusEventArgs.EngineStatus status = args.Status;
        bool failed = status == SearchManager.StatusEventArgs.EngineStatus.Unavailable
            || status == SearchManager.StatusEventArgs.EngineStatus.UpdateCheckFailed
            || status == SearchManager.StatusEventArgs.EngineStatus.UpdateFailed;

        // For example, with the last row running, UpdateFailed marks that row Failed and adds no
        // row. Idle marks it Done and adds no row. Any other success status marks it Done and
        // lists the new status as running.
        if (last >= 0 && ((StringOption)stepList.Items[last]).State == StepState.Running)
        {
            stepList.Items[last] = new StringOption(((StringOption)stepList.Items[last]).Text, failed ? StepState.Failed : StepState.Done);
        }

        if (!failed && status != SearchManager.StatusEventArgs.EngineStatus.Idle)
        {
            stepList.Items.Add(new StringOption(status.ToString(), StepState.Running));
        }
    }
}
