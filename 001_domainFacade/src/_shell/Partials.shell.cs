// SHELL: temporary members on the skeleton branch for the parts that other helpers write; none may remain.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

public partial class ResultsPanel
{
    private void PrepareControl() {}

    private partial class TreeController
    {
        public TreeNode CreateNode(BackendService.ItemNode item, object parent) { TreeNode node = new TreeNode(item.GetLabel()); node.Tag = new NodeKey(item.GetUid(), item.GetKind()); foreach (BackendService.ItemNode child in item.GetChildren()) node.Nodes.Add(CreateNode(child, node)); return node; }
        private void HandleMouseDown(object sender, MouseEventArgs e) {}
        private void HandleDragOver(object sender, DragEventArgs e) {}
        private void ForgetNodeId(ulong id) {}
        private void ApplyItemResult(ulong id, BackendService.ViewEventInfo info) {}
        private void ApplySearchMatch(ulong uid) {}
    }
}

public partial class ExtendedTabbedView
{
    private void ShowPanel(int panel) {}
    private void OnNodeRemoved(ulong uid) {}
}

public partial class QuickSearchPanel
{
    private void a(ulong uid, DocumentService.DocumentChangedEventArgs args) {}
}

