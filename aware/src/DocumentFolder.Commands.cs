/*
 * Provides the undoable commands that add, move, copy and re-insert documents in a DocumentFolder.
 * ResultCommand and AddExistingDocumentCommand only supply how the document is obtained, and the
 * DocumentCommand base handles execute, undo and redo around the folder's InsertDocRef and
 * RemoveDocRef. MoveDocumentCommand and DetachDocumentCommand keep the source position or path
 * when they are built, so undo and logging can refer back to it. ForEachChildCommand bundles one
 * InsertChildCommand per current document into a single CompositeCommand, so the whole set runs,
 * undoes and redoes as one step.
 */
using System;
using System.Collections;

public partial class DocumentFolder
{
    // MODIFIES THIS
    // EFFECTS: Adds the docRef at the end of this folder and returns it
    private Document2 AddDoc(Document2 document)
    {
        // Inserting at childNodes.Count appends. Going through InsertDocRef means the document's
        // index is updated and a DocAdded event is raised with that end position.
        InsertDocRef(document, childNodes.Count);
        return document;
    }

    // MODIFIES THIS
    // EFFECTS: Adds a document made from a search result and fetches its content
    private Document2 AddDocFromTemp(ResourceDocument document)
    {
        // The document is placed in the folder before TrySave runs, so the save happens on a
        // document that already has its folder position.
        AddDoc(document);
        document.TrySave();
        return document;
    }

    /// <summary>
    /// A DocumentCommand whose AddDoc builds a ResourceDocument from a ResultGroup; undo and redo
    /// are inherited unchanged.
    /// </summary>
    public class ResultCommand : DocumentFolder.DocumentCommand
    {
        /// <summary>
        /// Kept from construction so the document is built only when the command executes, not when
        /// it is created.
        /// </summary>
        ResultGroup result;
        // EFFECTS: Adds the docRef to receiver with loginginfo
        public ResultCommand(DocumentFolder receiver, ResultGroup result, UndoableCommand.LogBlock logInfo) : base(receiver, logInfo)
        {
            // A null result is rejected when the command is created rather than later, when it
            // executes.
            ValidationException.RequireNonNull(new Object[]{result});

            this.result = result;
        }

        protected override string GetLoggingInfo()
        {
            // label is filled in only by InternalExecute from the document's label; an empty label
            // picks the message without a name, otherwise the label is appended.
            if(label.Equals(string.Empty))
            {
                return StringDecoder.Decode("\u0019(?;.?>z/44;7?>z(?)/6.z>59/7?4.z(?<?(?49?t");
            }
            else
            {
                return StringDecoder.Decode("\u0019(?;.?>z(?)/6.z>59/7?4.z(?<?(?49?z4;7?>z") + label + StringDecoder.Decode("t");
            }
        }

        // Adds a DocRef from a temporary doc.
        protected override Document2 AddDoc()
        {
            // A new ResourceDocument is made on each call; the base calls this only from
            // InternalExecute, while redo reinserts the stored document instead.
            return folder.AddDocFromTemp(new ResourceDocument(folder, result));
        }
    }

    /// <summary>
    /// Adds a Document2 that already exists, so AddDoc has nothing to build.
    /// </summary>
    public class AddExistingDocumentCommand : DocumentFolder.DocumentCommand
    {
        public AddExistingDocumentCommand(DocumentFolder receiver, Document2 docRef, UndoableCommand.LogBlock logInfo) : base(receiver, logInfo)
        {
            ValidationException.RequireNonNull(new object[]{docRef});

            // This runs after the base constructor, which sets document to null, so the value
            // given here is the one AddDoc reads.
            document = docRef;
        }

        protected override string GetLoggingInfo()
        {
            if(label.Equals(string.Empty))
            {
                return StringDecoder.Decode("\u001B>>?>z/44;7?>z>59/7?4.z(?<?(?49?t");
            }
            else
            {
                return StringDecoder.Decode("\u001B>>?>z>59/7?4.z(?<?(?49?z4;7?>z") + label + StringDecoder.Decode("t");
            }
        }

        protected override Document2 AddDoc()
        {
            // Returns the same instance that was passed in; the base then reads its position and
            // label.
            return folder.AddDoc(document);
        }
    }  // End of AddDoc class

    /// <summary>
    /// Takes a document out of its current parent folder, points its parent UID at the target and
    /// appends it there; undo puts it back at its old position.
    /// </summary>
    public class MoveDocumentCommand : UndoableCommand
    {
        Document2 document;
        DocumentFolder source;
        DocumentFolder target;
        int index;
        Document2.ParentUidField moveCommand;

        public MoveDocumentCommand(DocumentFolder destination, Document2 docRef, UndoableCommand.LogBlock logInfo) : base(logInfo)
        {
            ValidationException.RequireNonNull(new Object[]{docRef, destination});

            document = docRef;
            // The source is resolved from the document's parent UID at construction time; the cast
            // throws InvalidCastException if that parent is not a DocumentFolder.
            source = (DocumentFolder)IdentifiedObject.GetByUid(docRef.ParentUID());
            target = destination;
            index = -1;
            // Built now with the target UID but only run from InternalExecute.
            moveCommand = new Document2.ParentUidField(document, target.UID, this.Log());
        }

