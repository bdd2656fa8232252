using com.renbeNor.aware.domain;
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

#region Project Level Classes

/// <summary>
/// Defines the collection of projects kept in the temporary storage folder.
/// </summary>
[Serializable]
public class ProjectCollection : DocumentItem
{
    private ProjectChangedHandler _projectChanged;

    /// <summary>
    /// Creates a project collection that holds one new project.
    /// </summary>
    public ProjectCollection()
        : base(0UL)
    {
        isNameFixed = false;
        isLocationFixed = false;
        UpdateLocation(AwareEnvironment.UserDir, false);

        AnnotatedDocument project = CreateProject();
        m_aChildren.Add(project);
    }

    #region Serialization

    /// <summary>
    /// Initializes a new instance of the ProjectCollection that is deserialized.
    /// </summary>
    /// <param name="info">The serialized data.</param>
    /// <param name="context">The serialization context.</param>
    protected ProjectCollection(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }

    /// <summary>
    /// Populates the <see cref="SerializationInfo"/> with the data needed to serialize the target object.
    /// </summary>
    /// <param name="info">The object to populate with data.</param>
    /// <param name="context">The destination for this serialization.</param>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Get a collection of the children for the project collection.
    /// </summary>
    /// <returns>A collection of <see cref="AnnotatedDocument"/> objects.</returns>
    protected override ICollection GetChildren()
    {
        ArrayList children = new ArrayList();
        children.AddRange(m_aChildren);

        return children;
    }

    /// <summary>
    /// Remove the project child.
    /// </summary>
    /// <param name="child">The project to be removed.</param>
    /// <returns>The index of the child that was removed.</returns>
    protected override int RemoveChild(FileSystemNode child)
    {
        if (child is AnnotatedDocument == false)
        {
            throw new ValidationException(StringDecoder.Decode(""));
        }

        return RemoveProject((AnnotatedDocument)child);
    }

    /// <summary>Inserts the given project as a child at the specified index.</summary>
    /// <param name="child">The <see cref="FileSystemNode"/> to insert</param>
    /// <param name="index">The index where to insert the child</param>
    protected override void InsertChild(FileSystemNode child, int index)
    {
        if (child is AnnotatedDocument == false)
        {
            throw new ValidationException(StringDecoder.Decode(""));
        }

        InsertProject((AnnotatedDocument)child, index);
    }

    /// <summary>Fires the events as a result of an Import of a collection of projects.</summary>
    /// <param name="newChildren">Collection of project objects</param>
    protected override void FireImportedChildrenAddedEvents(IList newChildren)
    {
        ValidationException.RequireNonNull(new object[] { newChildren });
        ValidationException.RequireElementsOfType(newChildren, typeof(AnnotatedDocument));

        if (_projectChanged != null)
        {
            foreach (AnnotatedDocument project in newChildren)
            {
                int index = m_aChildren.IndexOf(project);
                if (index < 0)
                {
                    throw new ValidationException(StringDecoder.Decode(""));
                }

                _projectChanged(this, new ProjectChangedEventArgs(ProjectChangedEventArgs.ProjectChangeAction.Added, project, index));
            }
        }
    }
    #endregion

    #region Project Methods

    /// <summary>
    /// Creates an <see cref="AnnotatedDocument"/> with a unique path in the temporary storage folder.
    /// </summary>
    /// <returns>A new <see cref="AnnotatedDocument"/>.</returns>
    private AnnotatedDocument CreateProject()
    {
        return new AnnotatedDocument(UID, AwareEnvironment.GetUniqueName(GetChildNames(), AwareEnvironment.UserDir, StringDecoder.Decode("\n(50?9.")));
    }

    /// <summary>
    /// Adds a child <see cref="AnnotatedDocument"/> to the collection.
    /// </summary>
    /// <returns>The project that was created.</returns>
    private AnnotatedDocument AddProject()
    {
        AnnotatedDocument project = CreateProject();

        int index = m_aChildren.Add(project);

        if (_projectChanged != null)
        {
            _projectChanged(this, new ProjectChangedEventArgs(ProjectChangedEventArgs.ProjectChangeAction.Added, project, index));
        }

        return (project);
    }

