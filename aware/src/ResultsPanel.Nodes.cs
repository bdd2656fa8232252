using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

public partial class ResultsPanel : UserControl
{
    // The node images: 0 workspace, 1 project, 2 folder, 3 search holding documents, 4 search without any.
    private const int NodeImageCount = 5;

    [Serializable]
    public partial struct NodeKey
    {
        private ulong bti;
        private BackendService.ItemNode.ItemKind btj;

        public NodeKey(ulong uid, BackendService.ItemNode.ItemKind type)
        {
            bti = uid;
            btj = type;
        }

        public ulong NodeId() { return bti; }
        public BackendService.ItemNode.ItemKind NodeType() { return btj; }
    }

    /// <summary>
    /// Sets up what all trees share: the image that each kind of node starts with.
    /// </summary>
    private void PrepareControl()
    {
        if (!initialized)
        {
            Hashtable images = new Hashtable();
            images[BackendService.ItemNode.ItemKind.Workspace] = 0;
            images[BackendService.ItemNode.ItemKind.Project] = 1;
            images[BackendService.ItemNode.ItemKind.Folder] = 2;
            images[BackendService.ItemNode.ItemKind.Search] = 4;
            ImageIndexByKind = images;
            initialized = true;
        }
    }

    private ContextMenu MenuFor(BackendService.ItemNode.ItemKind kind)
    {
        switch (kind)
        {
            case BackendService.ItemNode.ItemKind.Workspace:
                return rootMenu;
            case BackendService.ItemNode.ItemKind.Project:
                return nodeMenu;
            case BackendService.ItemNode.ItemKind.Search:
                return searchMenu;
            default:
                return folderMenu;
        }
    }

    private partial class TreeController
    {
        // the shown searches and the folders of their documents, which their images follow
        private Hashtable searchFolders = new Hashtable();

        public Image SelectedNodeImage
        {
            get
            {
                TreeNode node = SelectedNode;
                if (node == null || node.ImageIndex < 0 || node.ImageIndex >= owner.iconList.Images.Count)
                {
                    return null;
                }
                return owner.iconList.Images[node.ImageIndex];
            }
        }

        /// <summary>
        /// Whether the selected node holds documents itself: a search or a folder.
        /// </summary>
        public bool IsDocumentContainerSelected()
        {
            return SelectedNode != null && IsDocumentContainer(GetSelectedNodeType());
        }

        /// <summary>
        /// Whether the selected node can be renamed: any but the workspace.
        /// </summary>
        public bool IsEditableNodeSelected()
        {
            return SelectedNode != null && GetSelectedNodeType() != BackendService.ItemNode.ItemKind.Workspace;
        }

        /// <summary>
        /// Whether the selection is that of a shown tree; the selection a disposed tree leaves
        /// behind is taken over by the next tree.
        /// </summary>
        public static bool IsAttached(ITreeViewSelection selection)
        {
            TreeController controller = selection as TreeController;
            return controller == null || controller.owner != null;
        }

        private static bool IsDocumentContainer(BackendService.ItemNode.ItemKind kind)
        {
            return kind == BackendService.ItemNode.ItemKind.Search || kind == BackendService.ItemNode.ItemKind.Folder;
        }

        /// <summary>
        /// Makes the node of the item and of everything below it, and adds it to the parent node if
        /// one is given. The node of a search follows the search's runs and documents.
        /// </summary>
        public TreeNode CreateNode(BackendService.ItemNode item, object parent)
        {
            TreeNode node = new TreeNode(item.GetLabel());
            node.Tag = new NodeKey(item.GetUid(), item.GetKind());
            owner.SetSearchIcon(node, (int)ImageIndexByKind[item.GetKind()]);
            SetNodeForId(item.GetUid(), node);
            if (item.GetKind() == BackendService.ItemNode.ItemKind.Search)
            {
                FollowSearch(item.GetUid(), node);
            }
            foreach (BackendService.ItemNode child in item.GetChildren())
            {
                CreateNode(child, node);
            }
            if (parent != null)
            {
                ((TreeNode)parent).Nodes.Add(node);
            }
            return node;
        }

