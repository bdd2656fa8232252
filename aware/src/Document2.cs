using AWARE;
using com.renbeNor.aware.domain;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

/// <summary>
/// An abstraction for a document reference that consists of a path or uri and
/// metadata about an actual document.  The reference may refer to the actual
/// document in its original location, or optionally to a copy of it imported into
/// the repository and takes care of converting the document into a searchable text
/// format as necessary.
/// </summary>
[Serializable]
public partial class Document2 : DocumentBase {

    #region Event support

    /// <summary>
    /// An event raised by a document.
    /// </summary>
    public partial class DocumentEventArgs : EventArgs {

        /// <summary>
        /// The type of event.
        /// </summary>
        public EventKind Kind() {
            return kind;
        }
    }

    /// <summary>
    /// An event carrying the phrases of the document before it was reloaded.
    /// </summary>
    public class KeyTermsChangedArgs : DocumentEventArgs {

        #region Constructors

        public KeyTermsChangedArgs(IList originalPhrases) : base(EventKind.ContentLoaded) {
            ValidationException.RequireNonNull(new object[] { originalPhrases });
            ValidationException.RequireElementsOfType(originalPhrases, typeof(string));
            this.originalPhrases = originalPhrases;
        }

        #endregion

        /// <summary>
        /// The phrases found in the original document description.
        /// </summary>
        public IList GetOriginalPhrases() {
            return originalPhrases;
        }

        #region Internal members

        /// <summary>
        /// The phrases found in the original document description.
        /// </summary>
        private IList originalPhrases;

        #endregion
    }

    /// <summary>
    /// An undoable edit of the document title.
    /// </summary>
    public class DocumentTitleField : IdentifiedObject.FieldEditCommand {

        public DocumentTitleField(Document2 receiver, string title, UndoableCommand.LogBlock logInfo) : base(receiver, title, logInfo) {
            ValidationException.RequireNonNull(new object[] { title });
        }

        protected override void Validate(UndoableCommand.CommandState cmdState) {
        }

        protected override object FieldValue {
            get {
                return ((Document2)target).GetTitle();
            }
            set {
                ((Document2)target).SetTitle((string)value);
            }
        }

        protected override string FieldDisplayName {
            get {
                return StringDecoder.Decode(".3.6?");
            }
        }
    }

    /// <summary>
    /// An undoable edit of the parent of the document.
    /// </summary>
    public class ParentUidField : IdentifiedObject.FieldEditCommand {

        public ParentUidField(Document2 receiver, ulong uid, UndoableCommand.LogBlock logInfo) : base(receiver, uid, logInfo) {
        }

        protected override object FieldValue {
            get {
                return ((Document2)target).ParentUID();
            }
            set {
                ((Document2)target).SetParentUID((ulong)value);
            }
        }

        protected override string FieldDisplayName {
            get {
                return StringDecoder.Decode("");
            }
        }
    }

    /// <summary>
    /// An undoable edit of the ignore site flag of the document.
    /// </summary>
    public class IgnoreSiteField : IdentifiedObject.FieldEditCommand {

        public IgnoreSiteField(Document2 receiver, bool ignoreSite, UndoableCommand.LogBlock logInfo) : base(receiver, ignoreSite, logInfo) {
        }

        protected override void Validate(UndoableCommand.CommandState cmdState) {
        }

        protected override object FieldValue {
            get {
                return ((Document2)target).IsMarked();
            }
            set {
                ((Document2)target).SetMarked((bool)value);
            }
        }

        protected override string FieldDisplayName {
            get {
                return StringDecoder.Decode("3=45(?\t3.?");
            }
        }
    }

    #endregion

    #region Static members

