// SHELL: temporary members of the tree controller on the skeleton branch (issue 14 writes them).
using System;
using System.Drawing;
using System.Windows.Forms;
public partial class ResultsPanel
{
    private partial class TreeController
    {
        public Image SelectedNodeImage { get { return null; } }
        public bool IsDocumentContainerSelected() { return false; }
        public bool IsEditableNodeSelected() { return false; }
    }
}
