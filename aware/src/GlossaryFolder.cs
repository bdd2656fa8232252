using com.renbeNor.aware.domain;
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;

/// <summary>
/// The top-level folder of the library. It holds the term index of the
/// library and has no folder children of its own.
/// </summary>
[Serializable]
public class GlossaryFolder : DocumentItem, ITermCollectionHolder
{
	private TermIndex2 termIndex;

	public GlossaryFolder() : base(0)
	{
		isNameFixed = false;
		isLocationFixed = false;

		// Create a default library folder.
		string defaultLocation = Path.Combine(AwareEnvironment.UserDir,
			StringDecoder.Decode("\u001C36?z\u0016;.?("));
		
		try
		{
			if (Directory.Exists(defaultLocation))
			{
				try
				{
					// If the incoming default library folder exists, move it so
					// that we can create a new default folder.
					Directory.Move(defaultLocation, 
						AwareEnvironment.GetUniqueName(null,
						Path.GetDirectoryName(defaultLocation),
						Path.GetFileName(defaultLocation)));
				}
				catch(Exception)
				{
					throw new CategorizedException(
						AWARE.Resources.LibFolderMoveDefaultLibFail + 
						defaultLocation + AWARE.Resources.LogReference);
				}
			}

			this.CreateDirectory(defaultLocation);

			// Create the term index and pass a reference to self.
			termIndex = new TermIndex2(this, 
				StringDecoder.Decode("\u0019566?9.354"));
		}
		catch(CategorizedException ge)
		{
			// If any exception occured, delete any location we created.
			base.RemoveDirectory();

			throw new CategorizedException(
				AWARE.Resources.LibFolderViewerLibCreateFail +
				AWARE.Resources.LogReference,
				ge);
		}
	}

	#region Code for deserialising (ISerializable impl) ---------------------
	
	/// <summary>
	/// Special constructor for deserialising.
	/// </summary>
	/// <param name="info">The place to get serialised data from.</param>
	/// <param name="context">The streaming context.</param>
	protected GlossaryFolder(SerializationInfo info, StreamingContext context) : 
		base(info, context)
	{
		termIndex = (TermIndex2)info.GetValue(
			StringDecoder.Decode("\u001C36?\u0016;.?(\u00185\"\u0005>59/7?4.\u0019566?9.354"), 
			typeof(TermIndex2));
	}

	/// <summary>
	/// For serialisation.
	/// </summary>
	/// <param name="info">Serialisation info object to load.</param>
	/// <param name="context">Streaming context.</param>
	public override void GetObjectData(SerializationInfo info, 
		StreamingContext context)
	{
		base.GetObjectData (info, context);  // generic processing
		info.AddValue(StringDecoder.Decode("\u001C36?\u0016;.?(\u00185\"\u0005>59/7?4.\u0019566?9.354"), termIndex);
	}

	#endregion

	protected override ICollection GetChildren()
	{
		ArrayList c = new ArrayList(); // list of serializable children

		if (termIndex != null) 
			c.Add(termIndex);

		return c;
	}

	protected override int RemoveChild(FileSystemNode child)
	{
		throw new ValidationException(AWARE.Resources.LibFolderCannotRemoveChild);
	}

	protected override void InsertChild(FileSystemNode child, int index)
	{
		throw new ValidationException(AWARE.Resources.LibFolderCannotInsertChild);
	}

	protected internal override System.Collections.ArrayList MergeImportedObject(
		DocumentItem importedDiskDirObject, 
		ICSharpCode.SharpZipLib.Zip.ZipFile importZipFile, 
		System.Collections.Hashtable zipEntries, 
		string[] relativePaths, 
		string[] entryNames)
	{
		ValidationException.RequireNonNull(new object[] { importedDiskDirObject });

		// Needed to cast the imported object to the folder type.
		GlossaryFolder importedLibFolder = importedDiskDirObject as GlossaryFolder;
		if (importedLibFolder == null)
		{
			// Could not cast it.
			throw new ValidationException(
				AWARE.Resources.LibFolderImportException);
		}

		if (this == importedLibFolder)		
		{
			// Same library being imported
			throw new ValidationException(
				 AWARE.Resources.LibFolderImportSameLibException);
		}

		// Can do operation using the termIndex member.
		return termIndex.MergeImportedObject(
			importedLibFolder.termIndex, 
			importZipFile, 
			zipEntries, 
			relativePaths, 
			entryNames);
	}

	/// <summary>
	/// Gets the term index of this folder.
	/// </summary>
	public DocumentFolder GetTermIndex()
	{
		return termIndex;
	}

	/// <summary>
	/// Gets the term collection.
	/// </summary>
	/// <value>The term collection.</value>
	/// <remarks>A wrapper of the term collection.</remarks> 
	public TermIndex TermCollection
	{
		get {return termIndex.TermCollection;}
	}
}