    /// <summary>
    /// Inserts an <see cref="AnnotatedDocument"/> into the specified location within the collection.
    /// </summary>
    /// <param name="project">The project to be inserted.</param>
    /// <param name="index">The position where the project is to be inserted.</param>
    private void InsertProject(AnnotatedDocument project, int index)
    {
        ValidationException.RequireNonNull(new object[] { project });

        if (index == -1)
        {
            throw new ValidationException(StringDecoder.Decode(""));
        }

        m_aChildren.Insert(index, project);

        if (_projectChanged != null)
        {
            _projectChanged(this, new ProjectChangedEventArgs(ProjectChangedEventArgs.ProjectChangeAction.Added, project, index));
        }
    }

    /// <summary>
    /// Removes an <see cref="AnnotatedDocument"/> from the collection.
    /// </summary>
    /// <param name="project">The project to be removed.</param>
    /// <returns>The index of the removed project.</returns>
    public int RemoveProject(AnnotatedDocument project)
    {
        ValidationException.RequireNonNull(new object[] { project });

        int index = m_aChildren.IndexOf(project);
        if (index == -1)
        {
            throw new ValidationException(StringDecoder.Decode("") + project.GetLabel() + StringDecoder.Decode(""));
        }

        m_aChildren.Remove(project);

        if (_projectChanged != null)
        {
            _projectChanged(this, new ProjectChangedEventArgs(ProjectChangedEventArgs.ProjectChangeAction.Removed, project, index));
        }

        return index;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Provides access to the project at the given index.
    /// </summary>
    public AnnotatedDocument this[int index]
    {
        get
        {
            if (index < 0 || index >= Count)
            {
                throw new ValidationException(StringDecoder.Decode("") + index);
            }

            return (AnnotatedDocument)m_aChildren[index];
        }
    }

    /// <summary>
    /// Adds a notification handler.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddProjectChangedHandler(ProjectChangedHandler handler)
    {
        _projectChanged += handler;
    }

    /// <summary>
    /// Removes a notification handler.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveProjectChangedHandler(ProjectChangedHandler handler)
    {
        _projectChanged -= handler;
    }

    #endregion

    /// <summary>
    /// Represents a project being added to or removed from the collection.
    /// </summary>
    public class ProjectChangedEventArgs : EventArgs
    {
        private ProjectChangeAction _action;
        private AnnotatedDocument _project;
        private int _index;

        /// <summary>
        /// Initializes an instance of the project changed event.
        /// </summary>
        /// <param name="action">The kind of change</param>
        /// <param name="project">The project being changed</param>
        /// <param name="index">The index of the project</param>
        public ProjectChangedEventArgs(ProjectChangeAction action, AnnotatedDocument project, int index)
        {
            _action = action;
            _project = project;
            _index = index;
        }

        /// <summary>
        /// Provides the kind of change.
        /// </summary>
        public ProjectChangeAction GetAction()
        {
            return _action;
        }

        /// <summary>
        /// Provides access to the index of the project.
        /// </summary>
        public int Index
        {
            get { return _index; }
        }

        /// <summary>
        /// Provides access to the project.
        /// </summary>
        public AnnotatedDocument Project
        {
            get { return _project; }
        }

        /// <summary>
        /// The kinds of change to the collection.
        /// </summary>
        public enum ProjectChangeAction
        {
            Added = 1,
            Removed = 2
        }
    }

    /// <summary>
    /// Undoable command that adds a new project to the collection.
    /// </summary>
    public class AddProjectAction : UndoableCommand
    {
        private ProjectCollection _receiver;
        private AnnotatedDocument _project;
        private int _index;
        private FileSystemNode.MoveNodeCommand _moveCommand;
        private string _label;

        public AddProjectAction(ProjectCollection receiver, UndoableCommand.LogBlock logInfo)
            : base(logInfo)
        {
            ValidationException.RequireNonNull(new object[] { receiver });

            _project = null;
            _receiver = receiver;
            _index = -1;
            _label = StringDecoder.Decode("");
            _moveCommand = null;
        }

        protected override void InternalExecute()
        {
            try
            {
                _project = _receiver.AddProject();
                _label = _project.GetLabel();
                _index = _receiver.m_aChildren.IndexOf(_project);
            }
            catch (Exception ex)
            {
                if (ex is CriticalException)
                {
                    throw;
                }
                throw new ValidationException(StringDecoder.Decode(""), ex);
            }
        }

        protected override void InternalUndo()
        {
            FileSystemNode.MoveNodeCommand previousMove = _moveCommand;
            _receiver.RemoveProject(_project);
            try
            {
                _moveCommand = new FileSystemNode.MoveNodeCommand(_project, AwareEnvironment.GetUniqueTempFilePath(StringDecoder.Decode("\u000E?7*\n(50?9."), false), Log());
                _moveCommand.Execute();
            }
            catch (Exception)
            {
                _receiver.InsertProject(_project, _index);
                _moveCommand = previousMove;
                throw;
            }
        }

        protected override void InternalRedo()
        {
            _moveCommand.Undo();
            try
            {
                _receiver.InsertProject(_project, _index);
            }
            catch (Exception)
            {
                _moveCommand = new FileSystemNode.MoveNodeCommand(_project, AwareEnvironment.GetUniqueTempFilePath(StringDecoder.Decode("\u000E?7*\n(50?9."), false), Log());
                _moveCommand.Execute();
                throw;
            }
        }

        protected override string GetLoggingInfo()
        {
            if (_label == null)
            {
                throw new ValidationException(StringDecoder.Decode(""));
            }

            return StringDecoder.Decode("") + _label;
        }
    }

    public delegate void ProjectChangedHandler(ProjectCollection sender, ProjectChangedEventArgs args);
}

#endregion

#region Search Results Level Classes

/// <summary>
/// Defines the store of resource folders that belongs to a document.
/// </summary>
[Serializable]
public class SearchResultsStore : DocumentItem
{
    private ResourceFolderChangedHandler _resourceFolderChanged;

