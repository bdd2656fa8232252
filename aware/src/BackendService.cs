using System;
using System.Collections;
using com.renbeNor.aware.domainFacade;

/// <summary>
/// The workspace as the views see it: its tree of projects, searches and folders, their names and
/// notes, the archives, undo and redo, and the notifications for the user.
/// </summary>
public class BackendService
{
	public delegate void NotificationHandler();
	public delegate void ChangeCallback(ulong nodeId, BackendService.DocumentChangedArgs args);
	public delegate void ViewEventHandler(ulong id, BackendService.ViewEventInfo info);

	private static BackendService instance = null;
	private static object syncRoot = new object();

	// the name and view handlers, all under the key 0; EventBridge hands each call to the thread of its control
	private EventBridge changeCallbacks = new EventBridge();
	private EventBridge viewEventHandlers = new EventBridge();
	private ushort lastContext;

	private BackendService()
	{
	}

	public static BackendService GetInstance()
	{
		lock (syncRoot)
		{
			if (instance == null)
			{
				instance = new BackendService();
			}
			return instance;
		}
	}

	#region Workspace

	/// <summary>
	/// Loads the workspace and starts following its changes.
	/// </summary>
	public void OpenWorkspace()
	{
		ConnectionState state = ConnectionState.GetInstance();
		state.Load();
		Watch(state.GetProfile());
	}

	/// <summary>
	/// Ends the work with the workspace, saving it when asked.
	/// </summary>
	public void CloseWorkspace(bool save)
	{
		if (save)
		{
			ConnectionState.GetInstance().Save();
		}
	}

	/// <summary>
	/// The workspace with its projects, searches and folders.
	/// </summary>
	public ItemNode GetRootNode()
	{
		return new ItemNode(ConnectionState.GetInstance().GetProfile());
	}

	public void RenameItem(ulong nodeId, string label, ushort context)
	{
		FileSystemNode node = (FileSystemNode)IdentifiedObject.GetByUid(nodeId);
		DocumentItem parent = node.Parent() as DocumentItem;
		if (parent == null)
		{
			throw new ValidationException("The workspace cannot be renamed.");
		}
		CommandHistory.Instance().Record(new DocumentItem.RenameChildCommand(parent, node, label, null), "rename " + node.GetLabel(), context);
	}

	public string GetAnnotation(ulong nodeId)
	{
		return Annotated(nodeId).Annotation;
	}

	public void SaveAnnotation(ulong nodeId, string text)
	{
		Annotated(nodeId).Annotation = text;
	}

	private static IAnnotatable Annotated(ulong nodeId)
	{
		IAnnotatable node = IdentifiedObject.GetByUid(nodeId) as IAnnotatable;
		if (node == null)
		{
			throw new ValidationException("The item has no annotation.");
		}
		return node;
	}

	/// <summary>
	/// Adds a new search to the project, or to the first project of the workspace.
	/// </summary>
	public void AddSearch(ushort context, ulong nodeId)
	{
		AnnotatedDocument project = IdentifiedObject.GetByUid(nodeId) as AnnotatedDocument;
		if (project == null)
		{
			project = ((ProjectCollection)IdentifiedObject.GetByUid(nodeId))[0];
		}
		CommandHistory.Instance().Record(new SearchGroup.AddSearchCommand(project.GetSearchGroup(), project, null), "add search", context);
	}

	/// <summary>
	/// Imports the archive of a whole workspace into the workspace.
	/// </summary>
	public bool ImportWorkspace(ushort context, object archivePath)
	{
		ArrayList projects;
		ArrayList libraryResults;
		ProjectImporter.Instance.Import(ConnectionState.GetInstance(), (string)archivePath, out libraryResults, out projects);
		return projects != null;
	}

	/// <summary>
	/// Imports the archive of a search into the project.
	/// </summary>
	public void ImportSearch(ushort context, ulong projectId, object archivePath)
	{
		SearchQuery search;
		ProjectImporter.Instance.ImportSection((AnnotatedDocument)IdentifiedObject.GetByUid(projectId), (string)archivePath, out search);
	}

	#endregion

	#region Undo and redo

	/// <summary>
	/// Whether there is a change to undo.
	/// </summary>
	public bool CanUndo(ushort context)
	{
		lastContext = context;
		return CommandHistory.Instance().CanUndo(context);
	}

	/// <summary>
	/// Whether there is a change to redo.
	/// </summary>
	public bool CanRedo(ushort context)
	{
		lastContext = context;
		return CommandHistory.Instance().CanRedo(context);
	}

	/// <summary>
	/// Undoes the last change.
	/// </summary>
	public void Undo(ushort context)
	{
		CommandHistory.Instance().Undo(context);
	}

