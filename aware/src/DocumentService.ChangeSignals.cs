using System;
using com.renbeNor.aware.domainFacade;

public partial class DocumentService
{
    public partial class DocumentChangedEventArgs
    {
        /// <summary>
        /// What changed.
        /// </summary>
        public enum ChangeKind
        {
            DocumentChanged,
            DocumentChangeBegin,
            DocumentChangeEnd,
            CollectionChangeBegin,
            CollectionChangeEnd,
            SearchResultRemoved
        }

        private DocumentService.DocumentChangedEventArgs.ChangeKind changeType;

        /// <summary>
        /// The document that changed; null for a change of a collection.
        /// </summary>
        public com.renbeNor.aware.domainFacade.FacadeDocument Document
        {
            get
            {
                return this.document;
            }
        }

        public DocumentChangedEventArgs(com.renbeNor.aware.domainFacade.FacadeDocument document, DocumentService.DocumentChangedEventArgs.ChangeKind changeType, int count)
        {
            this.document = document;
            this.changeType = changeType;
            this.count = count;
        }
    }

    public abstract partial class WrappedCommand
    {
        protected abstract void SignalChangeEvent(DocumentService.DocumentChangedEventArgs.ChangeKind type);

        protected abstract DocumentService.DocumentChangedEventArgs.ChangeKind BeginSignal
        {
            get;
        }

        protected abstract DocumentService.DocumentChangedEventArgs.ChangeKind EndSignal
        {
            get;
        }

        /// <summary>
        /// Runs the wrapped command the way this command is run (its state tells which), between
        /// the begin and end signals.
        /// </summary>
        private void DoWrappedCommand()
        {
            this.SignalChangeEvent(this.BeginSignal);
            try
            {
                switch (this.GetCommandState())
                {
                    case UndoableCommand.CommandState.Normal:
                        this.wrappedCommand.Execute();
                        break;
                    case UndoableCommand.CommandState.Undone:
                        this.wrappedCommand.Redo();
                        break;
                    default:
                        this.wrappedCommand.Undo();
                        break;
                }
            }
            finally
            {
                this.SignalChangeEvent(this.EndSignal);
            }
        }
    }

    /// <summary>
    /// Subscribes the listeners of a folder to each document added to it, and tells them that the folder's
    /// documents changed (also when one is taken out, as a search's results are).
    /// </summary>
    private void OnFolderDocumentAdded(DocumentFolder sender, DocumentFolder.FolderChangedEventArgs args)
    {
        EventBridge.Presentation entry = this.eventInvoker[sender.UID];
        if (entry == null)
        {
            return;
        }
        if (args.Kind == DocumentFolder.FolderChangedEventArgs.ChangeKind.DocAdded)
        {
            this.OnFolderDocumentAdded(args.Document, sender, entry);
        }
        this.SignalChange(entry, null, sender.UID, DocumentService.DocumentChangedEventArgs.ChangeKind.CollectionChangeEnd);
    }

    private partial class RatingCommand
    {
        private Document2.RatingLevel domainRating;
    }
}
