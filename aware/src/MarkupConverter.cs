/*
 * Turns markup documents into plain text and prepares them for transfer. ConvertToText reads the
 * source and runs it through eleven static case-insensitive patterns in StripMarkup, each match
 * replaced with the same decoded string. It trims the result and writes it read-only to a new file
 * from CreateFileName. PreprocessAndTransfer works separately: it inserts a marker carrying the
 * source URI after each match of insertionPattern, or prepends the marker when nothing matched,
 * then writes the result to the destination. insertionText and insertionDone are instance state
 * shared between PreprocessAndTransfer and its InsertAfterMatch callback, so concurrent calls on
 * one instance would share them.
 */
using com.renbeNor.aware.domain;
using System.Text.RegularExpressions;

public class MarkupConverter : TextConverter
{
	/// <summary>
	/// Used with the InsertAfterMatch evaluator, which keeps group 1 of each match and appends
	/// insertionText.
	/// </summary>
	private static Regex insertionPattern = new Regex(StringDecoder.Decode(""), RegexOptions.IgnoreCase | RegexOptions.Compiled);
	/// <summary>
	/// Singleline lets the dot match newlines, so these patterns can span line breaks. StripMarkup
	/// applies them in order 1 to 11, each to the output of the previous one.
	/// </summary>
	private static Regex cleanupPattern1 = new Regex(StringDecoder.Decode("f{wwrt&\u0006)spewwd"), RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
	private static Regex cleanupPattern2 = new Regex(StringDecoder.Decode(""), RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
	private static Regex cleanupPattern3 = new Regex(StringDecoder.Decode("f).#6?tqefu).#6?d"), RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
	private static Regex cleanupPattern4 = new Regex(StringDecoder.Decode("f<(;7?)?.tqefu<(;7?)?.d"), RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
	private static Regex cleanupPattern5 = new Regex(StringDecoder.Decode(""), RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
	private static Regex cleanupPattern6 = new Regex(StringDecoder.Decode(""), RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
	private static Regex cleanupPattern7 = new Regex(StringDecoder.Decode(""), RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
	private static Regex cleanupPattern8 = new Regex(StringDecoder.Decode(""), RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
	private static Regex cleanupPattern9 = new Regex(StringDecoder.Decode("ftqed"), RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
	private static Regex cleanupPattern10 = new Regex(StringDecoder.Decode("|\u0006-qea"), RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
	private static Regex cleanupPattern11 = new Regex(StringDecoder.Decode(""), RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
	/// <summary>
	/// Rebuilt on every PreprocessAndTransfer call from the source URI and read by
	/// InsertAfterMatch.
	/// </summary>
	private string insertionText;
	/// <summary>
	/// Reset before each replacement and set by InsertAfterMatch on any match. While it stays
	/// false, the marker is prepended instead.
	/// </summary>
	private bool insertionDone;

	/// <summary>
	/// Default constructor  
	/// </summary>
	public MarkupConverter()
	{
	}

	///<summary>
	/// Converts HTTP / Web-based file types into simple text files 
	/// </summary>
	public override string ConvertToText(string sourceLocation)
	{
		string returnValue;

		ValidationException.RequireNonNull(new object[] { sourceLocation });

		returnValue = null;
		System.IO.StreamWriter writeFile = null;
		try
		{
			// Markup is stripped before a file name is generated, so a read failure leaves no
			// output file to delete.
			string outputString = this.StripMarkup(sourceLocation);

			returnValue = TextConverter.CreateFileName();
			writeFile = new System.IO.StreamWriter(returnValue);

			writeFile.Write(outputString);
			writeFile.Close();
			// The writer is closed before the read-only attribute is set. On failure the catch
			// closes it again, but only once a file name exists, then deletes the file.
			System.IO.File.SetAttributes(returnValue, System.IO.FileAttributes.ReadOnly);
		}
		catch(System.Exception generalException)
		{
			TraceLogger.GetInstance().LogMessage(StringDecoder.Decode("") + generalException.Message + StringDecoder.Decode("t"));
			try
			{
				if(returnValue != null)
				{
					if(writeFile != null)
					{
						writeFile.Close();
					}
					System.IO.File.Delete(returnValue); 
				}
			}
			catch(System.Exception)
			{
				TraceLogger.GetInstance().LogMessage(StringDecoder.Decode("") + returnValue + StringDecoder.Decode("t"));
			}
			finally
			{
				// Runs even when cleanup itself threw, so every failure ends as NoExtractFile.
				returnValue = AwareEnvironment.NoExtractFile;
			}
		}
		return returnValue;
	}

	/// <summary>
	/// Provides preprocessing functionality
	/// </summary>
	public override void PreprocessAndTransfer(System.Uri sourceUri, string source, string dest)
	{
		System.IO.StreamReader inputReader = null;
		string readData;
		
		try
		{
			// Encoding.Default is used both here and for the write below, so text is read and
			// written with the same system encoding.
			inputReader = new System.IO.StreamReader(source, System.Text.Encoding.Default);
			readData = inputReader.ReadToEnd();
		}
		finally
		{
			if(inputReader!=null)
			{
				inputReader.Close();
			}
		}

		insertionText = StringDecoder.Decode("f8;)?z2(?<gx") + sourceUri.AbsoluteUri + StringDecoder.Decode("xud");
		insertionDone = false;

		// A pattern with zero-length text is skipped. insertionDone then stays false, and the
		// marker is prepended below.
		if(insertionPattern.ToString().Length > 0)
		{
			readData = insertionPattern.Replace(readData, this.InsertAfterMatch);
		}
		if(!insertionDone)
		{
			// With no match, a warning naming the URI is logged and the marker goes at the very
			// start of the document.
			TraceLogger.GetInstance().LogWarning(System.Convert.ToString(sourceUri.AbsoluteUri) + StringDecoder.Decode(""));
			readData = insertionText + readData;
		}

		System.IO.StreamWriter writer = null;
		
		try
		{
			// append is false, so an existing destination file is overwritten.
			writer = new System.IO.StreamWriter(dest, false, System.Text.Encoding.Default);
			writer.Write(readData);
		}
		finally
		{
			if(writer!=null)
			{
				writer.Close();
			}
		}
	}

	/// <summary>
	/// Determines what document extension to use for the source document (e.g. .html,
	/// .txt, .shtml etc) based on the source extension
	/// </summary>
	/// <param name="sourceExtension">the location of the original file</param>
	/// <returns>the destination containing the proper extension</returns>
	public override string DetermineExtension(string sourceExtension)
	{
		// The source extension is ignored; every document gets DefaultExtension.
		return DefaultExtension;
	}

	/// <summary>
	/// Reads the source document and replaces the matched markup
	/// of the web-based document with spaces
	/// </summary>
	private string StripMarkup(string source)
	{
		// The whole source is read into memory. File.OpenText decodes as UTF-8, unlike the
		// Encoding.Default read in PreprocessAndTransfer.
		System.IO.StreamReader open = System.IO.File.OpenText(source);
		string returnValue = open.ReadToEnd();
		open.Close();

		// Order matters: each pattern sees the text already changed by the ones before it.
		returnValue = Replace(cleanupPattern1, returnValue, StringDecoder.Decode("z"));
		returnValue = Replace(cleanupPattern2, returnValue, StringDecoder.Decode("z"));
		returnValue = Replace(cleanupPattern3, returnValue, StringDecoder.Decode("z"));
		returnValue = Replace(cleanupPattern4, returnValue, StringDecoder.Decode("z"));
		returnValue = Replace(cleanupPattern5, returnValue, StringDecoder.Decode("z"));
		returnValue = Replace(cleanupPattern6, returnValue, StringDecoder.Decode("z"));
		returnValue = Replace(cleanupPattern7, returnValue, StringDecoder.Decode("z"));
		returnValue = Replace(cleanupPattern8, returnValue, StringDecoder.Decode("z"));
		returnValue = Replace(cleanupPattern9, returnValue, StringDecoder.Decode("z"));
		returnValue = Replace(cleanupPattern10, returnValue, StringDecoder.Decode("z"));
		returnValue = Replace(cleanupPattern11, returnValue, StringDecoder.Decode("z"));

		// Trim drops leading and trailing whitespace left after all replacements.
		return returnValue.Trim();
	}

	/// <summary>
	/// Replaces the matches of the pattern; a blank pattern matches nothing
	/// </summary>
	private static string Replace(Regex pattern, string input, string replacement)
	{
		// A pattern with zero-length text would match at every position and insert the replacement
		// between all characters, so the input is returned unchanged instead.
		if(pattern.ToString().Length == 0)
		{
			return input;
		}
		return pattern.Replace(input, replacement);
	}

	private string InsertAfterMatch(Match input)
	{
		insertionDone = true;
		// Only group 1 of the match is kept; any other matched text is dropped. For example, if
		// group 1 captured X, the match becomes X followed by the marker.
		return System.Convert.ToString(input.Groups[1]) + insertionText;
	}

	public override System.Collections.IList SupportedTypes
	{
		get
		{
			System.Collections.IList supportedTypes = new System.Collections.ArrayList();
			supportedTypes.Add(StringDecoder.Decode(".?\".u2.76"));
			supportedTypes.Add(StringDecoder.Decode("t2.76"));
			supportedTypes.Add(StringDecoder.Decode("t2.7"));
			supportedTypes.Add(StringDecoder.Decode("t)2.76"));
			supportedTypes.Add(StringDecoder.Decode("t02.76"));
			supportedTypes.Add(StringDecoder.Decode("t;)*"));
			supportedTypes.Add(StringDecoder.Decode("t0)*"));
			supportedTypes.Add(StringDecoder.Decode("t*2*"));
			return supportedTypes;
		}
	}

	protected override string DefaultExtension
	{
		get
		{
			// Decoded from the same string as the second SupportedTypes entry, so the converter is
			// registered under its own output extension.
			return StringDecoder.Decode("t2.76");
		}
	}
}