	/// <summary>
	/// Redoes the last undone change.
	/// </summary>
	public void Redo(ushort context)
	{
		CommandHistory.Instance().Redo(context);
	}

	/// <summary>
	/// What undo would undo, or an empty text.
	/// </summary>
	public string GetUndoDescription()
	{
		string description = CommandHistory.Instance().UndoDescription(lastContext);
		return description == null ? string.Empty : description;
	}

	/// <summary>
	/// What redo would redo, or an empty text.
	/// </summary>
	public string GetRedoDescription()
	{
		string description = CommandHistory.Instance().RedoDescription(lastContext);
		return description == null ? string.Empty : description;
	}

	#endregion

	#region Notifications

	/// <summary>
	/// The notifications for the user.
	/// </summary>
	public ArrayList GetNotifications()
	{
		return ConnectionState.GetInstance().GetNetworkState().GetNotifications();
	}

	/// <summary>
	/// When the last notification came.
	/// </summary>
	public DateTime GetNotificationDate()
	{
		return ConnectionState.GetInstance().GetNetworkState().GetLastNotified();
	}

	/// <summary>
	/// Tells the handler when a notification comes.
	/// </summary>
	public void AddNotificationHandler(NotificationHandler handler)
	{
		ConnectionState.GetInstance().GetNetworkState().Notified += Notified(handler);
	}

	public void RemoveNotificationHandler(NotificationHandler handler)
	{
		ConnectionState.GetInstance().GetNetworkState().Notified -= Notified(handler);
	}

	private static ConnectionState.NetworkState.NotifiedHandler Notified(NotificationHandler handler)
	{
		return (ConnectionState.NetworkState.NotifiedHandler)Delegate.CreateDelegate(typeof(ConnectionState.NetworkState.NotifiedHandler), handler.Target, handler.Method);
	}

	#endregion

	#region Change events

	public void AddChangeCallback(ChangeCallback callback)
	{
		lock (syncRoot)
		{
			changeCallbacks.AddDelegate(0, 0, callback);
		}
	}

	public void RemoveChangeCallback(ChangeCallback callback)
	{
		lock (syncRoot)
		{
			changeCallbacks.RemoveDelegate(0, callback);
		}
	}

	public void AddViewEventHandler(ViewEventHandler handler)
	{
		lock (syncRoot)
		{
			viewEventHandlers.AddDelegate(0, 0, handler);
		}
	}

	public void RemoveViewEventHandler(ViewEventHandler handler)
	{
		lock (syncRoot)
		{
			viewEventHandlers.RemoveDelegate(0, handler);
		}
	}

	private static void Notify(EventBridge handlers, object[] args)
	{
		Delegate handler = null;
		lock (syncRoot)
		{
			EventBridge.Presentation entry = handlers[0];
			if (entry != null)
			{
				handler = entry.Delegate;
			}
		}
		EventBridge.Invoke(handler, args);
	}

	/// <summary>
	/// Follows the names and the children of the node and of everything below it.
	/// </summary>
	private void Watch(FileSystemNode node)
	{
		DocumentItem item = node as DocumentItem;
		if (item == null)
		{
			return;
		}
		item.DirectoryObjectNameChangedEvent += new DocumentItem.DirectoryObjectNameChangedEventHandler(OnNameChanged);
		if (item is ProjectCollection)
		{
			ProjectCollection projects = (ProjectCollection)item;
			projects.AddProjectChangedHandler(new ProjectCollection.ProjectChangedHandler(OnProjectChanged));
			for (int i = 0; i < projects.Count; i++)
			{
				Watch(projects[i]);
			}
		}
		else if (item is AnnotatedDocument)
		{
			AnnotatedDocument project = (AnnotatedDocument)item;
			project.GetSearchGroup().AddChangedHandler(new SearchGroup.SearchChangedHandler(OnSearchChanged));
			Watch(project.GetSearchGroup());
			project.GetResultStore().AddResourceFolderChangedHandler(new SearchResultsStore.ResourceFolderChangedHandler(OnFolderChanged));
			Watch(project.GetResultStore());
		}
		else if (item is SearchResultsStore)
		{
			foreach (ResourceFolder folder in ((SearchResultsStore)item).GetResourceFolders())
			{
				Watch(folder);
			}
		}
	}

	private void OnNameChanged(DocumentItem sender, DocumentItem.DirectoryObjectEventArgs args)
	{
		Notify(changeCallbacks, new object[] { args.Child.UID, new DocumentChangedArgs(args.OldName, args.NewName) });
	}