    /// <summary>
    /// Creates a store located below the given document.
    /// </summary>
    /// <param name="parent">The document the store belongs to.</param>
    public SearchResultsStore(AnnotatedDocument parent)
        : base(parent.UID)
    {
        isNameFixed = false;

        try
        {
            CreateDirectory(Path.Combine(parent.FullPath(), StringDecoder.Decode("\u0008?)5/(9?)")));
        }
        catch (CategorizedException ex)
        {
            base.ReleaseUid();
            throw new CategorizedException(StringDecoder.Decode(""), ex);
        }
    }

    #region Serialization

    /// <summary>
    /// Initializes a new instance of the SearchResultsStore that is deserialized.
    /// </summary>
    /// <param name="info">The serialized data.</param>
    /// <param name="context">The serialization context.</param>
    protected SearchResultsStore(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }

    /// <summary>
    /// Populates the <see cref="SerializationInfo"/> with the data needed to serialize the target object.
    /// </summary>
    /// <param name="info">The object to populate with data.</param>
    /// <param name="context">The destination for this serialization.</param>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Get a collection of the children for the store.
    /// </summary>
    /// <returns>A collection of <see cref="ResourceFolder"/> objects.</returns>
    protected override ICollection GetChildren()
    {
        ArrayList children = new ArrayList();
        children.AddRange(m_aChildren);

        return children;
    }

    /// <summary>
    /// Remove the resource folder child.
    /// </summary>
    /// <param name="child">The resource folder to be removed.</param>
    /// <returns>The index of the child that was removed.</returns>
    protected override int RemoveChild(FileSystemNode child)
    {
        if (child is ResourceFolder == false)
        {
            throw new ValidationException(StringDecoder.Decode(""));
        }

        AnnotatedDocument parentDocument = Parent() as AnnotatedDocument;
        if (parentDocument == null)
        {
            throw new ValidationException(StringDecoder.Decode(""));
        }

        return RemoveResourceFolder(parentDocument, (ResourceFolder)child);
    }

    /// <summary>Inserts the given resource folder as a child at the specified index.</summary>
    /// <param name="child">The <see cref="FileSystemNode"/> to insert</param>
    /// <param name="index">The index where to insert the child</param>
    protected override void InsertChild(FileSystemNode child, int index)
    {
        if (child is ResourceFolder == false)
        {
            throw new ValidationException(StringDecoder.Decode(""));
        }

        AnnotatedDocument parentDocument = Parent() as AnnotatedDocument;
        if (parentDocument == null)
        {
            throw new ValidationException(StringDecoder.Decode(""));
        }

        InsertResourceFolder(parentDocument, (ResourceFolder)child, index);
    }

