/*
 * Models a folder whose children are Document2 references held in childNodes, with a directory
 * created for it on disk when it is constructed. RemoveDocRef and InsertDocRef are the only places
 * here that change childNodes, and each one updates the document's index and raises the
 * folderChanged event with the kind of change and the position. Readers get a read-only view
 * through Documents, or file names through Titles. The nested DocumentCommand gives the shared
 * execute, undo and redo flow used by the add commands: undo removes the document and moves it to
 * a unique temp path, and redo moves it back and reinserts it at its recorded position.
 */
using com.renbeNor.aware.collections;
using com.renbeNor.aware.domain;
using System;
using System.IO;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

[Serializable]
public partial class DocumentFolder : DocumentItem
{
    #region members

    public delegate void ResultHandler(DocumentFolder sender, FolderChangedEventArgs args);

    /// <summary>
    /// Private, so subscribers attach only through AddChangeHandler and RemoveChangeHandler; it is
    /// raised only from RemoveDocRef and InsertDocRef.
    /// </summary>
    private event ResultHandler folderChanged;

    #endregion

    #region Constructors

    public DocumentFolder(DocumentItem parent, string name) : base(parent)
    {
        isNameFixed = false;
        try
        {
            // The directory path is the parent's path plus the name, e.g. a parent at C:\docs with
            // the name notes gives C:\docs\notes.
            this.CreateDirectory(Path.Combine(parent.FullPath(),name));
        }
        catch(CategorizedException e)
        {
            // ReleaseUid is called before the error is wrapped and rethrown; only
            // CategorizedException is caught here, so other exceptions leave without this call.
            base.ReleaseUid();
            throw new CategorizedException(StringDecoder.Decode(""),e);
        }
    }

    protected DocumentFolder(SerializationInfo info, StreamingContext context) : base(info,context){}

    protected DocumentFolder() : base(){}

