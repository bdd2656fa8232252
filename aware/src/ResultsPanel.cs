/*
 * Shows the backend's item hierarchy as a tree with per-kind context menus, and publishes its
 * selection to the rest of the program through a nested controller. The panel builds the tree
 * control, its image list and four context menus, and then creates a TreeController that hooks
 * tree events, backend callbacks and a blink timer, and hands the menu items to the command
 * registry. Backend callbacks are forwarded with BeginInvoke so node text and icons change on the
 * control's thread. Ids are mapped to tree nodes under a lock. Disposal swaps in an owner-less
 * controller if this one is the global selection, and then detaches every hook.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

public partial class ResultsPanel : System.Windows.Forms.UserControl {
    private static IDictionary ImageIndexByKind;
    /// <summary>
    /// Created in the constructor and set to null in Dispose, so any use after disposal meets a
    /// null reference.
    /// </summary>
    private TreeController controller;
    private TreeView treeView;
    private ImageList iconList;
    /// <summary>
    /// Owns the image list so that disposing the container in Dispose also releases the icons.
    /// </summary>
    private IContainer components;
    private ContextMenu nodeMenu;
    private MenuItem openMenuItem;
    private MenuItem copyMenuItem;
    private MenuItem nodeSeparator1;
    private MenuItem assignMenuItem;
    private MenuItem operationMenuItem;
    private MenuItem importMenuItem;
    private MenuItem nodeSeparator2;
    private MenuItem deleteMenuItem;
    private MenuItem renameMenuItem;
    private MenuItem nodeSeparator3;
    private MenuItem forwardMenuItem;
    private ContextMenu searchMenu;
    private MenuItem searchAssignMenuItem;
    private MenuItem exportTermsMenuItem;
    private MenuItem searchSeparator1;
    private MenuItem searchDeleteMenuItem;
    private MenuItem searchRenameMenuItem;
    private MenuItem searchSeparator2;
    private MenuItem searchForwardMenuItem;
    private ContextMenu folderMenu;
    private MenuItem folderOpenMenuItem;
    private MenuItem folderSeparator1;
    private MenuItem folderAssignMenuItem;
    private MenuItem exportNodeMenuItem;
    private MenuItem folderSeparator2;
    private MenuItem folderDeleteMenuItem;
    private MenuItem folderRenameMenuItem;
    private ContextMenu rootMenu;
    private MenuItem rootAssignMenuItem;

    private static bool initialized = false;

    /// <summary>
    /// Order matters: the tree and the menus must exist before the controller is built, because its
    /// constructor subscribes to treeView events and passes the menu item fields to the command
    /// registry. The controller becomes the global selection only when none is set or the current
    /// one reports it is not attached, so a live panel's controller is never replaced by a later
    /// one.
    /// </summary>
    public ResultsPanel() {
        PrepareControl();
        InitializeTree();
        CreateContextMenus();
        controller = new TreeController(this);
        if (!ServiceLocator.HasTreeViewSelection() || !TreeController.IsAttached(ServiceLocator.GetTreeViewSelection())) {
            ServiceLocator.SetTreeViewSelectionInstance(controller);
        }
    }

    /// <summary>
    /// A controller built with a null owner returns defaults from its getters and throws
    /// ValidationException from the handler and restore methods. Installing one keeps the global
    /// selection from pointing at a disposed tree, and it is done only when this panel's controller
    /// is the one registered.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (disposing) {
            if ((object)ServiceLocator.GetTreeViewSelection() == controller) {
                ServiceLocator.SetTreeViewSelectionInstance(new TreeController(null));
            }
            controller.Detach();
            controller = null;
            if (components != null) {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Both indexes are set so the icon looks the same whether or not the node is selected. A null
    /// node, such as an id with no node in the tree, is ignored.
    /// </summary>
    protected virtual void SetSearchIcon(TreeNode node, int newIcon) {
        if (node != null) {
            node.SelectedImageIndex = newIcon;
            node.ImageIndex = newIcon;
        }
    }

    /// <summary>
    /// The tree is cleared inside one update batch. Each node is then inserted through InsertNode,
    /// which selects and focuses it, so after the loop the last entry in the list is the selected
    /// node. An empty list leaves the tree empty.
    /// </summary>
    private void RebuildTree(ArrayList nodes) {
        treeView.BeginUpdate();
        treeView.Nodes.Clear();
        treeView.EndUpdate();
        for (int count = nodes.Count, index = 0; index < count; index++) {
            InsertNode((TreeNode)nodes[index], treeView.Nodes, index);
        }
    }

    /// <summary>
    /// A null node falls back to the first top-level node. On an empty tree nothing is selected.
    /// The chosen node is expanded so its children show at once.
    /// </summary>
    private void SelectNode(TreeNode node) {
        if (node == null) {
            node = treeView.Nodes.Count > 0 ? treeView.Nodes[0] : null;
        }
        if (node != null) {
            treeView.SelectedNode = node;
            treeView.SelectedNode.Expand();
        }
    }

    /// <summary>
    /// The items get no text or click handlers here. RegisterMenuItems passes them to command types
    /// by field, so the fields must be set before the controller exists. The order in each AddRange
    /// is the display order, and the separators are ordinary items given the decoded separator
    /// text.
    /// </summary>
    private void CreateContextMenus() {
        nodeMenu = new ContextMenu();
        copyMenuItem = new MenuItem();
        openMenuItem = new MenuItem();
        nodeSeparator1 = new MenuItem();
        nodeSeparator1.Text = StringDecoder.Decode("w");
        assignMenuItem = new MenuItem();
        operationMenuItem = new MenuItem();
        importMenuItem = new MenuItem();
        nodeSeparator2 = new MenuItem();
        nodeSeparator2.Text = StringDecoder.Decode("w");
        deleteMenuItem = new MenuItem();
        renameMenuItem = new MenuItem();
        nodeSeparator3 = new MenuItem();
        nodeSeparator3.Text = StringDecoder.Decode("w");
        forwardMenuItem = new MenuItem();
        nodeMenu.MenuItems.AddRange(new MenuItem[] {
            copyMenuItem,
            openMenuItem,
            nodeSeparator1,
            assignMenuItem,
            operationMenuItem,
            importMenuItem,
            nodeSeparator2,
            deleteMenuItem,
            renameMenuItem,
            nodeSeparator3,
            forwardMenuItem
        });

        // Menu for search nodes. It reuses the assign, delete, rename and forward commands through
        // separate items, because a MenuItem can sit in only one menu.
        searchMenu = new ContextMenu();
        searchAssignMenuItem = new MenuItem();
        exportTermsMenuItem = new MenuItem();
        searchSeparator1 = new MenuItem();
        searchSeparator1.Text = StringDecoder.Decode("w");
        searchDeleteMenuItem = new MenuItem();
        searchRenameMenuItem = new MenuItem();
        searchSeparator2 = new MenuItem();
        searchSeparator2.Text = StringDecoder.Decode("w");
        searchForwardMenuItem = new MenuItem();
        searchMenu.MenuItems.AddRange(new MenuItem[] {
            searchAssignMenuItem,
            exportTermsMenuItem,
            searchSeparator1,
            searchDeleteMenuItem,
            searchRenameMenuItem,
            searchSeparator2,
            searchForwardMenuItem
        });

        // Menu for folder nodes, with open, assign, export, delete and rename.
        folderMenu = new ContextMenu();
        folderOpenMenuItem = new MenuItem();
        folderSeparator1 = new MenuItem();
        folderSeparator1.Text = StringDecoder.Decode("w");
        folderAssignMenuItem = new MenuItem();
        exportNodeMenuItem = new MenuItem();
        folderSeparator2 = new MenuItem();
        folderSeparator2.Text = StringDecoder.Decode("w");
        folderDeleteMenuItem = new MenuItem();
        folderRenameMenuItem = new MenuItem();
        folderMenu.MenuItems.AddRange(new MenuItem[] {
            folderOpenMenuItem,
            folderSeparator1,
            folderAssignMenuItem,
            exportNodeMenuItem,
            folderSeparator2,
            folderDeleteMenuItem,
            folderRenameMenuItem
        });

        // Menu for the root node, which only offers assignment.
        rootMenu = new ContextMenu();
        rootAssignMenuItem = new MenuItem();
        rootMenu.MenuItems.AddRange(new MenuItem[] {
            rootAssignMenuItem
        });
    }

    /// <summary>
    /// Drag event coordinates are screen-relative, so they are converted to tree client coordinates
    /// before hit testing. The result is null over empty space.
    /// </summary>
    private TreeNode GetNodeAtScreenPoint(int x, int y) {
        Point point = new Point(x, y);
        point = treeView.PointToClient(point);
        TreeNode node = treeView.GetNodeAt(point);
        return node;
    }

    /// <summary>
    /// Removing a node also removes its subtree from the view. The id index is cleaned separately
    /// by MoveNode.
    /// </summary>
    private void RemoveNode(TreeNodeCollection nodes, TreeNode node) {
        treeView.BeginUpdate();
        nodes.Remove(node);
        treeView.EndUpdate();
    }

    /// <summary>
    /// Inserting expands the whole new subtree, scrolls it into view, selects it and focuses the
    /// tree. Selecting raises AfterSelect, so handlers added through AddAfterSelectionHandler run
    /// for every inserted node.
    /// </summary>
    private void InsertNode(TreeNode node, TreeNodeCollection nodes, int index) {
        treeView.BeginUpdate();
        nodes.Insert(index, node);
        node.ExpandAll();
        node.EnsureVisible();
        treeView.EndUpdate();
        treeView.SelectedNode = node;
        treeView.Focus();
    }

    private void SetNodeText(TreeNode node, string text) {
        if (node != null) {
            node.Text = text;
        }
    }

    /// <summary>
    /// The size set here matches the tree, and the anchors on all four sides make the tree follow
    /// the panel when it is resized.
    /// </summary>
    private void InitializeTree() {
        components = new Container();
        treeView = new TreeView();
        iconList = new ImageList(components);
        SuspendLayout();
        treeView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        treeView.BorderStyle = BorderStyle.FixedSingle;
        // Keeps the selection highlighted when focus moves away, since other parts of the program
        // read the selected node.
        treeView.HideSelection = false;
        treeView.ImageList = iconList;
        // Enables in-place renaming, which is gated by HandleBeforeLabelEdit and handled by
        // HandleLabelEdited.
        treeView.LabelEdit = true;
        treeView.Location = new Point(0, 0);
        treeView.Name = StringDecoder.Decode("\u0005.(??\u000C3?-");
        treeView.Size = new Size(224, 344);
        treeView.TabIndex = 0;
        iconList.ImageSize = new Size(24, 24);
        // the node images are looked up by a hidden name: blank placeholders stand in for them
        for (int index = 0; index < NodeImageCount; index++) {
            iconList.Images.Add(new Bitmap(24, 24));
        }
        // The index positions matter: the icon code sets 3 and 4 directly as search icon indexes.
        iconList.TransparentColor = Color.Transparent;
        Controls.Add(treeView);
        Name = StringDecoder.Decode("\u0015,?(,3?-\u000E(??");
        Size = new Size(224, 344);
        ResumeLayout(false);
    }

    private partial class TreeController : ITreeViewSelection {
        private ResultsPanel owner;
        private System.Timers.Timer searchTimer;
        private object syncRoot;
        /// <summary>
        /// Maps backend item ids to their TreeNode. It is read by every id-based update and cleared
        /// by ForgetNodeId.
        /// </summary>
        private NodeMap nodeIndex;
        /// <summary>
        /// Holds the ids of searches whose icons blink. The timer stops once it is empty.
        /// </summary>
        private ButtonTracker pendingSearches;

        /// <summary>
        /// With a null owner no handlers or menu items are hooked, which makes the placeholder that
        /// Dispose installs inert.
        /// </summary>
        public TreeController(ResultsPanel tree) {
            owner = tree;
            pendingSearches = new ButtonTracker();
            searchTimer = new System.Timers.Timer();
            syncRoot = new object();
            nodeIndex = new NodeMap();
            if (owner != null) {
                AttachHandlers();
                RegisterMenuItems();
            }
        }

        /// <summary>
        /// Undoes the constructor's hooks and forgets every tracked search folder id. The keys are
        /// copied into a new ArrayList first, because ForgetNodeId changes the collection being
        /// walked.
        /// </summary>
        public void Detach() {
            if (owner != null) {
                DetachHandlers();
                UnregisterMenuItems();
                foreach (ulong id in new ArrayList(searchFolders.Keys)) {
                    ForgetNodeId(id);
                }
            }
        }

        /// <summary>
        /// Each node's Tag is a NodeKey, and the type comes from it. With no owner or no selection,
        /// the kind's default value is returned.
        /// </summary>
        public BackendService.ItemNode.ItemKind GetSelectedNodeType() {
            BackendService.ItemNode.ItemKind kind = default(BackendService.ItemNode.ItemKind);
            if (owner != null) {
                TreeNode node = SelectedNode;
                if (node != null) {
                    kind = ((NodeKey)node.Tag).NodeType();
                }
            }
            return kind;
        }

        public void AddAfterSelectionHandler(TreeViewEventHandler handler) {
            if (owner == null) {
                throw new ValidationException(StringDecoder.Decode(""));
            }
            owner.treeView.AfterSelect += handler;
        }

        public void RemoveAfterSelectionHandler(TreeViewEventHandler handler) {
            if (owner == null) {
                throw new ValidationException(StringDecoder.Decode(""));
            }
            owner.treeView.AfterSelect -= handler;
        }

        /// <summary>
        /// Precondition: the tree must be empty, so this runs once on a fresh panel. The tree is
        /// rebuilt from the backend root, and then the saved tag path is followed from the top
        /// level down, stopping at the first tag with no match. The finally block makes sure a node
        /// is always selected, falling back to the first node, even if the walk throws.
        /// </summary>
        public void RestoreDisplayState(ArrayList nodePath) {
            if (owner == null) {
                throw new ValidationException(StringDecoder.Decode(""));
            }
            if (owner.treeView.Nodes.Count > 0) {
                throw new ValidationException(StringDecoder.Decode(""));
            }
            LoadSearchStates();
            TreeNode node = null;
            try {
                // an empty path, as a tree without its window gives, selects the first node as no path does
                if (nodePath != null && nodePath.Count > 0) {
                    IEnumerator path = nodePath.GetEnumerator();
                    path.MoveNext();
                    // Example: for the path [A, B, C], A is matched among the top-level nodes, B
                    // among A's children and C among B's. If B is missing, the walk stops with a
                    // null node and the first node is selected.
                    node = FindChildByTag(owner.treeView.Nodes, path.Current);
                    while (path.MoveNext()) {
                        if (node == null) {
                            break;
                        }
                        node = FindChildByTag(node.Nodes, path.Current);
                    }
                }
            } finally {
                owner.SelectNode(node);
            }
        }

        /// <summary>
        /// Builds the tag path root-first by climbing Parent links from the selection. A node C
        /// under B under A gives [A, B, C]. With no selection the list is [null]. Passed to
        /// RestoreDisplayState, that matches no tag and leads to the first-node fallback.
        /// </summary>
        public ArrayList GetDisplayState() {
            ArrayList state = new ArrayList();
            if (owner != null) {
                TreeNode node = owner.treeView.SelectedNode;
                state.Insert(0, node == null ? null : node.Tag);
                while (node != null) {
                    node = node.Parent;
                    if (node != null) {
                        state.Insert(0, node.Tag);
                    }
                }
            }
            return state;
        }

        public bool TreeViewContainsFocus {
            get {
                return owner != null && owner.treeView.ContainsFocus;
            }
        }

        /// <summary>
        /// Returns 0 when there is no owner or no selection. InsertItemNode and MoveNode also read
        /// 0 as meaning no parent.
        /// </summary>
        public ulong SelectedNodeId {
            get {
                ulong id = 0ul;
                if (owner != null) {
                    TreeNode node = SelectedNode;
                    if (node != null) {
                        id = ((NodeKey)node.Tag).NodeId();
                    }
                }
                return id;
            }
        }

        /// <summary>
        /// Falls back to a fixed decoded name when nothing is selected or there is no owner.
        /// </summary>
        public string SelectedNodeName {
            get {
                string name = StringDecoder.Decode("f/4145-4d");
                if (owner != null) {
                    TreeNode node = SelectedNode;
                    if (node != null) {
                        name = node.Text;
                    }
                }
                return name;
            }
        }

        /// <summary>
        /// A quick-search id takes precedence. Only when it is 0 is the selected node's id checked
        /// for a running search.
        /// </summary>
        public bool IsSearching {
            get {
                bool searching = false;
                if (owner != null) {
                    ulong id = ServiceLocator.GetQuickSearchSource().QuickSearchUid;
                    if (id == 0ul) {
                        id = SelectedNodeId;
                    }
                    searching = DataFacade.GetInstance().FindRunningSearch(id) != null;
                }
                return searching;
            }
        }

        /// <summary>
        /// Reads the tracker under the lock because the blink timer changes state from another
        /// thread.
        /// </summary>
        public bool IsAnySearchRunning {
            get {
                lock (syncRoot) {
                    return pendingSearches.GetItems().Count > 0;
                }
            }
        }

        public TreeNode SelectedNode {
            get {
                if (owner != null) {
                    return owner.treeView.SelectedNode;
                }
                return null;
            }
        }

        private TreeNode FindNodeById(ulong id) {
            lock (syncRoot) {
                return (TreeNode)nodeIndex.Get(id);
            }
        }

        /// <summary>
        /// Returns the first node whose tag equals the given one. A null tag never matches, since
        /// the comparison is made on the node's tag.
        /// </summary>
        private TreeNode FindChildByTag(TreeNodeCollection nodes, object tag) {
            TreeNode found = null;
            foreach (TreeNode node in nodes) {
                if (node.Tag.Equals(tag)) {
                    found = node;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// The whole tree is built from the backend's single root item, so after RebuildTree that
        /// root node ends up selected.
        /// </summary>
        private void LoadSearchStates() {
            BackendService.ItemNode root = BackendService.GetInstance().GetRootNode();
            ArrayList nodes = new ArrayList();
            nodes.Add(CreateNode(root, null));
            owner.RebuildTree(nodes);
        }

        /// <summary>
        /// Drag and drop are enabled only on an STA thread, because Windows Forms OLE drag and drop
        /// needs one. DetachHandlers applies the same check so that the adds and removes match. The
        /// timer is only configured with a 500 ms interval here and is not started.
        /// </summary>
        private void AttachHandlers() {
            owner.treeView.AfterLabelEdit += new NodeLabelEditEventHandler(HandleLabelEdited);
            owner.treeView.BeforeLabelEdit += new NodeLabelEditEventHandler(HandleBeforeLabelEdit);
            owner.treeView.MouseDown += new MouseEventHandler(HandleMouseDown);
            owner.treeView.KeyUp += new KeyEventHandler(HandleKeyUp);
            owner.treeView.HelpRequested += new HelpEventHandler(HandleHelpRequested);
            if (FormStyler.IsStaThread()) {
                owner.treeView.AllowDrop = true;
                owner.treeView.DragDrop += new DragEventHandler(HandleDragDrop);
                owner.treeView.DragOver += new DragEventHandler(HandleDragOver);
            }
            BackendService backend = BackendService.GetInstance();
            backend.AddChangeCallback(new BackendService.ChangeCallback(ShowItemChange));
            backend.AddViewEventHandler(new BackendService.ViewEventHandler(ShowItemResult));
            lock (syncRoot) {
                searchTimer.Elapsed += new System.Timers.ElapsedEventHandler(HandleSearchTimerElapsed);
                searchTimer.Interval = 500;
            }
        }

        /// <summary>
        /// Removing with new delegate instances works because delegates compare equal by target and
        /// method. The timer is stopped before its handler is removed, so no further blinks run.
        /// </summary>
        private void DetachHandlers() {
            owner.treeView.AfterLabelEdit -= new NodeLabelEditEventHandler(HandleLabelEdited);
            owner.treeView.BeforeLabelEdit -= new NodeLabelEditEventHandler(HandleBeforeLabelEdit);
            owner.treeView.MouseDown -= new MouseEventHandler(HandleMouseDown);
            owner.treeView.KeyUp -= new KeyEventHandler(HandleKeyUp);
            BackendService backend = BackendService.GetInstance();
            backend.RemoveChangeCallback(new BackendService.ChangeCallback(ShowItemChange));
            backend.RemoveViewEventHandler(new BackendService.ViewEventHandler(ShowItemResult));
            owner.treeView.HelpRequested -= new HelpEventHandler(HandleHelpRequested);
            if (FormStyler.IsStaThread()) {
                owner.treeView.DragDrop -= new DragEventHandler(HandleDragDrop);
                owner.treeView.DragOver -= new DragEventHandler(HandleDragOver);
            }
            searchTimer.Stop();
            searchTimer.Elapsed -= new System.Timers.ElapsedEventHandler(HandleSearchTimerElapsed);
        }

        /// <summary>
        /// Binds each command type to the menu items that trigger it. One command can serve items
        /// in several menus, so delete, for example, receives the node, search and folder items
        /// together. UnregisterMenuItems must release exactly the same pairs.
        /// </summary>
        private void RegisterMenuItems() {
            CommandRegistry registry = CommandRegistry.GetInstance();
            registry.Execute(typeof(SelectNodeCommand), new object[] { owner.openMenuItem, owner.folderOpenMenuItem });
            registry.Execute(typeof(CopyNodeCommand), new object[] { owner.copyMenuItem });
            registry.Execute(typeof(DeleteNodeCommand), new object[] { owner.deleteMenuItem, owner.searchDeleteMenuItem, owner.folderDeleteMenuItem });
            registry.Execute(typeof(AssignDocumentsCommand), new object[] { owner.searchAssignMenuItem, owner.folderAssignMenuItem, owner.assignMenuItem, owner.rootAssignMenuItem });
            registry.Execute(typeof(SelectedNodeOperation), new object[] { owner.operationMenuItem });
            registry.Execute(typeof(ImportNodeCommand), new object[] { owner.importMenuItem });
            registry.Execute(typeof(ExportTermsCommand), new object[] { owner.exportTermsMenuItem });
            registry.Execute(typeof(ExportNodeCommand), new object[] { owner.exportNodeMenuItem });
            registry.Execute(typeof(RenameNodeCommand), new object[] { owner.renameMenuItem, owner.searchRenameMenuItem, owner.folderRenameMenuItem });
            registry.Execute(typeof(ForwardCommand), new object[] { owner.forwardMenuItem, owner.searchForwardMenuItem });
        }

        /// <summary>
        /// Mirrors RegisterMenuItems item by item. It returns early when the registry holds no
        /// commands, since there is then no plugin to ask.
        /// </summary>
        private void UnregisterMenuItems() {
            CommandRegistry registry = CommandRegistry.GetInstance();
            if (registry.CommandCount() == 0) {
                return;
            }
            registry.GetPlugin(typeof(SelectNodeCommand)).RemoveAction(owner.openMenuItem);
            registry.GetPlugin(typeof(SelectNodeCommand)).RemoveAction(owner.folderOpenMenuItem);
            registry.GetPlugin(typeof(CopyNodeCommand)).RemoveAction(owner.copyMenuItem);
            registry.GetPlugin(typeof(DeleteNodeCommand)).RemoveAction(owner.deleteMenuItem);
            registry.GetPlugin(typeof(DeleteNodeCommand)).RemoveAction(owner.searchDeleteMenuItem);
            registry.GetPlugin(typeof(DeleteNodeCommand)).RemoveAction(owner.folderDeleteMenuItem);
            registry.GetPlugin(typeof(AssignDocumentsCommand)).RemoveAction(owner.searchAssignMenuItem);
            registry.GetPlugin(typeof(AssignDocumentsCommand)).RemoveAction(owner.folderAssignMenuItem);
            registry.GetPlugin(typeof(AssignDocumentsCommand)).RemoveAction(owner.assignMenuItem);
            registry.GetPlugin(typeof(AssignDocumentsCommand)).RemoveAction(owner.rootAssignMenuItem);
            registry.GetPlugin(typeof(SelectedNodeOperation)).RemoveAction(owner.operationMenuItem);
            registry.GetPlugin(typeof(ImportNodeCommand)).RemoveAction(owner.importMenuItem);
            registry.GetPlugin(typeof(ExportTermsCommand)).RemoveAction(owner.exportTermsMenuItem);
            registry.GetPlugin(typeof(ExportNodeCommand)).RemoveAction(owner.exportNodeMenuItem);
            registry.GetPlugin(typeof(RenameNodeCommand)).RemoveAction(owner.renameMenuItem);
            registry.GetPlugin(typeof(RenameNodeCommand)).RemoveAction(owner.searchRenameMenuItem);
            registry.GetPlugin(typeof(RenameNodeCommand)).RemoveAction(owner.folderRenameMenuItem);
            registry.GetPlugin(typeof(ForwardCommand)).RemoveAction(owner.forwardMenuItem);
            registry.GetPlugin(typeof(ForwardCommand)).RemoveAction(owner.searchForwardMenuItem);
        }

        private ArrayList SnapshotActiveSearches() {
            lock (syncRoot) {
                return new ArrayList(pendingSearches.GetItems());
            }
        }

        /// <summary>
        /// Writes under the same lock that FindNodeById reads with, so the timer thread sees
        /// consistent entries.
        /// </summary>
        private void SetNodeForId(ulong id, TreeNode node) {
            lock (syncRoot) {
                nodeIndex.Insert(id, node);
            }
        }

        /// <summary>
        /// A parentId of 0 inserts at the top level. A parent id missing from the index throws
        /// before any node is created. The new node is selected and focused by InsertNode.
        /// </summary>
        private void InsertItemNode(BackendService.ItemNode item, ulong parentId, int index) {
            TreeNodeCollection nodes = owner.treeView.Nodes;
            TreeNode parent;
            if (parentId != 0ul) {
                parent = FindNodeById(parentId);
                if (parent == null) {
                    throw new ValidationException(StringDecoder.Decode(""));
                }
                nodes = parent.Nodes;
            }
            TreeNode node = CreateNode(item, null);
            owner.InsertNode(node, nodes, index);
        }

        /// <summary>
        /// Every id in the subtree is forgotten, found depth-first with an explicit stack, before
        /// the node is removed from the collection of parentId, or from the top level when parentId
        /// is 0. This keeps no stale id pointing at a detached node. An id that is not in the index
        /// throws.
        /// </summary>
        private void MoveNode(ulong parentId, ulong id) {
            TreeNode node = FindNodeById(id);
            if (node == null) {
                throw new ValidationException(StringDecoder.Decode(""));
            }
            TreeNodeCollection nodes = owner.treeView.Nodes;
            TreeNode parent;
            if (parentId != 0ul) {
                parent = FindNodeById(parentId);
                if (parent == null) {
                    throw new ValidationException(StringDecoder.Decode(""));
                }
                nodes = parent.Nodes;
            }
            Stack pending = new Stack();
            pending.Push(node);
            while (pending.Count > 0) {
                TreeNode current = (TreeNode)pending.Pop();
                NodeKey key = (NodeKey)current.Tag;
                ForgetNodeId(key.NodeId());
                foreach (TreeNode child in current.Nodes) {
                    pending.Push(child);
                }
            }
            owner.RemoveNode(nodes, node);
        }

        /// <summary>
        /// The icon goes on the node that owns the documents, not on the id passed in. If the owner
        /// has 2 documents the icon is 3, and if it has 0 the icon is 4.
        /// </summary>
        private void UpdateSearchIcon(ulong id) {
            DocumentService documents = DocumentService.GetInstance();
            ulong ownerId = documents.FindOwnerUid(id);
            int count = documents.CountDocuments(ownerId);
            int icon = count > 0 ? 3 : 4;
            owner.SetSearchIcon(FindNodeById(ownerId), icon);
        }

        /// <summary>
        /// A null label means the edit ended without a change, and an empty label is refused with
        /// an exception. A new name is sent to the backend and the in-place edit is cancelled, so
        /// the node's text changes only through SetNodeText, for example from UpdateItemNode when a
        /// change callback delivers the new name. A label equal to the current text is left as it
        /// is.
        /// </summary>
        private void HandleLabelEdited(object sender, NodeLabelEditEventArgs e) {
            if (e.Label != null) {
                if (e.Label.Length > 0) {
                    if (!e.Label.Equals(e.Node.Text)) {
                        BackendService.GetInstance().RenameItem(((NodeKey)e.Node.Tag).NodeId(), e.Label, CommandRegistry.ActiveFlags());
                        CommandRegistry.GetInstance().UpdateAll();
                        e.CancelEdit = true;
                        return;
                    }
                } else {
                    e.CancelEdit = true;
                    throw new CategorizedException(StringDecoder.Decode(""));
                }
            } else {
                e.CancelEdit = true;
            }
        }

        /// <summary>
        /// Refreshes the rename command's state before each edit, so renaming follows the command's
        /// current enabled state rather than a stale one.
        /// </summary>
        private void HandleBeforeLabelEdit(object sender, NodeLabelEditEventArgs e) {
            RenameNodeCommand command = (RenameNodeCommand)CommandRegistry.GetInstance().GetPlugin(typeof(RenameNodeCommand));
            command.Update();
            if (!command.IsEnabled()) {
                e.CancelEdit = true;
            }
        }

        /// <summary>
        /// The dragged data is expected as an ArrayList of documents. A drop over empty space,
        /// where no node is hit, does nothing.
        /// </summary>
        private void HandleDragDrop(object sender, DragEventArgs e) {
            ArrayList documents = (ArrayList)e.Data.GetData(typeof(ArrayList));
            TreeNode target = owner.GetNodeAtScreenPoint(e.X, e.Y);
            if (target == null) {
                return;
            }
            ulong targetId = ((NodeKey)target.Tag).NodeId();
            DocumentService.GetInstance().MoveDocuments(CommandRegistry.ActiveFlags(), documents, targetId);
        }

        /// <summary>
        /// Only a plain Delete key, with no modifiers and the tree holding focus, triggers the
        /// delete command on this panel.
        /// </summary>
        private void HandleKeyUp(object sender, KeyEventArgs e) {
            Keys key = e.KeyCode;
            Keys modifiers = e.Modifiers;
            if (owner.treeView.ContainsFocus && key == Keys.Delete && modifiers == Keys.None) {
                CommandRegistry registry = CommandRegistry.GetInstance();
                UiAction action = registry.GetPlugin(typeof(DeleteNodeCommand));
                action.Perform(owner);
            }
        }

        /// <summary>
        /// Runs on a timer thread. The active ids are copied under the lock first, so the loop does
        /// not hold the lock. Each active search node flips between icons 3 and 4 on every 500 ms
        /// tick, and the timer stops itself once no searches remain.
        /// </summary>
        private void HandleSearchTimerElapsed(object sender, System.Timers.ElapsedEventArgs e) {
            ArrayList active = SnapshotActiveSearches();
            TreeNode node;
            if (active.Count == 0) {
                lock (syncRoot) {
                    searchTimer.Stop();
                }
            }
            foreach (ulong id in active) {
                node = FindNodeById(id);
                if (node != null) {
                    if (node.SelectedImageIndex == 3) {
                        owner.SetSearchIcon(node, 4);
                    } else {
                        owner.SetSearchIcon(node, 3);
                    }
                }
            }
        }

        /// <summary>
        /// Marking the event handled keeps the help request from being passed on to parent
        /// controls.
        /// </summary>
        private void HandleHelpRequested(object sender, HelpEventArgs e) {
            Help.ShowHelp(owner, AppStrings.StartupFolderPath, HelpNavigator.Topic, AppStrings.TreeHelp);
            e.Handled = true;
        }

        /// <summary>
        /// Backend callbacks are queued onto the control's thread with BeginInvoke. The caller does
        /// not wait, and the tree is changed only on the thread that created it.
        /// </summary>
        private void ShowItemResult(ulong id, BackendService.ViewEventInfo info) {
            owner.BeginInvoke(new BackendService.ViewEventHandler(ApplyItemResult), new object[] { id, info });
        }

        private void ShowItemChange(ulong id, BackendService.DocumentChangedArgs args) {
            owner.BeginInvoke(new BackendService.ChangeCallback(UpdateItemNode), new object[] { id, args });
        }

        /// <summary>
        /// An id with no node gives a null node, which SetNodeText ignores.
        /// </summary>
        private void UpdateItemNode(ulong id, BackendService.DocumentChangedArgs args) {
            TreeNode node = FindNodeById(id);
            owner.SetNodeText(node, args.GetNewName());
        }

        private void ShowSearchResult(ulong id, DocumentService.DocumentChangedEventArgs args) {
            owner.BeginInvoke(new DocumentService.DocumentChangedDelegate(RefreshSearchIcon), new object[] { id, args });
        }

        /// <summary>
        /// The event arguments are not used. The icon is recomputed from the current document count
        /// of the item's owner.
        /// </summary>
        private void RefreshSearchIcon(ulong id, DocumentService.DocumentChangedEventArgs args) {
            UpdateSearchIcon(id);
        }

        /// <summary>
        /// Queued onto the control's thread like the other callbacks, so the search-match update
        /// runs there.
        /// </summary>
        private void ShowSearchMatch(ulong id) {
            owner.BeginInvoke(new DataFacade.NodeChangedHandler(ApplySearchMatch), new object[] { id });
        }
    }
}
