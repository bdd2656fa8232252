/*
 * Keeps a details-view ListView's columns exactly filling its client width. Each resize runs
 * AutoScale, which pins the last column to LastColumnWidth and splits the remaining width over the
 * other columns. Each invalidation hides scroll bar 0 through the native ShowScrollBar call.
 * WndProc answers certain header notification codes with a result of 1, using scrollShown to link
 * a notification in its first code group to one in its second.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

/**
 * ListView class that wont show the horizontal scrollbar.
 */
public class ColumnFillListView : ListView {
    /// <summary>
    /// Set by a first-group notification code; a later second-group code gets a result of 1 only
    /// while this is true, then clears it.
    /// </summary>
    private bool scrollShown;

    public ColumnFillListView() {
        scrollShown = false;
    }

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern bool ShowScrollBar(IntPtr handle, int wBar, bool bShow);

    protected override void OnResize(EventArgs args){
        base.OnResize(args);
        // hide the columns-scrollbar
        this.AutoScale();
    }
   
    protected override void OnInvalidated(InvalidateEventArgs args){
        // Runs before base.OnInvalidated on every invalidation, so the bar is hidden again after
        // any repaint request.
        ShowScrollBar(base.Handle, 0, false);
        base.OnInvalidated(args);
    }

    protected struct NotifyHeader {
        public IntPtr HwndFrom;
        public int IdFrom;
        public int Code;
    };

    /**
     * Answers the header notifications that would let the user
     * resize the columns, so the columns keep filling the view.
     */
    protected override void WndProc(ref Message message) { 
        base.WndProc(ref message);

        if(message.Msg.Equals(0x4E)){
            const int ListViewScollbarsHiddenKillMessageID = -326;
            const int HDN_FIRST = -300;

            // Reads the notification header that LParam points to, so Code can be switched on.
            NotifyHeader nmhdr = (NotifyHeader)message.GetLParam(typeof(NotifyHeader));

            switch (nmhdr.Code){
            case ListViewScollbarsHiddenKillMessageID:
            case -325:
            case -306:
            case -305:
                scrollShown = true;
                message.Result = (IntPtr)1;
                return;
            
            case -320:
            case HDN_FIRST:
                // Without a preceding first-group code, this code keeps the result the base
                // WndProc gave.
                if (scrollShown){
                    scrollShown = false;
                    message.Result = (IntPtr)1;
                }
                return;
            
            default:
                return;
            }                 
        }
    }

    /**
     * fills the listview area with the columns
     */
    private void AutoScale() {
        // Other views, or no columns, leave widths alone; with one column, tmpDownShift stays 0
        // and column 0 gets the whole client width (never below 70).
        if (View == View.Details && Columns.Count > 0) {
            int nc = Columns.Count;
            int allColumnsWidth = 0;
            Rectangle rClient = ClientRectangle;

            ColumnHeaderCollection coll = Columns;
            foreach (ColumnHeader ch in coll) {
                allColumnsWidth += ch.Width;
            }

            // see if the columns are already size it to avoid unwanted flickering
            if (allColumnsWidth != rClient.Width) {

                // enlarge the last column
                int availableWidth = rClient.Width;
                int tmpDownShift = 0;

                if (nc > 1) {
                    ColumnHeader ch = Columns[nc - 1];
                    ch.Width = LastColumnWidth;
                    availableWidth -= ch.Width;
                    // Example: width 400 with 3 columns gives 325 after the last column and 162
                    // each, so column 1 gets 162.
                    tmpDownShift = availableWidth / (nc - 1);
                    if (tmpDownShift < 70)
                        tmpDownShift = 70;
                    // Stops above index 0, because column 0 takes the rounding remainder below.
                    for (int i = nc - 2; i > 0; i--) {
                        Columns[i].Width = tmpDownShift;
                    }
                }

                // Continuing the example, 325 - 162 = 163 for column 0, so 163 + 162 + 75 = 400;
                // the 70 minimums can push the total past the client width.
                int tmp = availableWidth - ((nc - 2) * tmpDownShift);
                if (tmp < 70)
                    tmp = 70;
                Columns[0].Width = tmp;
            }
        }
    }

    /// <summary>
    /// Subclasses may override this to change the fixed width that AutoScale gives the last column.
    /// </summary>
    public virtual int LastColumnWidth {
        get {
            return 75;
        }
    }
}