    #endregion

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        // Adds no fields of its own; all state is written through the base.
        base.GetObjectData (info, context);
    }

    protected override ICollection GetChildren()
    {
        // Returns a new ArrayList holding the same references, so callers can change the folder
        // while iterating the result.
        ArrayList children = new ArrayList();
        children.AddRange(childNodes);
        return children;
    }

    protected override int RemoveChild(FileSystemNode child)
    {
        // Only Document2 children are accepted; anything else is rejected before any change is
        // made.
        if (! (child is Document2)) throw new ValidationException(StringDecoder.Decode(""));
		return RemoveDocRef((Document2)child);
    }

    protected override void InsertChild(FileSystemNode child, int index)
    {
        if (! (child is Document2))
            throw new ValidationException(StringDecoder.Decode(""));    //No adoption, kidnapping only
        InsertDocRef((Document2)child, index);
    }

    // MODIFIES THIS
    // EFFECTS: Removes a docRef from this folder
    private int RemoveDocRef(Document2 docRef)
    {
        int index;

        ValidationException.RequireNonNull(new object[]{docRef});

        // IndexOf finds the first matching entry.
        index=this.childNodes.IndexOf(docRef);

        // A document not in this folder causes a throw, and nothing is changed.
        if (index < 0) {
            throw new ValidationException(StringDecoder.Decode("")+ docRef.UID + StringDecoder.Decode(""));
        }else {
            // The order is: remove from the list, update the document's index, then report the old
            // position. For example, removing B from [A,B,C] leaves [A,C] and reports index 1.
            this.childNodes.RemoveAt(index);

            docRef.RemoveFromIndex();

            // The event is null when there are no subscribers, so it is checked before it is
            // raised.
            if (folderChanged != null) {
                folderChanged(this, new FolderChangedEventArgs(FolderChangedEventArgs.ChangeKind.DocRemoved, docRef, index));
            }

            return index;
        }
    }

    // MODIFIES THIS
    // EFFECTS: Inserts the documentRef at index beginning at 0.  Index must be >= 0
    private void InsertDocRef(Document2 docRef, int index)
    {
        ValidationException.RequireNonNull(new object[]{docRef});

        // Only negative positions are rejected here; a position above Count is left to
        // childNodes.Insert.
        if (index < 0) {
            throw new ValidationException(StringDecoder.Decode("\u000E(#34=z.5z;>>z;z>59/7?4.z(?<?(?49?z;.z;z4?=;.3,?z34>?\""));
        }

        childNodes.Insert(index, docRef);

        // The document's index is updated after the list insert and before subscribers are told.
        docRef.UpdateIndex();

        if (folderChanged != null) {
            folderChanged(this, new FolderChangedEventArgs(FolderChangedEventArgs.ChangeKind.DocAdded, docRef, index));
        }
    }

    // Returns a read-only list of the docRefs in this folder
    public IList Documents
    {
        get
        {
            // A read-only wrapper over the live list rather than a copy, so it shows later inserts
            // and removals.
            return ArrayList.ReadOnly(childNodes);
        }
    }

    // EFFECTS: Returns a list of the titles of all docs in this folder,
    //  defined by the docRef's filename

    public CaseInsensitiveHashlist Titles
    {
        get
        {
            CaseInsensitiveHashlist sortedTitles = new CaseInsensitiveHashlist();
            string fullPath;

            foreach(Document2 docRef in this.Documents)
            {
                // Documents with a null or empty full path are skipped; only the file name is
                // kept, e.g. C:\docs\a.txt gives a.txt.
                fullPath = docRef.FullPath();
                if( fullPath != null && !fullPath.Equals(string.Empty))
                    sortedTitles.Add(Path.GetFileName(fullPath));

            }
            return sortedTitles;
        }
    }

    // EFFECTS: Adds the handler function to this folder's change event
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddChangeHandler(ResultHandler handler)
    {
        this.folderChanged += handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveChangeHandler(ResultHandler handler)
    {
        this.folderChanged -= handler;
    }

    /// <summary>
    /// Carries the kind of change, the document, and the position it was inserted at or removed
    /// from; all three are fixed at construction.
    /// </summary>
    public class FolderChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The values start at 1, so default(ChangeKind), which is 0, matches neither member.
        /// </summary>
        public enum ChangeKind  {DocAdded = 1, DocRemoved = 2}
        private ChangeKind kind;
        private Document2 document;
        private int index;

        public FolderChangedEventArgs(ChangeKind changeType, Document2 docRef, int index)
        {
            kind = changeType;
            document = docRef;
            this.index = index;
        }
        public ChangeKind Kind
        {
            get
            {
                return kind;
            }
        }

        public int Index
        {
            get
            {
                return index;
            }
        }

        public Document2 Document
        {
        get
        {
            return document;
        }
        }
    }  // End of FolderEventArgs class


    /// <summary>
    /// Base for the add commands: subclasses supply AddDoc, and this class records the position and
    /// label, then handles undo and redo by removing the document and moving its file to a temp
    /// path and back.
    /// </summary>
    public abstract class DocumentCommand : UndoableCommand
    {
        protected DocumentFolder folder;
        protected string label;
        protected Document2 document;
        /// <summary>
        /// Null until the first undo, and each undo creates a new one; redo calls its Undo, so redo
        /// needs a prior undo.
        /// </summary>
        private FileSystemNode.MoveNodeCommand moveCommand;
        private int index;

        protected abstract Document2 AddDoc();

        protected DocumentCommand(DocumentFolder receiver, UndoableCommand.LogBlock logInfo) : base(logInfo)
        {
            ValidationException.RequireNonNull(new Object[]{receiver});

            folder = receiver;
            moveCommand = null;
            document = null;
            index = -1;
            label = null;
        }

        protected override void InternalExecute()
        {
            try
            {
                document = AddDoc();
                // For the appending AddDoc implementations this is Count-1 after the add, e.g. 3
                // for a fourth document.
                index = folder.Documents.IndexOf(document);
                label = document.GetLabel();
            }
            catch(Exception e)
            {
                try
                {
                    // document is set only if AddDoc returned, so removal is tried only when the
                    // add itself finished; if that rollback fails, the original error becomes the
                    // inner exception.
                    if(document != null)
                    {
                        folder.RemoveDocRef(document);
                    }
                }
                catch(Exception)
                {
                    throw new ValidationException(StringDecoder.Decode(""), e);
                }

                if(e is CriticalException) throw e;

                throw new ValidationException(StringDecoder.Decode(""), e);
            }
        }

        protected override void InternalUndo()
        {
            // Tracks whether the list removal happened, so that rollback reinserts only in that
            // case.
            bool removed = false;

            try
            {
                folder.RemoveDocRef(document);
                removed = true;
                // After removal the document is moved to a unique temp path, so while the command
                // is undone the document is outside the folder.
                moveCommand = new FileSystemNode.MoveNodeCommand(document, AwareEnvironment.GetUniqueTempFilePath(StringDecoder.Decode(""),false), this.Log());
                moveCommand.Execute();
            }
            catch(Exception e)
            {
                try
                {
                    if(removed)
                    {
                        // If the move fails, the document goes back at the position recorded on
                        // execute.
                        folder.InsertDocRef(document, index);
                    }
                }
                catch(Exception)
                {
                    throw new ValidationException(StringDecoder.Decode(""), e);
                }

                if(e is CriticalException) throw e;

                throw new ValidationException(StringDecoder.Decode(""), e);
            }
        }

        protected override void InternalRedo()
        {
            bool restored = false;

            try
            {
                // Reverses the temp move first, then reinserts at the index from execute, e.g. a
                // document appended as the fourth goes back in at 3.
                moveCommand.Undo();
                restored = true;
                folder.InsertDocRef(document, index);
            }
            catch(Exception e)
            {
                try
                {
                    if(restored)
                    {
                        // If reinsertion fails after the file was restored, the file is moved to a
                        // new temp path so the state matches undone again.
                        moveCommand = new FileSystemNode.MoveNodeCommand(document, AwareEnvironment.GetUniqueTempFilePath(StringDecoder.Decode(""), false), this.Log());
                        moveCommand.Execute();
                    }
                }
                catch(Exception)
                {
                    throw new ValidationException(StringDecoder.Decode(""),e);
                }

                if(e is CriticalException) throw e;

                throw new ValidationException(StringDecoder.Decode("\u0019;445.z(?>5t"),e);

                
            }
        }

        protected override string GetLoggingInfo()
        {
            // Uses the same message choice as the subclasses, keyed on whether the label is empty.
            if(label.Equals(string.Empty))
            {
                return StringDecoder.Decode("\u0019(?;.?>z/44;7?>z>59/7?4.z(?<?(?49?t");
            }
            else
            {
                return StringDecoder.Decode("\u0019(?;.?>z>59/7?4.z(?<?(?49?z4;7?>z") + label + StringDecoder.Decode("t");
            }
        }
    }
}
