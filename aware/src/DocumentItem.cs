/*
 * DocumentItem is an abstract tree node that mirrors one directory on disk and holds child nodes
 * in a list. fileInfo points at that directory and is null while none exists. The create, move and
 * repair methods push every location change down the subtree through the recursive UpdateLocation
 * and CheckPathChangeable. Importing checks that the source is a distinct object of the same
 * class, gives each imported child a free name under this directory and rewrites the zip entry
 * paths to those names. It then extracts the entries, relocates and adopts the children, indexes
 * them and raises events. Nested command classes wrap removing, inserting and renaming a child as
 * undoable operations, and subclasses supply GetChildren, RemoveChild and InsertChild.
 */
using com.renbeNor.aware.collections;
using com.renbeNor.aware.domain;
using System;
using System.IO;
using System.Collections;
using System.Runtime.Serialization;
using ICSharpCode.SharpZipLib.Zip;

#region class DocumentItem
///<summary>
/// Classe base per gli oggetti che possono avere altri oggetti figli in una struttura di directory.
///</summary>
//=========================================================================
[Serializable]
public abstract class DocumentItem : FileSystemNode, IEnumerable
{
	/// <remarks/>
	protected ArrayList children = null;
	/// <remarks>The children, under the names the subclasses use.</remarks>
	protected ArrayList m_aChildren { get { return children; } }
	/// <remarks/>
	protected ArrayList childNodes { get { return children; } }
	// --- Events ---
	/// <remarks/>
	public delegate void DirectoryObjectNameChangedEventHandler(DocumentItem sender, DirectoryObjectEventArgs args);
	/// <summary>
	/// Backing delegate for DirectoryObjectNameChangedEvent; the accessors combine handlers into it
	/// and FireDirectoryObjectNameChangedEvent invokes it with this item as sender.
	/// </summary>
	private DirectoryObjectNameChangedEventHandler DirectoryObjectNameChanged;

	/// <summary>
	/// May return null; every caller in this class checks for null before iterating.
	/// </summary>
	protected abstract ICollection GetChildren();
	/// <summary>
	/// The returned int is kept by RemoveChildCommand and handed back to InsertChild on undo, so it
	/// serves as the position to restore the child at.
	/// </summary>
	protected abstract int RemoveChild(FileSystemNode child);
	/// <summary>
	/// InsertChildCommand passes the current Count here to append the child at the end.
	/// </summary>
	protected abstract void InsertChild(FileSystemNode child, int index);

	/// <remarks/>
	public DocumentItem (IdentifiedObject parent) 
		: 
		base (parent)
	{
		// A new item starts with no directory; several methods throw while fileInfo is null, until
		// CreateDirectory or UpdateLocation assigns it.
		fileInfo = null;

		// With this constructor the list is never null, so enumeration, Count and Contains work on
		// an item with no children.
		children = new ArrayList();
	}

	/// <remarks/>
	public event DirectoryObjectNameChangedEventHandler DirectoryObjectNameChangedEvent
	{
		add
		{	
			// Delegate.Combine returns the added handler when the current delegate is null, so the
			// first subscription needs no special case.
			DirectoryObjectNameChanged = (DirectoryObjectNameChangedEventHandler)Delegate.Combine(DirectoryObjectNameChanged, value);
		}
		remove
		{	
			// Delegate.Remove returns null once the last handler is gone, which is the state
			// FireDirectoryObjectNameChangedEvent tests for.
			DirectoryObjectNameChanged = (DirectoryObjectNameChangedEventHandler)Delegate.Remove(DirectoryObjectNameChanged, value);	
		}
	}
	
	/// <remarks/>
	protected DocumentItem(ulong parentUid) : this((IdentifiedObject)null)
	{ this.SetParentUID(parentUid); }

	/// <remarks/>
	protected DocumentItem(SerializationInfo info, StreamingContext context) 
		:
		base(info, context)
	{
		// The key must stay identical to the one written in GetObjectData, otherwise
		// deserialization cannot find the children.
		children		= (ArrayList)info.GetValue(StringDecoder.Decode("\u001E3)1\u001E3(\u001580?9.\u00059566?9.354"), typeof(ArrayList));
	}

	/// <remarks/>
	public void Delete()
	{
		// Only the directory on disk is deleted and fileInfo and label are reset; the children
		// list is left as it is.
		RemoveDirectory();
	}

	/// <remarks/>
	protected DocumentItem (){}
	