    /// <summary>Fires the events as a result of an Import of a collection of resource folders.</summary>
    /// <param name="newChildren">Collection of resource folder objects</param>
    protected override void FireImportedChildrenAddedEvents(IList newChildren)
    {
        ValidationException.RequireNonNull(new object[] { newChildren });
        ValidationException.RequireElementsOfType(newChildren, typeof(ResourceFolder));

        if (newChildren.Count > 1)
        {
            throw new ValidationException(StringDecoder.Decode(""));
        }

        if (_resourceFolderChanged != null)
        {
            foreach (ResourceFolder folder in newChildren)
            {
                int index = m_aChildren.IndexOf(folder);
                if (index < 0)
                {
                    throw new ValidationException(StringDecoder.Decode(""));
                }

                AnnotatedDocument parent = Parent() as AnnotatedDocument;
                if (parent == null)
                {
                    throw new ValidationException(StringDecoder.Decode(""));
                }

                _resourceFolderChanged(parent, new ResourceFolderChangedEventArgs(ResourceFolderChangedEventArgs.ResourceFolderChangeAction.Added, folder, index));
            }
        }
    }
    #endregion

    #region Resource Folder Methods

    /// <summary>
    /// Creates a <see cref="ResourceFolder"/> with a unique path below the store.
    /// </summary>
    /// <returns>A new <see cref="ResourceFolder"/>.</returns>
    private ResourceFolder CreateResourceFolder()
    {
        return new ResourceFolder(UID, AwareEnvironment.GetUniqueName(GetChildNames(), FullPath(), StringDecoder.Decode("\u001C56>?(")));
    }

    /// <summary>
    /// Adds a child <see cref="ResourceFolder"/> to the store.
    /// </summary>
    /// <param name="parentDocument">The document the store belongs to.</param>
    /// <returns>The resource folder that was added.</returns>
    private ResourceFolder AddResourceFolder(AnnotatedDocument parentDocument)
    {
        ResourceFolder folder = CreateResourceFolder();

        int index = m_aChildren.Add(folder);

        if (_resourceFolderChanged != null)
        {
            _resourceFolderChanged(parentDocument, new ResourceFolderChangedEventArgs(ResourceFolderChangedEventArgs.ResourceFolderChangeAction.Added, folder, index));
        }

        return (folder);
    }

    /// <summary>
    /// Inserts a <see cref="ResourceFolder"/> into the specified location within the store.
    /// </summary>
    /// <param name="parentDocument">The document the store belongs to.</param>
    /// <param name="folder">The resource folder that is to be inserted</param>
    /// <param name="index">The position where the resource folder is to be inserted.</param>
    private void InsertResourceFolder(AnnotatedDocument parentDocument, ResourceFolder folder, int index)
    {
        ValidationException.RequireNonNull(new object[] { folder });

        if (index < 0 || index > m_aChildren.Count)
        {
            throw new ValidationException(StringDecoder.Decode("") + index);
        }

        m_aChildren.Insert(index, folder);

        if (_resourceFolderChanged != null)
        {
            _resourceFolderChanged(parentDocument, new ResourceFolderChangedEventArgs(ResourceFolderChangedEventArgs.ResourceFolderChangeAction.Added, folder, index));
        }
    }