        private void FollowSearch(ulong uid, TreeNode node)
        {
            DocumentService documents = DocumentService.GetInstance();
            ulong folder = documents.GetContainerUid(uid);
            lock (syncRoot)
            {
                searchFolders[uid] = folder;
            }
            DataFacade.GetInstance().AddNodeChangedHandler(uid, new DataFacade.NodeChangedHandler(ShowSearchMatch));
            int count = documents.GetDocuments(folder, new DocumentService.DocumentChangedDelegate(ShowSearchResult)).Count;
            owner.SetSearchIcon(node, count > 0 ? 3 : 4);
        }

        /// <summary>
        /// Forgets the node of the id and stops following its search.
        /// </summary>
        private void ForgetNodeId(ulong nodeId)
        {
            object folder;
            lock (syncRoot)
            {
                nodeIndex.Remove(nodeId);
                folder = searchFolders[nodeId];
                searchFolders.Remove(nodeId);
                pendingSearches.Remove(nodeId);
            }
            if (folder != null)
            {
                DataFacade.GetInstance().RemoveNodeChangedHandler(nodeId, new DataFacade.NodeChangedHandler(ShowSearchMatch));
                // takes the handler off the folder and its documents
                DocumentService.GetInstance().SubscribeToDocument((ulong)folder, new DocumentService.DocumentChangedDelegate(ShowSearchResult));
            }
        }

        /// <summary>
        /// Shows an item added to the workspace or takes away the node of a removed one.
        /// </summary>
        private void ApplyItemResult(ulong id, BackendService.ViewEventInfo info)
        {
            TreeNode node = FindNodeById(id);
            TreeNode parent = FindNodeById(info.ParentId);
            if (info.IsAdded)
            {
                if (node != null)
                {
                    return;
                }
                int index = info.Index;
                TreeNodeCollection siblings = parent == null ? owner.treeView.Nodes : parent.Nodes;
                if (info.Node.GetKind() == BackendService.ItemNode.ItemKind.Folder)
                {
                    // a project lists its searches before its folders
                    foreach (TreeNode sibling in siblings)
                    {
                        if (((NodeKey)sibling.Tag).NodeType() == BackendService.ItemNode.ItemKind.Search)
                        {
                            index++;
                        }
                    }
                }
                InsertItemNode(info.Node, info.ParentId, Math.Min(index, siblings.Count));
            }
            else if (node != null)
            {
                bool selected = false;
                for (TreeNode shown = SelectedNode; shown != null; shown = shown.Parent)
                {
                    selected = selected || shown == node;
                }
                MoveNode(node.Parent == null ? 0ul : ((NodeKey)node.Parent.Tag).NodeId(), id);
                if (selected)
                {
                    owner.SelectNode(parent);
                }
            }
        }

        /// <summary>
        /// Blinks the image of a search while it runs, and shows whether it holds documents when it ends.
        /// </summary>
        private void ApplySearchMatch(ulong uid)
        {
            DataFacade.SearchState state = DataFacade.GetInstance().FindRunningSearch(uid) == null
                ? DataFacade.SearchState.Idle : DataFacade.SearchState.Running;
            object folder;
            lock (syncRoot)
            {
                folder = searchFolders[uid];
                if (folder == null)
                {
                    return;
                }
                if (state == DataFacade.SearchState.Running)
                {
                    pendingSearches.Add(uid);
                    searchTimer.SynchronizingObject = owner;
                    searchTimer.Start();
                }
                else
                {
                    pendingSearches.Remove(uid);
                }
            }
            if (state == DataFacade.SearchState.Idle)
            {
                UpdateSearchIcon((ulong)folder);
            }
        }

        /// <summary>
        /// Offers the context menu of the node's kind for the node under the right mouse button,
        /// and selects that node.
        /// </summary>
        private void HandleMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
            {
                return;
            }
            TreeNode node = owner.treeView.GetNodeAt(e.X, e.Y);
            if (node != null)
            {
                owner.treeView.SelectedNode = node;
                owner.treeView.ContextMenu = owner.MenuFor(((NodeKey)node.Tag).NodeType());
            }
            else
            {
                owner.treeView.ContextMenu = null;
            }
        }

        /// <summary>
        /// Accepts documents (a list of their ids) over a search or a folder, where they can be moved to.
        /// </summary>
        private void HandleDragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            if (e.Data.GetDataPresent(typeof(ArrayList)))
            {
                TreeNode target = owner.GetNodeAtScreenPoint(e.X, e.Y);
                if (target != null && IsDocumentContainer(((NodeKey)target.Tag).NodeType()))
                {
                    e.Effect = DragDropEffects.Move;
                }
            }
        }
    }
}