	/// <remarks/>
	public override void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		base.GetObjectData (info, context);
		// The children list is stored after the base data, under the key the serialization
		// constructor reads back.
		info.AddValue(StringDecoder.Decode("\u001E3)1\u001E3(\u001580?9.\u00059566?9.354"), children);
	}

	///<summary>
	/// mi assicura che l'oggetto abbia una directory ben formata su file system
	/// </summary>
	//=========================================================================
	public  void Assure()
	{
		try
		{
			// The check and the recursion into children only run when this directory is missing;
			// if it already exists, its children are not visited.
			if (!Directory.Exists (FullPath()))
			{
				Directory.CreateDirectory (FullPath());
				TraceLogger.GetInstance().LogWarning("Created new directory: " + FullPath() + StringDecoder.Decode("t"));

				// assicuro anche i figli
				ICollection childrenCollection = GetChildren();
				if (childrenCollection != null)
					foreach (FileSystemNode child in childrenCollection)
					{
						// Only DocumentItem children own directories; other nodes are skipped
						// here.
						DocumentItem childDirObject = child as DocumentItem;

						if (childDirObject != null)
							childDirObject.Assure ();
					}
			}
		}
		catch (Exception exc)
		{
			// CriticalException passes through unchanged; any other failure, including one raised
			// by a child's Assure, is replaced by a CategorizedException naming this path and
			// carrying no inner exception.
			if (exc is CriticalException) throw exc;

			throw new CategorizedException("Errore durante il salvataggio dell'oggetto sulla cartella: " + FullPath());
		}
	}


	/// <remarks/>
	public IEnumerator GetEnumerator() { return children.GetEnumerator(); }
	/// <remarks/>
	public virtual bool Contains(FileSystemNode child)
	{
		// Membership is tested by ArrayList.Contains, which compares with Equals.
		ValidationException.RequireNonNull(new object[] { child });

		return children.Contains(child);
	}

	#region Funzioni relative alla gestione della persistenza


	///<summary>
	/// Aggiorna la directory corrente e poi tutti i suoi figli in automatico
	///</summary>
	//=========================================================================
	protected internal override void UpdateLocation(string location, bool repair)
	{
		ValidationException.RequireNonNull(new object[] { location });

		// The normalized path is used for the existence check, the new DirectoryInfo and the
		// children's paths.
		string path = NormalizePath(location);

		//verifico che la directory sia già sul file system, altrimenti la creo
		if (!Directory.Exists(path))
		{
			// With repair false a missing directory is an error; with repair true it is created
			// and a warning is logged.
			if (! repair)
				throw new ValidationException("La directory " + path + " non esiste su disco");

			Directory.CreateDirectory(path);
			TraceLogger.GetInstance().LogWarning("Created new directory: " + path + StringDecoder.Decode("t"));
		}

		try
		{
			// Aggiorno la directory in base al path indicato
			this.fileInfo = new DirectoryInfo(path);
			// The label is taken from the directory's name on disk, so label and last path segment
			// agree; MapChildrenToTempDirectories rejects imported nodes where they differ.
			SetLabel(fileInfo.Name);
		}
		catch (Exception exc)
		{
			throw new ValidationException("Errore inaspettato durante l'aggiornamento della directory " + path + StringDecoder.Decode("t"), exc);
		}
		
		//aggiorno tutti i figli
		ICollection childrenCollection = GetChildren();
		// Each child is relocated to this item's new path joined with its own label, so a move of
		// this node carries the subtree along: moving this to C:\a\b gives a child labelled x the
		// path C:\a\b\x.
		if (childrenCollection != null)
			foreach (FileSystemNode child in childrenCollection)
				child.UpdateLocation(Path.Combine(FullPath(), child.GetLabel()), repair);
	}

	///<summary>
	/// Crea la directory su disco e segnala un errore
	/// se esiste già una directory con lo stesso percorso
	///</summary>
	//=========================================================================
	protected void CreateDirectory (string name)
	{
		// A directory can be created only once per object; later relocations go through MoveTo.
		if (fileInfo != null)
			throw new ValidationException("Non posso ricreare la directory di un oggetto su disco");

		string path = NormalizePath(name);

		//se esiste già una directory con lo stesso path -> errore
		if (Directory.Exists(path))
			throw new CategorizedException("Attenzione: nella locazione indicata è già presente sul disco una directory" + path);

		//mi assicuro che il parent esista su disco
		if (this.ParentUID() != 0)
		{
			// A nonzero ParentUID means a parent exists, and it must itself be a DocumentItem for
			// the hierarchy to hold.
			DocumentItem parent = Parent() as DocumentItem;
			
			if(parent == null)
				throw new ValidationException("Hierarchy error: a child could not have non-hierarchical parent");

			// The parent's directory is created if missing before this one is created beneath it.
			parent.Assure();
		}

		try
		{
			fileInfo = new DirectoryInfo(path);
			((DirectoryInfo)fileInfo).Create();

			// repair is false because the directory was just created; this call sets fileInfo,
			// label and the children's locations.
			UpdateLocation(path, false);
		}
		catch(Exception exc)
		{
			// rimuovo eventuli locazioni invalide dovute ad eccezioni
			RemoveDirectory();

			throw new CategorizedException("Errore durante la rilocazione di una directory: " + path + StringDecoder.Decode("t"), exc);
		}
	}


	/// <remarks/>
	///<summary>
	/// rimuove la directory su sistema di file secondo l'albero di "location"
	///</summary>
	//=========================================================================
	protected void RemoveDirectory ()
	{
		if (fileInfo != null)
		{
			// Refresh drops cached FileSystemInfo state before the existence check, since the
			// directory may have changed on disk since fileInfo was built.
			fileInfo.Refresh();

			if (ExistsOnDisk())
				((DirectoryInfo)fileInfo).Delete(true);

			fileInfo = null;
			SetLabel(string.Empty);
		}
	}

	/// <remarks/>
	protected internal override void CheckPathChangeable(string newLocation)
	{
		//controllo se me stesso
		base.CheckPathChangeable(newLocation);

		//controllo tutti i figli
		ICollection childrenCollection = GetChildren();
		// Every descendant is checked against its prospective path, so an unacceptable move is
		// rejected before anything on disk changes.
		if (childrenCollection != null)
			//Ciclo che richiama la stessa funzione per tutti i figli di this
			foreach (FileSystemNode child in childrenCollection)
				child.CheckPathChangeable(Path.Combine(newLocation, child.GetLabel()));
	}

	/// <remarks/>
	protected override void MoveTo(string location)
	{
		//this directory doesn't exist
		if (fileInfo == null)
			throw new ValidationException("Hierarchy error: trying to move a non existent directory");

		// The source directory is recreated if it vanished, so DirectoryInfo.MoveTo has something
		// to move.
		Assure();

		string fullLocation = NormalizePath(location);

		CheckPathChangeable(fullLocation);

		// Moving to the current path, ignoring one trailing separator, does nothing.
		if (SameDirectoryPath(Path.GetFullPath(fullLocation), fileInfo.FullName))
			return;

		// Saved before any move, because MoveDirectory changes fileInfo.FullName and the catch
		// block needs the starting path to restore.
		string oldLocation = fileInfo.FullName;
		bool modMyLocation = false;
		// solo cambiamento delle maiuscole o minuscole
		if (System.IO.Directory.Exists(fullLocation))
		{
			// The destination exists but differs only in letter case, so it is this same
			// directory; a case-only rename such as Docs to docs is done in two steps, first to a
			// unique temporary path and then to the final name.
			if (SameDirectoryPath(Path.GetFullPath(fullLocation).ToLower(), fileInfo.FullName.ToLower()))
			{
				// sposto prima la directory in una locazione temporanea
				string newLocation = AwareEnvironment.GetUniqueTempFilePath(StringDecoder.Decode("\u000E?7*"), false);
				MoveDirectory(newLocation);

				// Records the temporary hop so a failed final move knows to bring the directory
				// back.
				modMyLocation = true;
			}
			else
			{
				// directory già esistente, non posso farci niente perché eventuali figli della directory destinazione
				// hanno locazioni non valide se li uniformassi
				throw new CategorizedException("FolderAlreadyExists", "Operazione non supportata, la directory di destinazione già esiste");
			}
		}

		try
		{
			// Final move, from the temporary path when modMyLocation is true, otherwise from the
			// current one.
			MoveDirectory(fullLocation);
		}
		catch (Exception exc)
		{
			// sono riuscito a spostare la directory corrente in una locazione temporanea
			// ma non a eseguire lo spostamento -> ripristino la directory alla sua locazione
			if (modMyLocation) 
			{
				try
				{ 
					// If this restore also fails, its error is thrown instead of the original one.
					MoveDirectory(oldLocation); 
				}
				catch (Exception exc2)
				{
					throw new ValidationException("Errore durante il ripristino dell'installazione di ut in:" + oldLocation + StringDecoder.Decode("t"), exc2);
				}
			}

			// The original exception is rethrown after a successful restore or when no temporary
			// hop took place.
			throw exc;
			
		}
	}

	/// <remarks/>
	protected internal override string GetLocationWithName(string name)
	{
		if (fileInfo == null)
			throw new ValidationException("Hierarchy error: the directory does not exist");

		// Yields a sibling path, this directory's parent joined with name; RenameChildCommand uses
		// it to compute a rename target.
		return Path.Combine(((DirectoryInfo)fileInfo).Parent.FullName, name);
	}

	/// <summary>
	/// effettua lo spostamento reale
	/// </summary>
	/// <remarks/>
	private void MoveDirectory(string location)
	{
		try
		{
			((DirectoryInfo)fileInfo).MoveTo(location);
			// DirectoryInfo.MoveTo updates this same instance to the new path; UpdateLocation then
			// refreshes the label and relocates the children, with repair false because the
			// destination now exists.
			UpdateLocation(location, false);
		}
		catch (Exception exc)
		{
			// DirectoryNotFoundException and PathTooLongException derive from IOException, so they
			// must be tested before the IOException branch or they would be reported as access
			// problems.
			if (exc is DirectoryNotFoundException)
				throw new ValidationException("La directory " + location + " non esiste su disco" + StringDecoder.Decode("t"), exc);
			if (exc is PathTooLongException)
				throw new CategorizedException("PathTooLong", "Failed on move: the path is too long");
			if (exc is System.UnauthorizedAccessException || exc is IOException)
				throw new CategorizedException("PathAccessDenied",
					"Change path: check that the files are not opened by other applications: " + fileInfo.FullName);
			if (exc is System.Security.SecurityException)
				throw new CategorizedException("PathAccessDenied", 
					"Change path: not enough rights on this folder: " + fileInfo.FullName);
			
			// Any other failure, including a ValidationException from UpdateLocation, is wrapped
			// with the target path.
			throw new ValidationException("Errore durante lo spostamento della directory: " + location + StringDecoder.Decode("t"), exc);
		}
	}
	#endregion

	/// <remarks/>
	protected CaseInsensitiveHashlist GetChildNames()
	{
		// The set compares case-insensitively; it holds the last path segment of each child, and
		// children without a path add nothing.
		CaseInsensitiveHashlist names = new CaseInsensitiveHashlist();
		foreach (FileSystemNode child in children)
		{
			if (child.FullPath() != null)
				names.Add(Path.GetFileName(child.FullPath()));
		}
		return names;
	}

	/// <remarks/>
	private void FireDirectoryObjectNameChangedEvent (FileSystemNode child, string oldName, string newName)
	{
		ValidationException.RequireNonNull(new object[] { child, oldName, newName });

		if (DirectoryObjectNameChanged != null)
		{
			DirectoryObjectEventArgs args = new DirectoryObjectEventArgs(child, oldName, newName);

			if (DirectoryObjectNameChanged != null)
				DirectoryObjectNameChanged(this, args);
		}
	}

	/// <remarks/>
	protected void ClearChildren()
	{
		children.Clear();
	}


	/// <summary>
	/// confronta due percorsi ignorando il separatore finale
	/// </summary>
	//--------------------------------------------------------------------------------------------------------
	protected bool SameDirectoryPath (string path1, string path2)
	{
		// Only one trailing primary separator is stripped from each path, and the comparison is
		// case-sensitive: C:\a\ equals C:\a, but C:\A does not equal C:\a, which is why MoveTo
		// also compares lowercased paths.
		string sSep = new string(Path.DirectorySeparatorChar, 1);
		
		// eventuale separatore finale
		if (path1.EndsWith(sSep))
			path1 = path1.Remove(path1.Length - 1, 1);
		if(path2.EndsWith(sSep))
			path2 = path2.Remove(path2.Length - 1, 1);

		return path1.Equals(path2);			
	}

	/// <remarks/>
	protected internal override void AddToIndex()
	{
		// Only descendants are indexed, recursively through each child's AddToIndex; this item
		// contributes nothing of its own here.
		ICollection children = GetChildren();

		if (children != null)
			foreach (FileSystemNode child in children)
				child.AddToIndex();
	}

	/// <remarks/>
	protected virtual void FireImportedChildrenAddedEvents (IList newChildren) { throw new ValidationException ("Internal Error:  FireImportedChildrenAddedEvents called in super class"); }
	
	#region import/export support
	
	/// <remarks/>
	///<summary>
	/// unisce i figli di un oggetto importato
	///</summary>
	//=========================================================================
	protected internal virtual ArrayList MergeImportedObject (DocumentItem importedDiskDirObject, ZipFile importZipFile, Hashtable zipEntries, string[] relativePaths, string[] entryNames)
	{
		// The source must be of exactly this runtime type and a different instance; its own
		// children list is then merged.
		ValidationException.RequireNonNull(new object[] { importedDiskDirObject });

		//se la'rgomento passato non è della giusta classe, lancio un'eccezione
		if (!GetType().Equals(importedDiskDirObject.GetType()))
			throw new ValidationException("I due oggetti hanno classi differenti");

		// se sono la stessa istanza di oggetto, lancio un'eccezione: dovrei sovrascrivermi con
		// un merge
		if (this == importedDiskDirObject)
			throw new ValidationException("I due oggetti corrispondono alla stessa istanza dell'oggetto");

		return MergeImportedChildren (importedDiskDirObject.children, importZipFile, zipEntries, relativePaths, entryNames);
	}

	///<summary>
	/// aggiunge tutti i figli importati da un file zip
	///</summary>
	//=========================================================================
	protected internal virtual ArrayList MergeImportedChildren (ArrayList importedDiskDirObjectChildren, ZipFile importZipFile, Hashtable zipEntries, string[] relativePaths, string[] entryNames)
	{
		// Piccola iegiene nei parametri
		ValidationException.RequireNonNull(new object[] { importedDiskDirObjectChildren, importZipFile, relativePaths, entryNames });
		// relativePaths and entryNames are parallel arrays, with index i describing one zip entry,
		// hence the length check below.
		ValidationException.RequireElementsOfType(importedDiskDirObjectChildren, typeof(FileSystemNode));

		// varie ed eventuali
		if (relativePaths.Length != entryNames.Length)
			throw new ValidationException("MergeImportedChildren: arguments' length mismatch");

		// An empty import returns an empty list and extracts nothing.
		if (importedDiskDirObjectChildren.Count == 0)
			return new ArrayList();

		// The loop works on a copy, so it is not affected if RemoveChild alters the list that was
		// passed in.
		ArrayList safeCopyOfImportedRootObjectChildren = new ArrayList(importedDiskDirObjectChildren);

		// Sfrondamenti
		DocumentItem commonDocumentParent = GetCommonDocumentParent(safeCopyOfImportedRootObjectChildren);
		// i figli importati vengono mappati con le loro directory temporanee
		Hashtable filteredRelativePaths = MapChildrenToTempDirectories(safeCopyOfImportedRootObjectChildren);
		// relativePaths is rewritten in place: entries under an imported child point to that
		// child's new name, and all others become null.
		FilterRelativePaths(filteredRelativePaths, relativePaths);

		ArrayList ret = null;
		ZipArchiveManager fileSystemUtil = new ZipArchiveManager();
		try
		{
			// estraggo gli elementi zippati nella directory temporanea
			fileSystemUtil.ExtractEntries(AwareEnvironment.UserDir, importZipFile, relativePaths, entryNames, zipEntries);

			// ret becomes non-null only once extraction has succeeded; the catch block uses this
			// to tell later failures from extraction failures.
			ret = new ArrayList();
			foreach(FileSystemNode doImported in safeCopyOfImportedRootObjectChildren)
			{
				// rimuovo il figlio dal suo parent comune
				if (commonDocumentParent != null)
					commonDocumentParent.RemoveChild(doImported);

				// Only documents may lack a path; they skip relocation but are still adopted,
				// added and indexed below.
				if (doImported.FullPath() == null)
				{
					// un documento senza percorso non deve essere spostato su file system
					if (! (doImported is DocumentBase))
						throw new ValidationException("ERROR: node with a null path is not a DocumentBase instance. ");
					continue;
				}

				// The lookup uses the same DirectoryPath key MapChildrenToTempDirectories stored;
				// the value is relative and is joined with UserDir.
				string orgName = (string)filteredRelativePaths[doImported.DirectoryPath()];
				//prendo il path della dir temporanea da cui sono partito ed imposto questo
				string fullPath = Path.Combine(AwareEnvironment.UserDir, orgName);

				// repair is true, so any directory the extraction did not produce is created
				// instead of failing.
				doImported.UpdateLocation(fullPath,true);
			}

			FileSystemNode.AdoptChildren(this, safeCopyOfImportedRootObjectChildren);
			// Children are added straight to the list rather than through InsertChild.
			children.AddRange(safeCopyOfImportedRootObjectChildren);

			DateTime t1 = DateTime.Now;
			foreach (FileSystemNode child in safeCopyOfImportedRootObjectChildren)
				child.AddToIndex();
			TraceLogger.GetInstance().LogMessage("<< AddToIndex " + (DateTime.Now - t1));

			// Subclass events fire only after the children are adopted, listed and indexed.
			FireImportedChildrenAddedEvents(safeCopyOfImportedRootObjectChildren);

			ret.AddRange(safeCopyOfImportedRootObjectChildren);
		}
		catch(Exception exc)
		{
			// devo eliminare le directories temporanee generate dall'inserimento da zip
			int countOfNonDeletedFiles = 0;
			// Every mapped target path is removed whether it is a directory or a file; failures
			// are counted instead of thrown, so cleanup continues.
			foreach(string tempName in filteredRelativePaths.Values)
			{
				string tempPath = Path.Combine(AwareEnvironment.UserDir, tempName);

				try
				{
					if (Directory.Exists(tempPath))
					{
						Directory.Delete(tempPath, true);
					}
					else if (File.Exists(tempPath))
					{
						File.Delete(tempPath);
					}
				}
				catch (Exception)
				{
					countOfNonDeletedFiles++;
				}
			}
				
			string msgCountOfNonDeletedFiles = "Failed to remove the indicated temporary directories: " +
				countOfNonDeletedFiles;

			// Validation failures and any failure after extraction become a ValidationException; a
			// too-long path becomes a MessageException; anything else becomes a
			// CategorizedException.
			if (exc is ValidationException || ret != null)
				throw new ValidationException(msgCountOfNonDeletedFiles, exc);

			if (exc is System.IO.PathTooLongException)					
				throw new MessageException("The path of the document is too long");

			// Errore inaspettato
			throw new CategorizedException(msgCountOfNonDeletedFiles, exc);
		}
		//ritorno la lista dei *root object* inseriti nei documenti
		return ret;
	}

	/// <remarks/>
	private DocumentItem GetCommonDocumentParent(ArrayList importedChildren)
	{
		// All imported children must share one ParentUID: 5, 5, 5 looks up object 5, while 5, 7
		// throws. A shared zero means there is no parent and null is returned.
		ulong parentUid = 0;
		int index = 0;
		foreach (FileSystemNode child in importedChildren)
		{
			if (index++ == 0)
				parentUid = child.ParentUID();
			else if (parentUid != child.ParentUID())
				throw new ValidationException("The imported objects have different parents");
		}

		DocumentItem parent = null;
		if (parentUid != 0)
		{
			// The shared parent must be a DocumentItem of this exact class and not this item
			// itself.
			parent = IdentifiedObject.GetByUid(parentUid) as DocumentItem;
			if (parent == null)
				throw new ValidationException("The parent of the imported objects is not a directory object");
			if (!GetType().Equals(parent.GetType()))
				throw new ValidationException("The parent of the imported objects has a different class");
			if (this == parent)
				throw new ValidationException("The parent of the imported objects is the same instance");
		}
		return parent;
	}

	/// <remarks/>
	private Hashtable MapChildrenToTempDirectories(ArrayList importedChildren)
	{
		string directory = FullPath();
		// Names already taken start as this item's children plus every file and subdirectory
		// actually present in its folder, all compared case-insensitively.
		CaseInsensitiveHashlist usedNames = GetChildNames();

		ArrayList entries = new ArrayList();
		entries.AddRange(Directory.GetDirectories(directory));
		entries.AddRange(Directory.GetFiles(directory));
		foreach (string entry in entries)
		{
			string entryName = Path.GetFileName(entry);
			if (!usedNames.Contains(entryName))
				usedNames.Add(entryName);
		}

		string relativeDirectory = DirectoryPath();
		Hashtable map = new Hashtable();
		foreach (FileSystemNode child in importedChildren)
		{
			// Children without a path get no map entry, and MergeImportedChildren skips relocating
			// them.
			if (child.FullPath() == null)
				continue;

			// The label must equal the last path segment, since the new name is built from the
			// label.
			if (child.GetLabel() != Path.GetFileName(child.FullPath()))
				throw new ValidationException("The label of an imported object does not match its path");

			string name = child.GetLabel();
			if (child is DocumentItem)
			{
				// A directory always gets the suffix at least once and again while the result is
				// taken, so it never keeps its plain label.
				do
				{
					name += StringDecoder.Decode("r\u0013s");
				}
				while (usedNames.Contains(name));
			}
			else if (child is DocumentBase)
			{
				// A document keeps its name unless it is taken, in which case
				// AwareEnvironment.GetUniqueName picks another.
				if (usedNames.Contains(name))
				{
					string uniquePath = AwareEnvironment.GetUniqueName(usedNames, directory, name);
					name = Path.GetFileName(uniquePath);
				}
			}
			else
				throw new ValidationException("Unexpected imported object type");

			// Reserving the name prevents a later child in this same import from receiving it.
			usedNames.Add(name);
			// Hashtable.Add throws if two children share a DirectoryPath.
			map.Add(child.DirectoryPath(), Path.Combine(relativeDirectory, name));
		}
		return map;
	}

	/// <remarks/>
	private void FilterRelativePaths(Hashtable map, string[] relativePaths)
	{
		char separator = Path.DirectorySeparatorChar;
		// Depth is taken from the first key only; with an empty map it stays 0, no prefix matches
		// and every entry becomes null.
		int depth = 0;

		IEnumerator keys = map.Keys.GetEnumerator();
		if (keys.MoveNext())
			depth = ((string)keys.Current).Split(new char[] { separator }).Length;

		for (int i = 0; i < relativePaths.Length; i++)
		{
			string prefix = relativePaths[i];
			if (prefix == null)
				continue;

			int position = -1;
			// The loop finds the separator ending the first depth segments. With depth 2,
			// a\b\c\d.txt stops at index 3, giving prefix a\b, and maps to mapped + \c\d.txt. A
			// path with fewer separators leaves position at -1 and is looked up whole.
			for (int segment = 0; segment < depth; segment++)
			{
				if ((position = prefix.IndexOf(separator, position + 1)) < 0)
					break;
			}

			// Position 0 means the path begins with the separator that ends its first segment.
			if (position == 0)
				throw new ValidationException("Invalid relative path: " + prefix);

			if (position > 0)
				prefix = prefix.Substring(0, position);

			// The Hashtable indexer returns null for an unknown key, and keys compare
			// case-sensitively, so a prefix must match exactly.
			string mapped = (string)map[prefix];
			if (mapped == null)
				relativePaths[i] = null;
			else if (position > 0)
				relativePaths[i] = mapped + relativePaths[i].Substring(position);
			else
				relativePaths[i] = mapped;
		}
	}
	#endregion

	/// <remarks/>
	public virtual int Count
	{
		get { return children.Count; }
	}

	#region class DirectoryObjectEventArgs
	/// <summary>
	/// Carries the child with its name before and after a change; RenameChildCommand raises it
	/// through FireDirectoryObjectNameChangedEvent.
	/// </summary>
	public class DirectoryObjectEventArgs: EventArgs
	{
		private string	oldName;
		private string	newName;
		private FileSystemNode child;

		//-------------------------------------------------------
		public DirectoryObjectEventArgs(FileSystemNode child, string oldName, string newName)
		{
			this.child	 = child;
			this.oldName = oldName;
			this.newName = newName;
		}

		//-------------------------------------------------------
		public string OldName { get { return oldName; } }

		//-------------------------------------------------------
		public string NewName { get { return newName; } }

		//-------------------------------------------------------
		public FileSystemNode Child { get { return child; } }
	}
	#endregion

	#region class RemoveChildCommand
	/// <summary>
	/// Execute detaches the child and moves its files to a unique temporary path; undo moves them
	/// back, recreates the directories, reinserts the child at its old position and indexes it
	/// again.
	/// </summary>
	public class RemoveChildCommand : UndoableCommand
	{
		protected DocumentItem receiver;
		protected FileSystemNode child;
		protected FileSystemNode.MoveNodeCommand moveCommand;
		/// <summary>
		/// Holds RemoveChild's result, which InternalUndo passes to InsertChild as the position.
		/// </summary>
		private int state;

		public RemoveChildCommand(DocumentItem receiver, FileSystemNode child, UndoableCommand.LogBlock logInfo) : base(logInfo)
		{
			ValidationException.RequireNonNull(new object[] { receiver, child });

			this.receiver = receiver;
			this.child = child;
		}

		protected override string GetLoggingInfo()
		{
			// The label part is added only when the label is non-empty.
			return StringDecoder.Decode("\u0008?75,?>z") + child.GetType().Name
				+ (child.GetLabel().Equals(string.Empty) ? string.Empty : StringDecoder.Decode("z4;7?>z") + child.GetLabel())
				+ StringDecoder.Decode("t");
		}

		protected override void InternalExecute()
		{
			state = receiver.RemoveChild(child);
			// The move command is built on each execute with a destination from
			// GetDestinationPath, which subclasses can override.
			moveCommand = new FileSystemNode.MoveNodeCommand(child, GetDestinationPath(), this.Log());
			moveCommand.Execute();
		}

		protected override void InternalUndo()
		{
			// Order matters: the files come back first, then Assure recreates any missing
			// directories, and only then is the child reinserted and indexed.
			moveCommand.Undo();
			AssureNode(child);
			receiver.InsertChild(child, state);
			child.AddToIndex();
		}

		protected override void InternalRedo()
		{
			state = receiver.RemoveChild(child);
			// Redo reuses the stored move command, so it goes to the same temporary path as the
			// first execute.
			moveCommand.Redo();
		}

		protected virtual string GetDestinationPath()
		{
			return AwareEnvironment.GetUniqueTempFilePath(StringDecoder.Decode("\u000E?7*"), false);
		}

		private void AssureTree(DocumentItem item)
		{
			// Unlike Assure alone, which recurses only when it creates a directory, this walks the
			// whole subtree every time.
			item.Assure();

			ICollection itemChildren = item.GetChildren();
			if (itemChildren != null)
				foreach (FileSystemNode node in itemChildren)
					AssureNode(node);
		}

		private void AssureNode(FileSystemNode node)
		{
			// Documents need no directory, DocumentItems are handled recursively, and any other
			// node type is rejected.
			if (node is DocumentBase)
				return;

			if (node is DocumentItem)
			{
				AssureTree((DocumentItem)node);
				return;
			}

			throw new ValidationException("Unexpected node type: " + node.GetType() + StringDecoder.Decode("t"));
		}
	}
	#endregion

	#region class InsertChildCommand
	public class InsertChildCommand : UndoableCommand
	{
		private DocumentItem receiver;
		private FileSystemNode child;
		private int index;

		public InsertChildCommand(DocumentItem receiver, FileSystemNode child, UndoableCommand.LogBlock logInfo) : base(logInfo)
		{
			ValidationException.RequireNonNull(new object[] { receiver, child });

			this.receiver = receiver;
			this.child = child;
			// Stays -1 until the first execute sets it.
			index = -1;
		}

		protected override void InternalExecute()
		{
			// Inserting at the current Count appends the child; redo reuses this same index.
			index = receiver.Count;
			receiver.InsertChild(child, index);
		}

		protected override void InternalUndo()
		{
			receiver.RemoveChild(child);
		}

		protected override void InternalRedo()
		{
			receiver.InsertChild(child, index);
		}

		protected override string GetLoggingInfo()
		{
			return "Inserted " + child.GetType().Name + " " + child.GetLabel();
		}
	}
	#endregion

	#region class RenameChildCommand
	public class RenameChildCommand : UndoableCommand
	{
		private DocumentItem receiver;
		private FileSystemNode child;
		private FileSystemNode.MoveNodeCommand moveCommand;
		private string newName;
		private string oldName;

		public RenameChildCommand(DocumentItem receiver, FileSystemNode child, string name, UndoableCommand.LogBlock logInfo) : base(logInfo)
		{
			ValidationException.RequireNonNull(new object[] { receiver, child, name });

			// Construction proceeds only when child.IsNameFixed() returns true.
			if (!child.IsNameFixed())
				throw new CategorizedException("The name of " + child.GetLabel() + " cannot be changed");

			if (!IsValidName(name))
				throw new CategorizedException("The name " + name + " is not valid");

			if (!receiver.Contains(child))
				throw new ValidationException(child.GetLabel() + " is not a child of " + receiver.GetLabel());

			this.receiver = receiver;
			this.child = child;
			// Validation ran on the untrimmed name, while the trimmed one is stored and used for
			// the target.
			newName = name.Trim();
			oldName = this.child.GetLabel();
			// The target is computed once, here, as a sibling of the child's current location, so
			// every execute and redo moves to that same path.
			moveCommand = new FileSystemNode.MoveNodeCommand(child, child.GetLocationWithName(newName), this.Log());
		}

		protected override void InternalExecute()
		{
			// Labels are read just before and after the move, so the event reports the names
			// actually involved.
			string previousName = child.GetLabel();
			moveCommand.Execute();
			receiver.FireDirectoryObjectNameChangedEvent(child, previousName, child.GetLabel());
		}

		protected override void InternalUndo()
		{
			string previousName = child.GetLabel();
			moveCommand.Undo();
			receiver.FireDirectoryObjectNameChangedEvent(child, previousName, child.GetLabel());
		}

		protected override void InternalRedo()
		{
			string previousName = child.GetLabel();
			moveCommand.Redo();
			receiver.FireDirectoryObjectNameChangedEvent(child, previousName, child.GetLabel());
		}

		protected override string GetLoggingInfo()
		{
			return StringDecoder.Decode("\u00192;4=?>z") + child.GetType().Name + " " + child.GetLabel();
		}

		private bool IsValidName(string name)
		{
			// An empty name passes, since the loop has no character to test.
			char[] forbidden = new char[]
			{
				Path.AltDirectorySeparatorChar,
				Path.DirectorySeparatorChar,
				Path.PathSeparator,
				Path.VolumeSeparatorChar,
				'*',
				'?'
			};

			foreach (char c in name)
			{
				foreach (char f in forbidden)
					if (c == f)
						return false;

				foreach (char f in Path.InvalidPathChars)
					if (c == f)
						return false;
			}
			return true;
		}
	}
	#endregion
}
#endregion
