public interface ITreeViewSelection 
{
  #region Public property members.

  ulong SelectedNodeId   { get; }
  string SelectedNodeName { get; }
  System.Drawing.Image SelectedNodeImage { get; }

  #endregion

  /// <summary>
  /// Queries the selected node to see if it is a document container.
  /// </summary>
  /// <returns>True or false.</returns>
  bool IsDocumentContainerSelected();

  /// <summary>
  /// Queries whether the TreeViewControl (and it's node) contain the focus.
  /// </summary>
  bool TreeViewContainsFocus { get; }

  /// <summary>
  /// Is there a node selected that is editable.
  /// </summary>
  bool IsEditableNodeSelected();

  /// <summary>
  /// Is the tree search still running.
  /// </summary>
  bool IsSearching { get; }

  /// <summary>
  /// Is any search running - tree search or list/other search.
  /// </summary>
  bool IsAnySearchRunning { get; }

  ///<summary>
  /// This exposes the selected node.
  /// </summary>
  System.Windows.Forms.TreeNode SelectedNode { get; }

  System.Collections.ArrayList GetDisplayState();

  void AddAfterSelectionHandler(System.Windows.Forms.TreeViewEventHandler handler);
  void RemoveAfterSelectionHandler(System.Windows.Forms.TreeViewEventHandler handler);

  void RestoreDisplayState(System.Collections.ArrayList nodePath);

}