    /// <summary>
    /// Test a string for whether it is suitable for a title
    /// </summary>
    /// <param name="title"></param>
    /// <param name="reason"></param>
    /// <returns></returns>
    static public bool ValidateTitle(string title, out string reason) {
        ValidationException.RequireNonNull(new object[] { title });

        bool result = true;
        reason = DefaultTitleError;
        string qtitle = title.Trim();
        if ( qtitle.Length == 0 ) {
            reason = EmptyTitleError;
            result = false;
        } else if ( qtitle.Length > 512 ) {
            reason = TooLongTitleError;
            result = false;
        }
        return result;
    }

    #endregion

    #region Constructors

    /// <summary>
    /// constructs a new Documnt refernce for the document retrieved from the
    /// passed source path or URI.
    /// </summary>
    /// <param name="fileLocation">Source path or URI</param>
    public Document2(DocumentFolder parent, Uri fileLocation, string source, RatingLevel rating) : this(parent) {
        ValidationException.RequireNonNull(new object[] { fileLocation, source });

        this.fileLocation = fileLocation;
        this.source = source;
        this.rating = rating;
        summary = Resources.noText;
        title = null;
    }

    protected Document2(DocumentFolder parent) : base(parent) {
        parent.Assure();
        createdTime = System.DateTime.Now;
        keyTerms = null;
        textPath = null;
        fileInfo = null;
        signature = new PhraseExtractor(GetText());
    }