        protected override void InternalExecute()
        {
            // Records the removal position so undo can reinsert at the same slot, e.g. a document
            // at position 2 of 5 goes back to 2 rather than to the end.
            index = source.RemoveDocRef(document);
            moveCommand.Execute();
            target.AddDoc(document);
        }

        protected override void InternalUndo()
        {
            // Undo runs the execute steps in reverse: remove from the target by reference, restore
            // the parent UID, then reinsert into the source at the recorded index.
            target.RemoveDocRef(document);
            moveCommand.Undo();
            source.InsertDocRef(document, index);
        }

        protected override void InternalRedo()
        {
            // Redo repeats the execute steps and records the index again, rather than reusing the
            // one from the first run.
            index = source.RemoveDocRef(document);
            moveCommand.Redo();
            target.AddDoc(document);
        }

        protected override string GetLoggingInfo()
        {
            return StringDecoder.Decode("\u00175,?>z")+ document.GetType().Name + StringDecoder.Decode("z<(57z")+ source.FullPath() +
                StringDecoder.Decode("z.5z")+ target.FullPath();
        }
    }  // End of MoveDoc class

    /// <summary>
    /// Works on a copy of the given document: the copy's parent is set to the target and the copy
    /// is inserted there through an InsertChildCommand, while the code here does not alter the
    /// original.
    /// </summary>
    public class DetachDocumentCommand : UndoableCommand
    {
        Document2 document;
        string sourcePath;
        DocumentFolder target;
        int index;
        UndoableCommand undoCommand;

        public DetachDocumentCommand(DocumentFolder destination, Document2 docRef, UndoableCommand.LogBlock logInfo) : base(logInfo)
        {
            ValidationException.RequireNonNull(new Object[]{docRef,destination});

            // Only the source path string is kept, for logging; the source folder itself is not
            // held.
            sourcePath = ((DocumentItem)IdentifiedObject.GetByUid(docRef.ParentUID())).FullPath();
            document = Document2.Copy(docRef);
            target = destination;
            index = target.Documents.Count;

            // The copy's parent UID is changed here in the constructor, and InternalUndo does not
            // reverse it; only the insertion into the target is undoable.
            Document2.ParentUidField newMove = new Document2.ParentUidField(document, target.UID, this.Log());

            newMove.Execute();
        }

        protected override void InternalExecute()
        {
            // InternalUndo and InternalRedo use this instance, so they rely on InternalExecute
            // having run first.
            undoCommand = new DocumentItem.InsertChildCommand(target, document, this.Log());
            undoCommand.Execute();
        }

        protected override void InternalUndo()
        {
            undoCommand.Undo();
        }

        protected override void InternalRedo()
        {
            undoCommand.Redo();
        }

        protected override string GetLoggingInfo()
        {
            return StringDecoder.Decode("\u00195*3?>z")+ document.GetType().Name + StringDecoder.Decode("z<(57z")+ sourcePath +
                StringDecoder.Decode("z.5z")+ target.FullPath();
        }
    }  // End of CopyDoc Class

    /// <summary>
    /// Re-inserts each document currently in the folder into that same folder, through one
    /// composite command.
    /// </summary>
    public class ForEachChildCommand : UndoableCommand
    {
        DocumentFolder folder;
        CompositeCommand commands;
        
        public ForEachChildCommand(DocumentFolder receiver, UndoableCommand.LogBlock logInfo) : base(logInfo)
        {
            ValidationException.RequireNonNull(new Object[]{receiver});

            folder = receiver;

            // The composite starts empty; its child commands are added only when the command
            // executes.
            commands = new CompositeCommand(string.Concat(StringDecoder.Decode(""), receiver.GetLabel(), StringDecoder.Decode("")), this.Log());
        }

        protected override void InternalExecute()
        {
            try
            {
                IEnumerator ccEnum = folder.Documents.GetEnumerator();
                while(ccEnum.MoveNext())
                {
                    // Each entry of Documents is cast to FileSystemNode and wrapped in an
                    // InsertChildCommand that targets this same folder and logs under the
                    // composite.
                    commands.Add(new DocumentItem.InsertChildCommand(folder, (FileSystemNode)ccEnum.Current, commands.Log()));
                }
                // All inserts run together; an empty folder gives an empty composite.
                commands.Execute();
            }
            catch(Exception e)
            {
                // A CriticalException is rethrown as it is; any other failure is wrapped in a
                // ValidationException that keeps the original as its inner exception.
                if(e is CriticalException) throw e;
                throw new ValidationException(StringDecoder.Decode(""), e);
            }
        }

        protected override void InternalUndo()
        {
            try
            {
                // Undo and redo act on the whole composite built during execute.
                commands.Undo();
            }
            catch(Exception e)
            {
                if(e is CriticalException) throw e;
                throw new ValidationException(StringDecoder.Decode(""), e);
            }
        }

        protected override void InternalRedo()
        {
            try
            {
                commands.Redo();
            }
            catch(Exception e)
            {
                if(e is CriticalException) throw e;
                throw new ValidationException(StringDecoder.Decode(""), e);
            }
        }
        protected override string GetLoggingInfo()
        {
            return StringDecoder.Decode("\u00196?;(?>z")+ folder.GetLabel() + StringDecoder.Decode("");
        }
    }
}