	private void OnProjectChanged(ProjectCollection sender, ProjectCollection.ProjectChangedEventArgs args)
	{
		bool added = args.GetAction() == ProjectCollection.ProjectChangedEventArgs.ProjectChangeAction.Added;
		ViewChanged(sender.UID, args.Project, added, args.Index);
	}

	private void OnSearchChanged(AnnotatedDocument sender, SearchGroup.SearchChangedEventArgs args)
	{
		SearchGroup.SearchChangedEventArgs.SearchAction action = args.SearchEvent;
		if (action != SearchGroup.SearchChangedEventArgs.SearchAction.LAUNCH_SEARCH)
		{
			ViewChanged(sender.UID, args.Search, action == SearchGroup.SearchChangedEventArgs.SearchAction.SEARCH_ADDED, args.Index);
		}
	}

	private void OnFolderChanged(AnnotatedDocument sender, SearchResultsStore.ResourceFolderChangedEventArgs args)
	{
		bool added = args.GetAction() == SearchResultsStore.ResourceFolderChangedEventArgs.ResourceFolderChangeAction.Added;
		ViewChanged(sender.UID, args.ResourceFolder, added, args.Index);
	}

	private void ViewChanged(ulong parentId, FileSystemNode node, bool added, int index)
	{
		if (added)
		{
			Watch(node);
		}
		ItemNode item = new ItemNode(node);
		Notify(viewEventHandlers, new object[] { node.UID, new ViewEventInfo(item, parentId, added, index) });
		if (!added)
		{
			Removed(item);
		}
	}

	/// <summary>
	/// Tells the listeners of the removed item and of everything below it.
	/// </summary>
	private static void Removed(ItemNode item)
	{
		DataFacade.GetInstance().NodeRemoved(item.GetUid());
		foreach (ItemNode child in item.GetChildren())
		{
			Removed(child);
		}
	}

	#endregion

	#region Nested types

	/// <summary>
	/// An item of the workspace tree.
	/// </summary>
	public class ItemNode
	{
		public enum ItemKind
		{
			Workspace,
			Project,
			Search,
			Folder
		}

		private ulong uid;
		private string label;
		private ItemKind kind;
		private ArrayList children;

		public ItemNode(FileSystemNode node)
		{
			uid = node.UID;
			label = node.GetLabel();
			children = new ArrayList();
			if (node is ProjectCollection)
			{
				kind = ItemKind.Workspace;
				ProjectCollection projects = (ProjectCollection)node;
				for (int i = 0; i < projects.Count; i++)
				{
					children.Add(new ItemNode(projects[i]));
				}
			}
			else if (node is AnnotatedDocument)
			{
				kind = ItemKind.Project;
				AnnotatedDocument project = (AnnotatedDocument)node;
				for (int i = 0; i < project.GetSearchGroup().Count; i++)
				{
					children.Add(new ItemNode(project.GetSearchGroup().GetChildAt(i)));
				}
				foreach (ResourceFolder folder in project.GetResultStore().GetResourceFolders())
				{
					children.Add(new ItemNode(folder));
				}
			}
			else if (node is SearchQuery)
			{
				kind = ItemKind.Search;
			}
			else
			{
				kind = ItemKind.Folder;
				foreach (ResourceFolder folder in ((ResourceFolder)node).GetChildFolders())
				{
					children.Add(new ItemNode(folder));
				}
			}
		}

		public ulong GetUid()
		{
			return uid;
		}

		public string GetLabel()
		{
			return label;
		}

		public ItemKind GetKind()
		{
			return kind;
		}

		public IList GetChildren()
		{
			return ArrayList.ReadOnly(children);
		}
	}

	/// <summary>
	/// A change of the name of an item.
	/// </summary>
	public class DocumentChangedArgs : EventArgs
	{
		private string oldName;
		private string newName;

		public DocumentChangedArgs(string oldName, string newName)
		{
			this.oldName = oldName;
			this.newName = newName;
		}

		public string GetOldName()
		{
			return oldName;
		}

		public string GetNewName()
		{
			return newName;
		}
	}

	/// <summary>
	/// An item added to or removed from the tree.
	/// </summary>
	public class ViewEventInfo : EventArgs
	{
		private ItemNode node;
		private ulong parentId;
		private bool added;
		private int index;

		public ViewEventInfo(ItemNode node, ulong parentId, bool added, int index)
		{
			this.node = node;
			this.parentId = parentId;
			this.added = added;
			this.index = index;
		}

		public ItemNode Node
		{
			get { return node; }
		}

		public ulong ParentId
		{
			get { return parentId; }
		}

		public bool IsAdded
		{
			get { return added; }
		}

		public int Index
		{
			get { return index; }
		}
	}

	#endregion
}