    protected Document2(SerializationInfo info, StreamingContext context) : base(info, context) {
        fileLength = 0;
        converterName = null;
        markedFlag = false;
        title = info.GetString(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u0005.3.6?"));
        createdTime = info.GetDateTime(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u0005>;.?"));
        fileLength = info.GetUInt64(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u0005<36?\t3 ?"));
        rating = ParseRating(info.GetString(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u0005(;.34=")));
        textPath = info.GetString(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u0005?\".(;9.\n;.2"));
        fileLocation = (Uri)info.GetValue(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u00055(3=34;6\u001659;.354"), typeof(Uri));
        summary = info.GetString(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u0005)43**?."));
        source = info.GetString(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u0005)5/(9?"));
        converterName = info.GetString(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u0005954.?4.\u000E#*?"));
        object keyTermList = info.GetValue(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u00051?#\u000E?(7)"), typeof(ArrayList));
        if ( keyTermList == null ) {
            keyTerms = null;
        } else {
            keyTerms = (ArrayList)keyTermList;
        }
        textPath = ProjectImporter.Instance.ResolvePath(textPath);
        if ( !File.Exists(textPath) ) {
            textPath = null;
        }
        markedFlag = info.GetBoolean(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u00053=45(?\t3.?"));
        System.Version version = AwareEnvironment.LoadedVersion;
        if ( version >= new System.Version(Resources.signatureSavedSince) ) {
            signature = (PhraseExtractor)info.GetValue(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u0005>59\t3="), typeof(PhraseExtractor));
        }
    }

    /// <summary>
    /// A copy constructor
    /// </summary>
    /// <param name="oldDocRef"></param>
    protected Document2(Document2 oldDocRef) : base(oldDocRef.ParentUID()) {
        textPath = oldDocRef.textPath;
        createdTime = oldDocRef.createdTime;    // This should preserve the creation time for the documents
        isNameFixed = oldDocRef.isNameFixed;
        rating = oldDocRef.rating;
        title = oldDocRef.title;
        fileLocation = oldDocRef.GetFileLocation();
        source = oldDocRef.source;
        summary = oldDocRef.summary;
        converterName = oldDocRef.converterName;
        markedFlag = oldDocRef.markedFlag;

        if ( oldDocRef.HasFileLength() ) {
           fileLength = oldDocRef.GetFileLength();
        }

        if ( oldDocRef.keyTerms == null ) {
            keyTerms = null;
        } else {
            keyTerms = new ArrayList(oldDocRef.keyTerms);
        }

        if ( oldDocRef.HasPath() ) {
            UpdateLocation(oldDocRef.FullPath(), false);
        } else {
            fileInfo = null;
        }

        signature = new PhraseExtractor(GetText());
        UpdateIndex();
    }

    protected Document2() {
    }

    /// <summary>
    /// Restores the document signature for data saved by older versions.
    /// </summary>
    public override void OnDeserialization(Object sender) {
        base.OnDeserialization(sender);
        System.Version version = AwareEnvironment.LoadedVersion;
        if ( version < new System.Version(Resources.legacySignatureBefore) ) {
            KeyedValueStore store = KeyedValueStore.Instance;
            if ( store.Contains(this, KeyedValueStore.PhrasesToken) ) {
                signature = (PhraseExtractor)store.Get(this, KeyedValueStore.PhrasesToken);
                return;
            }
            signature = new PhraseExtractor(GetText());
        }
    }

    public static Document2 Copy(Document2 oldDocRef) {
        ValidationException.RequireNonNull(new object[] { oldDocRef });
        return new Document2(oldDocRef);
    }

    #endregion

    #region ISerializable Implementation

    /// <summary>
    /// Serializes our private data so that it can be restored.
    /// This needs to be updated as our data members change.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
        base.GetObjectData(info, context);
        info.AddValue(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u0005.3.6?"), title);
        info.AddValue(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u0005>;.?"), createdTime);
        info.AddValue(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u0005<36?\t3 ?"), fileLength);
        info.AddValue(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u0005(;.34="), FormatRating(rating));
        info.AddValue(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u0005?\".(;9.\n;.2"), textPath);
        info.AddValue(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u00051?#\u000E?(7)"), keyTerms);
        info.AddValue(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u00055(3=34;6\u001659;.354"), fileLocation);
        info.AddValue(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u0005)43**?."), summary);
        info.AddValue(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u0005)5/(9?"), source);
        info.AddValue(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u0005954.?4.\u000E#*?"), converterName);

        if ( ProjectArchiver.Instance.IsExporting ) {
            ProjectArchiver.Instance.AddFile(textPath);
        } else if ( textPath != null ) {
            ConnectionState.GetInstance().TrackFile(textPath);
        }

        info.AddValue(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u00053=45(?\t3.?"), markedFlag);
        info.AddValue(StringDecoder.Decode("\u001E59/7?4.\u0008?<?(?49?\u0005>59\t3="), signature);
    }

    #endregion

    #region Computation

    /// <summary>
    /// Brings the document in sync with its original location.
    /// </summary>
    public bool TrySave() {
        return SaveContent(true);
    }

    /// <summary>
    /// Loads the document from a new location.
    /// </summary>
    /// <param name="newLocation"></param>
    /// <returns></returns>
    public bool TrySaveAs(bool refresh, string newLocation, string converter) {
        ValidationException.RequireNonNull(new object[] { newLocation, converter });

        if ( !refresh && FileExists() ) {
            return true;
        }

        string localPath;

        try {
            ResetContent();
            if ( refresh && HasPath() && !GetFileLocation().AbsolutePath.Equals(FullPath()) ) {
                // Copy the new file over the existing local copy.
                localPath = FullPath();
                CopyFileContent(newLocation);
            } else {
                // Move the file into the folder of the parent.
                DocumentFolder folder = GetParent();
                localPath = DownloadHelper.MoveFileToDirectory(folder.FullPath(), newLocation, folder.Titles);
            }
            converterName = converter;
            LoadFromPath(localPath);
        } catch (Exception e) {
            textPath = AwareEnvironment.NoExtractFile;
            if ( e is CategorizedException || e is ValidationException ) {
                throw e;
            }
            return false;
        }

        return true;
    }

    public bool HasFileLength() {
        return HasPath();
    }

    /// <summary>
    /// Updates the index with the text of this document.
    /// </summary>
    public void UpdateIndex() {
        RemoveFromIndex();
        if ( ParentUID() != 0 ) {
            DocumentFolder folder = GetParent();
            ulong folderUid = folder.ParentUID();
            ConnectionState.GetInstance().GetStorage().Add(BuildIndexText(), folderUid, UID);
        }
    }

    /// <summary>
    /// Removes this document from the index.
    /// </summary>
    public void RemoveFromIndex() {
        ConnectionState.GetInstance().GetStorage().Remove(UID);
    }

    /// <summary>
    /// Chooses the key terms of this document from its phrases.
    /// </summary>
    public virtual void SetKeyTerms(TermIndex termCollection) {
        if ( GetKeyTerms() == null ) {
            ValidationException.RequireNonNull(new object[] { termCollection });
            keyTerms = new ArrayList();
            IList phrases = GetPhrases();
            int count = Math.Min(5, phrases.Count);
            IList sortedPhrases = termCollection.SortDocPhrases(phrases, count);
            ValidationException.RequireNonNull(new object[] { sortedPhrases });
            ValidationException.RequireElementsOfType(sortedPhrases, typeof(string));
            keyTerms.AddRange(sortedPhrases);

            if ( changedHandler != null ) {
                changedHandler(this, new DocumentEventArgs(EventKind.KeyTermsChanged));
            }
        }
    }

    protected override void SetParentUID(ulong uid) {
        if ( uid != UID ) {
            ulong oldUid = ParentUID();
            base.SetParentUID(uid);
            if ( uid != 0 ) {
                try {
                    GetParent();
                } catch (ValidationException) {
                    base.SetParentUID(oldUid);
                    throw;
                }
            }
            UpdateIndex();
        }
    }

    protected internal override void AddToIndex() {
        GetText();
        UpdateIndex();
    }

    #region Utility methods

    /// <summary>
    /// Change the title of this doc.
    /// </summary>
    /// <param name="candidate"></param>
    private void SetTitle(string candidate) {
        ValidationException.RequireNonNull(new object[] { candidate });

        string reason;
        if ( !ValidateTitle(candidate, out reason) ) {
            throw new ValidationException(reason);
        }

        // We've validated it, so just get rid of the extra whitespace
        // as some doc writers may have put some in.
        string trimmed = candidate.Trim();

        if ( GetTitle() != trimmed ) {
            title = trimmed;
            UpdateIndex();

            //inform subscribers to this event
            if ( changedHandler != null ) {
                changedHandler(this, new DocumentEventArgs(EventKind.TitleChanged));
            }
        }
    }

    /// <summary>
    /// Retrieves a doc's first n 'words' from its text.
    /// </summary>
    /// <param name="wordLimit"></param>
    private string ReadSummary(int wordLimit) {
        TokenReader reader = new TokenReader(GetText());

        int wordCt = 0;
        string word;
        StringBuilder builder = new StringBuilder();

        while ( (word = reader.ReadNextToken()) != null ) {

            if ( ++wordCt > wordLimit ) {
                break;
            }

            builder.Append(word);
            builder.Append(' ');
        }

        reader.Close();
        return builder.ToString().Trim();
    }

    private void SetMarked(bool marked) {
        if ( markedFlag != marked ) {
            markedFlag = marked;

            //inform subscribers to this event
            if ( changedHandler != null ) {
                changedHandler(this, new DocumentEventArgs(EventKind.MarkedChanged));
            }
        }
    }

    /// <summary>
    /// Construct a string to index on from our internal data.
    /// </summary>
    /// <returns></returns>
    private string BuildIndexText() {
        StringBuilder builder = new StringBuilder(title);
        builder.Append(StringDecoder.Decode("PP"));
        builder.Append(GetSummary());

        if ( textPath != null ) {
            using ( FileStream stream = new FileStream(textPath, FileMode.Open, FileAccess.Read) ) {
                StreamReader reader = new StreamReader(stream);

                builder.Append(StringDecoder.Decode("PP"));
                builder.Append(reader.ReadToEnd());
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// Brings the document in sync with the file on disk. Any errors will
    /// cause the error info to be set.
    /// </summary>
    /// <param name="refresh"></param>
    private bool SaveContent(bool refresh) {

        // Skip ourselves if already done and not needed.
        if ( !refresh && FileExists() ) {
            return true;
        }

        try {
            ResetContent();
            string localPath = ConvertContent(refresh);
            LoadFromPath(localPath);
        } catch (Exception e) {
            textPath = AwareEnvironment.NoExtractFile;
            if ( e is CategorizedException || e is ValidationException ) {
                throw e;
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Replaces the local copy with the content of the passed file.
    /// </summary>
    /// <param name="sourcePath"></param>
    private void CopyFileContent(string sourcePath) {
        if ( FileExists() ) {
            File.Delete(FullPath());
        }

        byte[] data;
        using ( FileStream input = new FileStream(sourcePath, FileMode.Open, FileAccess.Read) ) {
            data = new byte[input.Length];
            input.Read(data, 0, data.Length);
        }
        using ( FileStream output = new FileStream(FullPath(), FileMode.Create) ) {
            output.Write(data, 0, data.Length);
        }
    }

    /// <summary>
    /// Fetches the document from its original location and returns the path of the local copy.
    /// </summary>
    /// <param name="refresh"></param>
    private string ConvertContent(bool refresh) {
        string localPath;
        if ( refresh && HasPath() && !GetFileLocation().AbsolutePath.Equals(FullPath()) ) {
            localPath = FullPath();
            DownloadHelper.DownloadToFile(GetFileLocation(), localPath, out converterName);
        } else {
            DocumentFolder folder = GetParent();
            localPath = DownloadHelper.DownloadResource(fileLocation, folder.FullPath(), folder.Titles, out converterName);
        }
        return localPath;
    }

    /// <summary>
    /// Throws away the extracted text and key terms.
    /// </summary>
    private void ResetContent() {
        textPath = null;
        keyTerms = null;

        DocumentFolder folder = GetParent();
        folder.Assure();
    }

    /// <summary>
    /// Takes the local copy at the passed path as the document.
    /// </summary>
    /// <param name="localPath"></param>
    private void LoadFromPath(string localPath) {
        UpdateLocation(localPath, false);

        // If title is not defined, update our title to the filename.
        if ( title == null || title.Trim().Length == 0 ) {
            title = DownloadHelper.GetFileNameFromUri(fileLocation);
        }

        FileInfo fi = new FileInfo(localPath);
        fileLength = (ulong)fi.Length;

        IList phrases = GetPhrases();
        signature.LoadFile(GetText());

        // Inform our event handlers of changes.
        if ( changedHandler != null ) {
            changedHandler(this, new KeyTermsChangedArgs(phrases));
        }
    }

    #endregion

    #endregion

    #region Properties

    public ArrayList GetKeyTerms() {
        if ( keyTerms == null ) {
            return null;
        }
        return ArrayList.ReadOnly(keyTerms);
    }

    public string GetTitle() {
        return title;
    }

    /// <summary>
    /// Returns the first 20 'words' in the doc.
    /// </summary>
    public string GetSummary() {
        if ( summary == null || summary.Equals(string.Empty) ) {
            if ( HasPath() ) {
                summary = ReadSummary(20);
            }
        }
        return summary;
    }

    /// <summary>
    /// Provides the complete text for the document.
    /// </summary>
    /// <returns>The complete text</returns>
    public string GetText() {
        if ( !HasPath() && textPath == null ) {
            return AwareEnvironment.NoExtractFile;
        }
        if ( textPath == null ) {
            TextConverter converter = ConverterRegistry.GetInstance().GetConverter(converterName, GetExtension());
            textPath = converter.ConvertToText(FullPath());
            UpdateIndex();
        }
        return textPath;
    }

    public string GetSource() {
        return source;
    }

    public Uri GetFileLocation() {
        return fileLocation;
    }

    public DateTime GetCreatedTime() {
        return createdTime;
    }

    public ulong GetFileLength() {
        if ( HasFileLength() ) {
            return fileLength;
        }
        throw new ValidationException(Resources.noFileOnDisk);
    }

    public string GetExtension() {
        return Path.GetExtension(FullPath());
    }

    public virtual RatingLevel Rating {
        get {
            return rating;
        }
    }

    public bool IsConvertible() {
        if ( converterName == null ) {
            return true;
        }
        return ConverterRegistry.GetInstance().HasConverter(converterName, GetExtension());
    }

    /// <summary>
    /// Indicates whether a document is in the repository
    /// </summary>
    public bool IsInCollection() {
        bool result = false;
        if ( ParentUID() != 0 ) {
            DocumentFolder collection = GetParent();
            result = collection.Contains(this);
        }
        return result;
    }

    public bool HasPath() {
        return FullPath() != null;
    }

    public bool FileExists() {
        return File.Exists(FullPath());
    }

    public bool IsMarked() {
        return markedFlag;
    }

    public virtual bool IsSearchResult {
        get {
            return false;
        }
    }

    protected virtual PhraseExtractor DocSig {
        get {
            return signature;
        }
    }

    public virtual IList DocPhrases {
        get {
            IList result = null;
            if ( signature != null ) {
                result = signature.DocPhrases;
            }
            return result;
        }
    }

    /// <summary>
    /// Returns just the original document phrases for this doc.
    /// </summary>
    /// <returns>list of phrases</returns>
    private IList GetPhrases() {
        ArrayList phrases = new ArrayList();
        foreach ( WeightedPhrase phrase in DocSig.DocPhrases ) {
            phrases.Add(phrase.GetText());
        }
        return phrases;
    }

    /// <summary>
    /// Get parent for this item.
    /// </summary>
    /// <returns></returns>
    private DocumentFolder GetParent() {
        DocumentFolder collection = Parent() as DocumentFolder;
        if ( collection == null ) {
            throw new ValidationException(Resources.notInFolder);
        }
        return collection;
    }

    #endregion

    #region Events

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddChangedHandler(DocumentChangedHandler handler) {
        changedHandler += handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveChangedHandler(DocumentChangedHandler handler) {
        changedHandler -= handler;
    }

    /// <summary>
    /// A delegate to handle events within docrefs
    /// </summary>
    public delegate void DocumentChangedHandler(Document2 sender, DocumentEventArgs args);

    #endregion

    #region State

    private DocumentChangedHandler changedHandler;

    #endregion

    /// <summary>
    /// The current working title for this doc.
    /// </summary>
    protected string title;

    /// <summary>
    /// The original location of the document.
    /// </summary>
    protected Uri fileLocation;

    /// <summary>
    /// The first words of the document.
    /// </summary>
    protected string summary;

    /// <summary>
    /// Where the document came from.
    /// </summary>
    protected string source;

    /// <summary>
    /// The time this document reference was created.
    /// </summary>
    private DateTime createdTime;

    /// <summary>
    /// The key terms chosen for this document.
    /// </summary>
    private ArrayList keyTerms;

    /// <summary>
    /// The path of the extracted text of the document.
    /// </summary>
    private string textPath;

    /// <summary>
    /// The document signature
    /// </summary>
    private PhraseExtractor signature;

    /// <summary>
    /// The length of the file
    /// </summary>
    private ulong fileLength = 0;

    /// <summary>
    /// String representation of the doc's type, i.e. OpenOffice, Word, Html etc.
    /// </summary>
    private string converterName = null;

    /// <summary>
    /// Whether this document is marked.
    /// </summary>
    private bool markedFlag = false;

    private static readonly string DefaultTitleError = StringDecoder.Decode("\u001454?");
    private static readonly string EmptyTitleError = Resources.EmptyTitle;
    private static readonly string TooLongTitleError = string.Concat(Resources.TitleTooLong, 512, StringDecoder.Decode("z92;(;9.?()"));
}
