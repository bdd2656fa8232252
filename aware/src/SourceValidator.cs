using System;
using System.IO;

/// <summary>Tells what kind of document a document's source is.</summary>
public class SourceValidator
{
	private static readonly byte[] PdfSignature = new byte[] { (byte)'%', (byte)'P', (byte)'D', (byte)'F', (byte)'-' };

	private SourceValidator()
	{
	}

	/// <summary>
	/// Whether the source is a PDF document: its path ends in .pdf, or it is a local file that starts with the
	/// PDF signature.
	/// </summary>
	public static bool IsPdf(Uri sourceUri)
	{
		if (sourceUri == null)
		{
			return false;
		}
		string path = sourceUri.IsAbsoluteUri ? sourceUri.AbsolutePath : sourceUri.OriginalString;
		if (Path.GetExtension(path).Equals(".pdf", StringComparison.OrdinalIgnoreCase))
		{
			return true;
		}
		if (!sourceUri.IsAbsoluteUri || !sourceUri.IsFile || !File.Exists(sourceUri.LocalPath))
		{
			return false;
		}
		byte[] start = new byte[PdfSignature.Length];
		using (FileStream file = File.OpenRead(sourceUri.LocalPath))
		{
			if (file.Read(start, 0, start.Length) < start.Length)
			{
				return false;
			}
		}
		for (int i = 0; i < start.Length; i++)
		{
			if (start[i] != PdfSignature[i])
			{
				return false;
			}
		}
		return true;
	}
}
