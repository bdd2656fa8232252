using com.renbeNor.aware.domain;
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

/// <summary>
/// A Resource folder in AWARE library.
/// </summary>
[Serializable]
public class ResourceFolder : DocumentItem, ITermCollectionHolder
{		
	private TermIndex2 mDocumentFolder;
	private ChildrenChangedHandler mChildrenChanged;

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="parentUID">Must not equal 0</param>
	/// <param name="location">Must not be null, empty or whitespace</param>
	public ResourceFolder(ulong parentUID, string location) : base(parentUID)
	{
		try
		{
			CreateDirectory(location);
			mDocumentFolder = new TermIndex2(this, StringDecoder.Decode("\u0019566?9.354"));
		}
		catch(CategorizedException ge)
		{
			// If exception occured and member was set, delete folder we were trying to create.
			RemoveDirectory();

			throw new CategorizedException(AWARE.Resources.ResourceFolderErrorCreate + AWARE.Resources.LogRef,
										ge);
		}
	}

	#region Code for deserialising (ISerializable impl) ---------------------

	#region ISerializable Members
	/// <summary>
	/// Special constructor for deserialising.
	/// </summary>
	/// <param name="info"></param>
	/// <param name="context"></param>
	protected ResourceFolder(SerializationInfo info, StreamingContext context) : base(info, context)
	{
		mDocumentFolder = (TermIndex2) info.GetValue(
			StringDecoder.Decode("\u0008?)5/(9?\u001C56>?(\u0005>59/7?4.\u0019566?9.354"),
			typeof(TermIndex2));
	}

