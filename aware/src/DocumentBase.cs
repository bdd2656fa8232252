using System;
using System.IO;
using System.Security;
using System.Runtime.Serialization;

/// <summary>
/// The subclasses of FileSystemNode all link to actual
/// items in the file system, and this class
/// specializes in linking to a file (vs. a directory or
/// drive).
/// </summary>
[Serializable]
public abstract class DocumentBase : FileSystemNode
{

    #region Constructors and Destructors

    /// <summary>
    /// Constructs an instance of this object with the
    /// given receiver and no actual file information
    /// associated with it.
    /// </summary>
    /// <param name="parent">
    /// The owner of this file link instance.
    /// </param>
    public DocumentBase(IdentifiedObject parent) : base(parent)
	{ fileInfo = null; }

    /// <summary>
    /// Constructs an instance of this object with no
    /// actual file information associated with it and no
    /// in-memory parent.
    /// </summary>
    /// <param name="parentUid">The UID of the owner of
    /// this file link instance.</param>
    protected DocumentBase(ulong parentUid) : this((IdentifiedObject)null)
	{ SetParentUID(parentUid); }

    /// <summary>
    /// Handles the deserialization of this object from
    /// file
    /// </summary>
    /// <param name="info">
    /// The SerializationInfo to use in deserialization
    /// </param>
    /// <param name="context">
    /// The StreamingContext to use in deserialization
    /// </param>
    protected DocumentBase(SerializationInfo info,	StreamingContext context)
	: base(info, context) { }

    /// <summary>
    /// Constructs an instance of this object without
    /// any information.
    /// </summary>
    protected DocumentBase()
	{ }

    #endregion

    #region Public Functions

    /// <summary>
    /// Handles the serialization of this object to file
    /// </summary>
    /// <param name="info">
    /// The SerializationInfo used in serialization
    /// </param>
    /// <param name="context">
    /// The StreamingContext used in serialization
    /// </param>
    public override void GetObjectData(
		SerializationInfo info,	StreamingContext context)
	{
		base.GetObjectData(info, context);
	}

    #endregion

    #region Double-Dispatch Functions

    /// <summary>
    /// Performs the actual work of moving the node.
    /// </summary>
    /// <param name="location">
    /// The path to the new location of this node.
    ///</param>
    protected override void MoveTo(string location)
	{
		if (fileInfo == null)
		{ throw new ValidationException(
			"Trying to move an unset file."); }

		string fullPath = base.NormalizePath(location);

		CheckPathChangeable(fullPath);

		LogOperation(0, StringDecoder.Decode("75,?"), fullPath);

		if (Path.GetFullPath(fullPath).Equals(
			fileInfo.FullName))
		{ return; }

		try
		{
			FileInfo newDirectoryCheck = new
				FileInfo(fullPath);
			DirectoryInfo newParentDirectory =
				newDirectoryCheck.Directory;

			if (!newParentDirectory.Exists)
			{ Directory.CreateDirectory(
				newDirectoryCheck.DirectoryName); }

			if (ExistsOnDisk())
			{ ((FileInfo)fileInfo).MoveTo(fullPath); }
			else
			{ TraceLogger.GetInstance().LogWarning(
				"Cannot move " + fileInfo +
				": eseller " + "not activated."); }

			UpdateLocation(fullPath, false);
		}
		catch (Exception ex)
		{
			if (ex is FileNotFoundException)
			{
				throw new ValidationException(
					"Unable to move file " + fileInfo
					+ " to " + fullPath +
					StringDecoder.Decode("t"), ex);
			}
			else if (ex is UnauthorizedAccessException ||
				ex is IOException)
			{
				throw new CategorizedException("Unable to move " +
					fileInfo.Name + " to " + fullPath, ex);
			}
			else if (ex is SecurityException)
			{
				throw new CategorizedException("Unable to access " +
					fileInfo.Name);
			}
			else
			{
				throw new ValidationException(
					"Unable to move file " + fileInfo
					+ " to " + fullPath +
					StringDecoder.Decode("t"), ex);
			}
		}
	}

    /// <summary>
    /// Performs the actual work of making a copy of the
    /// link and putting it in a new
    /// place ("Save As").
    /// </summary>
    /// <param name="location">
    /// The path to copy this file to.
    ///</param>
    protected void CopyFile(string location)
	{
		string fullPath = base.NormalizePath(location);

		LogOperation(1, StringDecoder.Decode("95*#"), fullPath);

		try
		{
			FileInfo newDirectoryCheck = new
				FileInfo(fullPath);
			DirectoryInfo newParentDirectory =
				newDirectoryCheck.Directory;

			if (!newParentDirectory.Exists)
			{ Directory.CreateDirectory(
				newDirectoryCheck.DirectoryName); }

			if (ExistsOnDisk())
			{
				((FileInfo)fileInfo).CopyTo(fullPath);
			}
			else
			{ TraceLogger.GetInstance().
				LogWarning("Cannot move " +
					fileInfo + ": eseller " +
					"not activated."); }

			UpdateLocation(fullPath, false);
		}
		catch (Exception ex)
		{ throw new ValidationException(
			"Unable to copy file " + fileInfo + " to " +
			fullPath + StringDecoder.Decode("t"), ex); }
	}

