/*
 * Gives disk-backed model objects a parent link, a FileSystemInfo for their file or directory, and
 * two flags on whether name and location may change; all four go through custom serialization
 * under encoded keys. Subclasses supply the actual move, path update, path building and indexing.
 * MoveNodeCommand wraps a move as a logged, undoable command: it records the node's current path
 * and a trimmed target path when created, and calls the subclass MoveTo on execute, undo and redo.
 * A parent is set either directly or by resolving a UID through the IdentifiedObject registry,
 * with UID 0 meaning none.
 */
using com.renbeNor.aware.domain;
using System;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization;

/// <summary> Base class for model objects that are backed by a file or directory on disk.
/// Keeps track of the parent object, and of whether the name and the location of the
/// underlying file or directory may be changed.
/// </summary>
[Serializable]
public abstract class FileSystemNode : IdentifiedObject, IRootSerializer {

	#region serialization

	protected FileSystemNode() {
	}
	protected FileSystemNode(SerializationInfo info, StreamingContext context)
		: base(info, context) {
		// The four keys read here must match those written in GetObjectData; the parent comes back
		// as a full object from the stream, not through a UID lookup.
		parent = (IdentifiedObject)info.GetValue(StringDecoder.Decode("\u001E3)1\u001E57;34\u001580?9.\u0005*;(?4."), typeof(IdentifiedObject));
		isNameFixed = info.GetBoolean(StringDecoder.Decode("\u001E3)1\u001E57;34\u001580?9.\u00053)\u0014;7?\u001F>3.;86?"));
		isLocationFixed = info.GetBoolean(StringDecoder.Decode("\u001E3)1\u001E57;34\u001580?9.\u00053)\u001659;.354\u00192;4=?;86?"));
		fileInfo = (FileSystemInfo)info.GetValue(StringDecoder.Decode("\u001E3)1\u001E57;34\u001580?9.\u0005*;.2"), typeof(FileSystemInfo));
	}
	public override void GetObjectData(SerializationInfo info, StreamingContext context) {
		base.GetObjectData(info, context);
		info.AddValue(StringDecoder.Decode("\u001E3)1\u001E57;34\u001580?9.\u0005*;(?4."), parent);
		info.AddValue(StringDecoder.Decode("\u001E3)1\u001E57;34\u001580?9.\u00053)\u0014;7?\u001F>3.;86?"), isNameFixed);
		info.AddValue(StringDecoder.Decode("\u001E3)1\u001E57;34\u001580?9.\u00053)\u001659;.354\u00192;4=?;86?"), isLocationFixed);
		info.AddValue(StringDecoder.Decode("\u001E3)1\u001E57;34\u001580?9.\u0005*;.2"), fileInfo);
	}

	/// <summary>
	/// The information on the file or directory stored with the node is made anew from its path once
	/// the node is loaded (a directory's read back from the stream does not know itself as one), so that
	/// the node can be renamed and moved after a restart.
	/// </summary>
	public override void OnDeserialization(Object sender) {
		base.OnDeserialization(sender);
		// A null fileInfo, or any other FileSystemInfo kind, is left as it was read.
		if (fileInfo is DirectoryInfo) {
			fileInfo = new DirectoryInfo(fileInfo.FullName);
		} else if (fileInfo is FileInfo) {
			fileInfo = new FileInfo(fileInfo.FullName);
		}
	}

	#endregion

	#region state
	
	/// <summary>
	/// Null until a subclass assigns it; while it is null, FullPath and DirectoryPath return null,
	/// ExistsOnDisk returns false, and a MoveNodeCommand records no previous location.
	/// </summary>
	protected FileSystemInfo fileInfo = null;

	private IdentifiedObject parent = null;

	protected bool isLocationFixed = true;

	protected bool isNameFixed = true;
	
	public bool ExistsOnDisk() {
		bool exists = false;
		if(fileInfo != null) {
			// Refresh is needed because FileSystemInfo caches its state; without it, Exists could
			// report a file that was deleted or created after the last query.
			fileInfo.Refresh();
			exists = fileInfo.Exists;
		}
		return exists;
	}
	
	public void SerializeRoot(IRemotingFormatter formatter, System.IO.Stream stream) {
		IdentifiedObject savedParent = parent;
		try {
			// Clearing the parent keeps it, and any objects reachable only through it, out of the
			// stream; the finally block restores the parent even if Serialize throws.
			SetParentUID(0);
			formatter.Serialize(stream, this);
		} finally {
			parent = savedParent;
		}
	}

	#endregion

	#region methods

	public FileSystemNode(IdentifiedObject parent) {
		this.parent = parent;
	}

	/// <summary>
	/// Unlike the public constructor, this one resolves the parent through the registry, so an
	/// unknown non-zero UID throws ValidationException.
	/// </summary>
	protected FileSystemNode(ulong parentUid) {
		SetParentUID(parentUid);
	}

	#region abstract
	protected abstract void MoveTo(string location);
	protected internal abstract void UpdateLocation(string location, bool repair);
	protected internal abstract string GetLocationWithName(string name);
	protected internal abstract void AddToIndex();
	#endregion abstract