	/// <summary>
	/// For serialisation.
	/// </summary>
	/// <param name="info">Serialisation info object to load.</param>
	/// <param name="context">Streaming context.</param>
	public override void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		base.GetObjectData(info, context);
		info.AddValue(StringDecoder.Decode("\u0008?)5/(9?\u001C56>?(\u0005>59/7?4.\u0019566?9.354"), 
						mDocumentFolder);
	}

	#endregion
	#endregion

	/// <summary>
	/// Gets all of the children of this node.
	/// </summary>
	/// <returns>
	///  A random-access collection containing all of the children of
	///  this node.
	/// </returns>
	protected override ICollection GetChildren()
	{
		ArrayList serializableChildren = new ArrayList();

		serializableChildren.AddRange(children);

		if (mDocumentFolder != null)
		{
			serializableChildren.Add(mDocumentFolder);
		}

		return serializableChildren;
	}

	/// <summary>
	/// Removes the child.
	/// </summary>
	/// <param name="child">The <see cref="ResourceFolder"/> child.</param>
	/// <returns>The position the child occupied.</returns>
	protected override int RemoveChild(FileSystemNode child)
	{
		if (!(child is ResourceFolder))
		{
			throw new ValidationException(StringDecoder.Decode(""));
		}

		return RemoveFolder((ResourceFolder)child);
	}

	/// <summary>
	///  Inserts a child. 
	/// </summary>
	/// <param name="child">The <see cref="ResourceFolder"/> child to be inserted.</param>
	/// <param name="index">The position in the node's collection of children
	///  into which to insert the child.</param>
	protected override void InsertChild(FileSystemNode child, int index)
	{		
		if (!(child is ResourceFolder))
		{
			throw new ValidationException(StringDecoder.Decode(""));
		}

		InsertFolder((ResourceFolder)child, index);
	}

	private ResourceFolder CreateChildFolder()
	{
		return new ResourceFolder(UID, AwareEnvironment.GetUniqueName(GetChildNames(), FullPath(),
			StringDecoder.Decode("\u001C56>?(")));
	}

	private ResourceFolder AddNewChildFolder()
	{
		ResourceFolder folder = CreateChildFolder();
		int index = children.Add(folder);

		if (mChildrenChanged != null)
		{
			mChildrenChanged(this, new ChildrenChangedEventArgs(
				ChildrenChangedEventArgs.FolderChangeAction.Added, folder, index));
		}

		return folder;
	}

	private void InsertFolder(ResourceFolder folder, int index)
	{
		ValidationException.RequireNonNull(new object[] { folder });

		if (index < 0 || index > children.Count)
		{
			throw new ValidationException(StringDecoder.Decode("") + index);
		}

		children.Insert(index, folder);

		if (mChildrenChanged != null)
		{
			mChildrenChanged(this, new ChildrenChangedEventArgs(
				ChildrenChangedEventArgs.FolderChangeAction.Added, folder, index));
		}
	}

	private int RemoveFolder(ResourceFolder folder)
	{
		ValidationException.RequireNonNull(new object[] { folder });

		int index = children.IndexOf(folder);
		if (index == -1)
		{
			throw new ValidationException(StringDecoder.Decode(""));
		}

		children.RemoveAt(index);

		if (mChildrenChanged != null)
		{
			mChildrenChanged(this, new ChildrenChangedEventArgs(
				ChildrenChangedEventArgs.FolderChangeAction.Removed, folder, index));
		}

		return index;
	}

	/// <summary>
	/// Gets the child folders.
	/// </summary>
	/// <returns>A read-only list of the child folders.</returns>
	public IList GetChildFolders()
	{
		return ArrayList.ReadOnly(children);
	}

	/// <summary>
	/// Gets the folder of this folder's documents, which holds its term index.
	/// </summary>
	public DocumentFolder GetDocumentFolder()
	{
		return mDocumentFolder;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void AddChildrenChangedHandler(ChildrenChangedHandler handler)
	{
		mChildrenChanged += handler;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void RemoveChildrenChangedHandler(ChildrenChangedHandler handler)
	{
		mChildrenChanged -= handler;
	}

	/// <summary>
	/// Gets the term collection.
	/// </summary>
	/// <value>The term collection.</value>
	public TermIndex TermCollection
	{
		get { return mDocumentFolder.TermCollection; }
	}

	/// <summary>
	/// Describes a change to the child folders.
	/// </summary>
	public class ChildrenChangedEventArgs : EventArgs
	{
		private FolderChangeAction mAction;
		private ResourceFolder mResourceFolder;
		private int mIndex;

		public ChildrenChangedEventArgs(FolderChangeAction action, ResourceFolder resourceFolder, int index)
		{
			mAction = action;
			mResourceFolder = resourceFolder;
			mIndex = index;
		}

		public FolderChangeAction Action
		{
			get { return mAction; }
		}

		public int Index
		{
			get { return mIndex; }
		}

		public ResourceFolder Folder
		{
			get { return mResourceFolder; }
		}

		public enum FolderChangeAction
		{
			Added = 1,
			Removed = 2
		}
	}

	/// <summary>
	/// Undoable creation of a new child folder.
	/// </summary>
	public class FolderMoveCommand : UndoableCommand
	{
		private ResourceFolder mReceiver;
		private ResourceFolder mFolder;
		private int mIndex;
		private FileSystemNode.MoveNodeCommand mMoveCommand;
		private string mFolderLabel;

		public FolderMoveCommand(ResourceFolder receiver, UndoableCommand.LogBlock logInfo) : base(logInfo)
		{
			ValidationException.RequireNonNull(new object[] { receiver });
			mFolder = null;
			mReceiver = receiver;
			mIndex = -1;
			mFolderLabel = StringDecoder.Decode("");
			mMoveCommand = null;
		}

		protected override void InternalExecute()
		{
			mFolder = mReceiver.AddNewChildFolder();
			mFolderLabel = mFolder.GetLabel();
			mIndex = mReceiver.children.IndexOf(mFolder);
		}

		protected override void InternalUndo()
		{
			FileSystemNode.MoveNodeCommand previousMove = mMoveCommand;
			mReceiver.RemoveFolder(mFolder);

			try
			{
				mMoveCommand = new FileSystemNode.MoveNodeCommand(mFolder,
					AwareEnvironment.GetUniqueTempFilePath(StringDecoder.Decode("\u000E?7*\u0008?)5/(9?\u001C56>?("), false),
					Log());
				mMoveCommand.Execute();
			}
			catch (Exception ex)
			{
				mReceiver.InsertFolder(mFolder, mIndex);
				mMoveCommand = previousMove;
				throw new CategorizedException(StringDecoder.Decode(""), ex);
			}
		}

		protected override void InternalRedo()
		{
			mMoveCommand.Undo();

			try
			{
				mReceiver.InsertFolder(mFolder, mIndex);
			}
			catch (Exception ex)
			{
				mMoveCommand = new FileSystemNode.MoveNodeCommand(mFolder,
					AwareEnvironment.GetUniqueTempFilePath(StringDecoder.Decode("\u000E?7*\u0008?)5/(9?\u001C56>?("), false),
					Log());
				mMoveCommand.Execute();
				throw new CategorizedException(StringDecoder.Decode(""), ex);
			}
		}

		protected override string GetLoggingInfo()
		{
			if (mFolderLabel == null)
			{
				throw new ValidationException(StringDecoder.Decode(""));
			}

			return StringDecoder.Decode("") + mFolderLabel;
		}
	}

	public delegate void ChildrenChangedHandler(ResourceFolder sender, ChildrenChangedEventArgs args);
}