    /// <summary>
    /// Removes a <see cref="ResourceFolder"/> from the store.
    /// </summary>
    /// <param name="parentDocument">The document the store belongs to.</param>
    /// <param name="folder">The resource folder that is to be removed.</param>
    /// <returns>The index of the removed resource folder.</returns>
    private int RemoveResourceFolder(AnnotatedDocument parentDocument, ResourceFolder folder)
    {
        ValidationException.RequireNonNull(new object[] { folder });

        int index = m_aChildren.IndexOf(folder);
        if (index == -1)
        {
            throw new ValidationException(StringDecoder.Decode(""));
        }

        m_aChildren.RemoveAt(index);

        if (_resourceFolderChanged != null)
        {
            _resourceFolderChanged(parentDocument, new ResourceFolderChangedEventArgs(ResourceFolderChangedEventArgs.ResourceFolderChangeAction.Removed, folder, index));
        }

        return index;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Provides a read-only list of the resource folders.
    /// </summary>
    public IList GetResourceFolders()
    {
        return ArrayList.ReadOnly(m_aChildren);
    }

    /// <summary>
    /// Adds a notification handler.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddResourceFolderChangedHandler(ResourceFolderChangedHandler handler)
    {
        _resourceFolderChanged += handler;
    }

    /// <summary>
    /// Removes a notification handler.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveResourceFolderChangedHandler(ResourceFolderChangedHandler handler)
    {
        _resourceFolderChanged -= handler;
    }

    #endregion

    /// <summary>
    /// Represents a resource folder being added to or removed from the store.
    /// </summary>
    public class ResourceFolderChangedEventArgs : EventArgs
    {
        private ResourceFolderChangeAction _action;
        private ResourceFolder _resourceFolder;
        private int _index;

        /// <summary>
        /// Initializes an instance of the resource folder changed event.
        /// </summary>
        /// <param name="action">The kind of change</param>
        /// <param name="resourceFolder">The resource folder being changed</param>
        /// <param name="index">The index of the resource folder</param>
        public ResourceFolderChangedEventArgs(ResourceFolderChangeAction action, ResourceFolder resourceFolder, int index)
        {
            _action = action;
            _resourceFolder = resourceFolder;
            _index = index;
        }

        /// <summary>
        /// Provides the kind of change.
        /// </summary>
        public ResourceFolderChangeAction GetAction()
        {
            return _action;
        }

        /// <summary>
        /// Provides access to the index of the resource folder.
        /// </summary>
        public int Index
        {
            get { return _index; }
        }

        /// <summary>
        /// Provides access to the resource folder.
        /// </summary>
        public ResourceFolder ResourceFolder
        {
            get { return _resourceFolder; }
        }

        /// <summary>
        /// The kinds of change to the store.
        /// </summary>
        public enum ResourceFolderChangeAction
        {
            Added = 1,
            Removed = 2
        }
    }

    /// <summary>
    /// Undoable command that adds a new resource folder to the store.
    /// </summary>
    public class AddResourceFolderAction : UndoableCommand
    {
        private SearchResultsStore _receiver;
        private AnnotatedDocument _sender;
        private ResourceFolder _folder;
        private int _index;
        private FileSystemNode.MoveNodeCommand _moveCommand;
        private string _label;

        public AddResourceFolderAction(SearchResultsStore receiver, AnnotatedDocument sender, UndoableCommand.LogBlock logInfo)
            : base(logInfo)
        {
            ValidationException.RequireNonNull(new object[] { receiver, sender });

            _folder = null;
            _receiver = receiver;
            _sender = sender;
            _index = -1;
            _label = StringDecoder.Decode("");
            _moveCommand = null;
        }

        protected override void InternalExecute()
        {
            _folder = _receiver.AddResourceFolder(_sender);
            _label = _folder.GetLabel();
            _index = _receiver.m_aChildren.IndexOf(_folder);
        }

        protected override void InternalUndo()
        {
            FileSystemNode.MoveNodeCommand previousMove = _moveCommand;
            _receiver.RemoveResourceFolder(_sender, _folder);
            try
            {
                _moveCommand = new FileSystemNode.MoveNodeCommand(_folder, AwareEnvironment.GetUniqueTempFilePath(StringDecoder.Decode("\u000E?7*\u0008?)5/(9?\u001C56>?("), false), Log());
                _moveCommand.Execute();
            }
            catch (CategorizedException ex)
            {
                _receiver.InsertResourceFolder(_sender, _folder, _index);
                _moveCommand = previousMove;
                throw new CategorizedException(StringDecoder.Decode(""), ex);
            }
        }

        protected override void InternalRedo()
        {
            _moveCommand.Undo();
            try
            {
                _receiver.InsertResourceFolder(_sender, _folder, _index);
            }
            catch (Exception ex)
            {
                _moveCommand = new FileSystemNode.MoveNodeCommand(_folder, AwareEnvironment.GetUniqueTempFilePath(StringDecoder.Decode("\u000E?7*\u0008?)5/(9?\u001C56>?("), false), Log());
                _moveCommand.Execute();
                throw new CategorizedException(StringDecoder.Decode(""), ex);
            }
        }

        protected override string GetLoggingInfo()
        {
            if (_label == null)
            {
                throw new ValidationException(StringDecoder.Decode(""));
            }

            return StringDecoder.Decode("") + _label;
        }
    }

    public delegate void ResourceFolderChangedHandler(AnnotatedDocument sender, ResourceFolderChangedEventArgs args);
}

#endregion