	#region virtual
	protected internal virtual void CheckPathChangeable(string newLocation) {
		// Paths of 248 characters or more are rejected before any parsing is tried.
		if(newLocation.Length >= 248) {
			throw new CategorizedException("Newlocation is too long to save.", "Path too long");
		}
		string directory;
		string fileName;
		try {
			directory = System.IO.Path.GetDirectoryName(newLocation);
			fileName = System.IO.Path.GetFileName(newLocation);
		} catch(Exception e) {
			// Parsing errors from Path, such as invalid characters, are rethrown as
			// ValidationException with the original as the inner exception.
			throw new ValidationException("Not a valid file path: " + newLocation + StringDecoder.Decode("t"), e);
		}
		if(!isNameFixed && !fileName.Equals(base.GetLabel())) {
			throw new ValidationException("This object may not have its name changed");
		}
		if(!isLocationFixed) {
			string existingDirectory = null;
			if(fileInfo != null) {
				existingDirectory = System.IO.Path.GetDirectoryName(fileInfo.FullName);
			}
			if(!directory.Equals(existingDirectory)) {
				throw new ValidationException("This object may not have its path changed");
			}
		}
	}
	protected virtual void SetParentUID(ulong uid) {
		// Zero means no parent, the same value ParentUID returns when none is set.
		if(uid == 0) {
			parent = null;
		} else {
			IdentifiedObject found = IdentifiedObject.GetByUid(uid);
			// On an unknown UID the exception leaves the existing parent in place.
			if(found == null) {
				throw new ValidationException("Parent not recognized.");
			}
			parent = found;
		}
	}
	#endregion virtual

	#region static

	protected static void AdoptChildren(IdentifiedObject newParent, System.Collections.IList children) {
		object[] args = new object[1];
		args[0] = children;
		ValidationException.RequireNonNull(args);
		ulong parentUid = newParent.UID;
		// Every item must be a FileSystemNode or the foreach cast throws; a failure partway
		// through leaves the earlier children already moved to the new parent.
		foreach(FileSystemNode child in children) {
			child.SetParentUID(parentUid);
		}
	}

	#endregion static

	#region internal


	public class MoveNodeCommand : UndoableCommand {
		public MoveNodeCommand(FileSystemNode receiver, string location, UndoableCommand.LogBlock logInfo)
			: base(logInfo) {
			object[] args = new object[2];
			args[0] = receiver;
			args[1] = location;
			ValidationException.RequireNonNull(args);
			if(logInfo == null) {
				throw new ValidationException("Cannot create a move without a log");
			}
			// Both paths are fixed here: previousLocation is null if the node has no file info
			// yet, and the target is trimmed segment by segment by NormalizePath.
			previousLocation = receiver.FullPath();
			this.targetLocation = receiver.NormalizePath(location);
			node = receiver;
		}

		#region state

		protected FileSystemNode node = null;

		private string previousLocation;

		private string targetLocation;

		#endregion state

		#region methods

		#region protected

		protected override void InternalExecute() {
			// Without a known starting path the move is skipped, which also leaves undo nothing to
			// restore.
			if(previousLocation != null) {
				MoveNode(this.targetLocation);
			}
		}

		protected override void InternalUndo() {
			// A node with no current path is left untouched; a node that has a path but no
			// recorded start cannot be undone and throws.
			if(node.FullPath() != null) {
				if(previousLocation == null) {
					throw new CategorizedException("Cannot do the requested undo, no previous location.(" + node.GetLabel());
				} else {
					MoveNode(previousLocation);
				}
			}

		}
		protected override void InternalRedo() {
			// If the node has gained a path since construction, that path becomes the undo target
			// before the move is repeated.
			if(previousLocation == null && node.FullPath() != null) {
				previousLocation = node.FullPath();
			}
			if(previousLocation != null) {
				MoveNode(this.targetLocation);
			}
		}
		
		protected override string GetLoggingInfo() {
			// Chooses a short message when no starting path is known, otherwise one built from the
			// type name, the old path and the target path.
			if(previousLocation == null) {
				return "Move of (" + node.GetType().Name + (node.GetLabel().Equals(string.Empty) ? "" : StringDecoder.Decode("z4;7?>z") + node.GetLabel()) + StringDecoder.Decode("t");
			} else {
				return StringDecoder.Decode("\u00175,?>z") + node.GetType().Name + StringDecoder.Decode("z<(57z") + previousLocation + StringDecoder.Decode("z.5z") + this.targetLocation;
			}
		}

		#endregion protected

		#region private

		private void MoveNode(string location) {
			node.MoveTo(location);
		}
		#endregion private

		#endregion methods

	}

	#endregion internal

	#region properties

	public string FullPath() {
		if(fileInfo != null) {
			return fileInfo.FullName;
		} else {
			return null;
		}
	}
	public string DirectoryPath() {
		if(fileInfo != null) {
			// Converts the node's own full name, not its containing directory, through
			// AwareEnvironment.
			return AwareEnvironment.ToUserDirRelativePath(fileInfo.FullName);
		}
		return null;
	}
	public bool IsNameFixed() {
		return isNameFixed;
	}

	public ulong ParentUID() {
		if(parent != null) {
			return parent.UID;
		}
		return 0;
	}
	#endregion properties
		
	#region end region methods
	#region methods


	public IdentifiedObject Parent() {
		return parent;
	}
	
	#endregion internal

	#region private

	protected string NormalizePath(string path) {
		object[] args = new object[1];
		args[0] = path;
		ValidationException.RequireNonNull(args);
		char[] separators = new char[1];
		separators[0] = System.IO.Path.DirectorySeparatorChar;
		// Splits only on the platform's DirectorySeparatorChar and trims each segment. With '\' as
		// the separator, " C:\ docs \ a.txt " becomes "C:\docs\a.txt", while the empty segments
		// from doubled separators stay in place.
		string[] segments = path.Split(separators);
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		for(int i = 0; i < segments.Length; i++) {
			builder.Append(segments[i].Trim());
			if(i + 1 < segments.Length) {
				builder.Append(System.IO.Path.DirectorySeparatorChar);
			}
		}
		return builder.ToString();

	}
	
	#endregion private


	
	#endregion end region methods
	#endregion methods
}
