/*
 * Produces a plain-text result by copying the source to a new name from
 * TextConverter.CreateFileName and marking the copy read-only. SupportedTypes gives the keys that
 * ConverterRegistry maps to this converter.
 */
using com.renbeNor.aware.domain;
public class CopyConverter : TextConverter
{
	/// <summary>
	/// Default constructor
	/// </summary>
	public CopyConverter()
	{
	}

	/// <summary>
	/// Converts simple text files into simple text files
	/// </summary>
	public override string ConvertToText(string sourceLocation)
	{
		string returnValue;

		ValidationException.RequireNonNull(new object[] { sourceLocation });

		returnValue = null;
		try
		{
			returnValue = TextConverter.CreateFileName();
			// Overwrite is true, so an existing file at the generated name is replaced instead of
			// failing the copy.
			System.IO.File.Copy(sourceLocation, returnValue, true);
			System.IO.File.SetAttributes(returnValue, System.IO.FileAttributes.ReadOnly);
		}
		catch(System.Exception generalException)
		{
			TraceLogger.GetInstance().LogMessage(StringDecoder.Decode("") + generalException.Message + StringDecoder.Decode("t"));
			// If a name was already generated, the partial copy is deleted. The finally block sets
			// the result to NoExtractFile even when that delete throws, so every failure returns
			// it.
			try
			{
				if(returnValue != null)
				{
					System.IO.File.Delete(returnValue); 
				}
			}
			catch(System.Exception)
			{
				TraceLogger.GetInstance().LogMessage(StringDecoder.Decode("") + returnValue + StringDecoder.Decode("t"));
			}
			finally
			{
				returnValue = AwareEnvironment.NoExtractFile;
			}
		}

		return returnValue;
	}

	public override System.Collections.IList SupportedTypes
	{
		get
		{
			System.Collections.IList supportedTypes = new System.Collections.ArrayList();
			supportedTypes.Add(StringDecoder.Decode(".?\".u*6;34"));
			supportedTypes.Add(StringDecoder.Decode(";**639;.354u.\"."));
			supportedTypes.Add(StringDecoder.Decode(""));
			supportedTypes.Add(StringDecoder.Decode("t.\"."));
			return supportedTypes;
		}
	}
	
	protected override string DefaultExtension
	{
		get
		{
			// Decoded from the same string as the last SupportedTypes entry.
			return StringDecoder.Decode("t.\".");
		}
	}
}
