// SHELL: temporary members on the skeleton branch for the parts that other helpers write; none may remain.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

public partial class DocumentGridPanel
{
    protected void OnCollectionChanged(ulong uid, DocumentService.DocumentChangedEventArgs args) {}
}

public partial class SearchResultsPanel
{
    private void a(ulong uid, DocumentService.DocumentChangedEventArgs args) {}
}

public partial class SortableGridControl
{
    private void SetRowItem(int row, TermManager.TermItem item) {}
}

public partial class TermManager
{
    public partial class TermItem
    {
        public string a() { return Text; }
        public int b() { return Rating; }
    }
}
