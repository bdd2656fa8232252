using com.renbeNor.aware.domain;

/// <summary>
/// Base of the converters that turn a document into a text file
/// in the extracts directory.
/// </summary>
public abstract class TextConverter
{
	private static object fileNameLock = new object();

	/// <summary>
	/// Converts the document to text
	/// </summary>
	/// <param name="sourceLocation">the absolute path to the source file</param>
	/// <returns>the absolute path to the text file, or the no-extract file</returns>
	public abstract string ConvertToText(string sourceLocation);

	/// <summary>
	/// The MIME types and extensions this converter handles
	/// </summary>
	public abstract System.Collections.IList SupportedTypes
	{
		get;
	}

	/// <summary>
	/// The extension given to documents of this converter
	/// </summary>
	protected abstract string DefaultExtension
	{
		get;
	}

	/// <summary>
	/// Determines what document extension to use for the source document
	/// based on the source extension: a supported extension is kept,
	/// any other becomes the default extension
	/// </summary>
	/// <param name="sourceExtension">the extension of the original file</param>
	/// <returns>the extension for the stored document</returns>
	public virtual string DetermineExtension(string sourceExtension)
	{
		foreach(string type in this.SupportedTypes)
		{
			if(string.Compare(type, sourceExtension, true) == 0)
			{
				return sourceExtension;
			}
		}
		return this.DefaultExtension;
	}

	/// <summary>
	/// Transfers the source document to its destination
	/// </summary>
	public virtual void PreprocessAndTransfer(System.Uri sourceUri, string source, string dest)
	{
		System.IO.File.Copy(source, dest, true);
	}

	/// <summary>
	/// Creates a new empty file in the extracts directory for a converted text
	/// </summary>
	/// <returns>the absolute path to the new file</returns>
	public static string CreateFileName()
	{
		lock(fileNameLock)
		{
			string fileName = AwareEnvironment.GetUniqueName(null, AwareEnvironment.ExtractsDir, string.Empty);
			System.IO.File.Create(fileName).Close();
			return fileName;
		}
	}
}