    /// <summary>
    /// Performs the actual work of deleting the node.
    /// </summary>
    ///<param name="location">
    /// The path to which the node is set after the
    /// file has been deleted.
    ///</param>
    protected new void NormalizePath(string location)
	{
		string fullPath = base.NormalizePath(location);

		LogOperation(2, StringDecoder.Decode("(?75,?"), null);

		try
		{
			if (ExistsOnDisk())
			{ fileInfo.Delete(); }
			else
			{ TraceLogger.GetInstance().LogWarning(
				"Cannot delete " + fileInfo + ": "
				+ "eseller not activated."); }

			UpdateLocation(fullPath, false);
		}
		catch (Exception ex)
		{ throw new ValidationException("Unable to delete the file " +
			fileInfo + StringDecoder.Decode("t"), ex); }
	}

	#endregion

	#region Internal functions supporting external interface

	/// <summary>
	/// Given a name, make a fully-qualified
	/// path for the sibling node of this file with that name.
	/// </summary>
	/// <returns>
	/// A fully-qualified path in the directory of this file
	/// with the given name.
	/// </returns>
	protected internal override string GetLocationWithName(string name)
	{
		if (fileInfo == null)
		{ throw new ValidationException(
			"Trying to get location of an unset file."); }

		return Path.Combine(((FileInfo)fileInfo).Directory.FullName,
			name);
	}

	/// <summary>
	/// Change the internal path of this node, given that
	/// its location has changed in some way.
	/// </summary>
	/// <param name="location">
	/// The new path of the node.
	/// </param>
	/// <param name="repair">
	/// Whether the node class should, if appropriate, repair a
	/// damaged node while updating itself.
	/// </param>
	/// <remarks>
	/// This method will only issue a warning if the new local
	/// node does not exist. It is possible that the storage was
	/// not put into place (e.g., the file was not saved, in the
	/// case of this class).
	/// </remarks>
	protected internal override void UpdateLocation(
		string location, bool repair)
	{
		ValidationException.RequireNonNull(location);

		string trueLocation = base.NormalizePath(location);

		if (fileInfo == null && !File.Exists(trueLocation))
		{ return; }

		try
		{
			// Try to set up file and basename as my new
			// ones.
			fileInfo = new FileInfo(trueLocation);
			SetLabel(fileInfo.Name);
		}
		catch (Exception ex)
		{
			throw new ValidationException("Problem retrieving file "
				+ trueLocation + StringDecoder.Decode("t"), ex);
		}

		if (!File.Exists(trueLocation))
		{
			TraceLogger.GetInstance().LogWarning("Unable to "
				+ "access file " + trueLocation +
				StringDecoder.Decode("t"));
		}
	}

	/// <summary>
	/// Logs an operation on the file of this node: a move (0), a copy (1) or a removal (2).
	/// </summary>
	private void LogOperation(int operation, string verb, string destination)
	{
		TraceLogger.GetInstance().LogVerbose(verb + " " + FullPath()
			+ (destination == null ? string.Empty : " " + destination), operation);
	}

	#endregion

    #region Internal Class - Functionality

    /// <summary>
    /// Command to copy a file from one location to another.
    /// </summary>
    public class FileCopyCommand : UndoableCommand
    {
        private DocumentBase receiver;

        /// <summary>
        /// The location of the node before the command.
        /// </summary>
        private string oldLocation;

        /// <summary>
        /// The location to which to copy the node.
        /// </summary>
        private string newLocation;

        /// <summary>
        /// Creates the command object with the given
        /// receivers and logging information to copy
        /// the file into a new location.
        /// </summary>
        /// <param name="logInfo">
        /// The logging information containing at least
        /// the level and message to log during command
        /// execution.
        /// </param>
        /// <param name="receiver">
        /// The object to tell to actually copy the
        /// file.
        /// </param>
        /// <param name="location">
        /// The new location to which to copy the file.
        /// </param>
        public FileCopyCommand(DocumentBase receiver, string location,
            UndoableCommand.LogBlock logInfo) : base(logInfo)
        {
            ValidationException.RequireNonNull(receiver, location); if (logInfo == null)
            { throw new ValidationException("This is not supposed to happen"); }

            oldLocation = receiver.FullPath(); newLocation = location;

            this.receiver = receiver;
        }

        /// <summary>
        /// Call on the receiver to copy the
        /// node (and actual file) to the new location.
        /// </summary>
        protected override void InternalExecute()
        { this.CopyNode(newLocation); }

        /// <summary>
        /// Undo the last copy by deleting the copy and
        /// restoring the old location.
        /// </summary>
        protected override void InternalUndo()
        { this.RemoveNode(oldLocation); }

        /// <summary>
        /// Redo the last copy.
        /// </summary>
        protected override void InternalRedo()
        { this.CopyNode(newLocation); }

        /// <summary>
        /// Returns an additional qualifying text
        /// w.r.t. the operation invoked
        /// in order to further enrich the logging
        /// record appended to the log.
        /// </summary>
        /// <returns>
        /// A text w.r.t the operation
        /// invoked wherein the old and new locations
        /// are articulated.
        /// </returns>
        protected override string GetLoggingInfo()
        { return StringDecoder.Decode("\u00195*3?>z") + receiver.GetType().Name +
                StringDecoder.Decode("z<(57z") + oldLocation +
                StringDecoder.Decode("z.5z") + newLocation; }

        /// <summary>
        /// Performs the actual work of copying
        /// the node.
        /// </summary>
        /// <param name="location">
        /// The new location to which to copy this
        /// node.
        /// </param>
        private void CopyNode(string location)
        { receiver.CopyFile(location); }

        /// <summary>
        /// Performs the actual undo work of deleting
        /// the copied file and returning the node.
        /// </summary>
        /// <param name="location">
        /// The previous location to which to return
        /// this node.
        /// </param>
        private void RemoveNode(string location)
        { receiver.NormalizePath(location); }
    }

    #endregion
}
