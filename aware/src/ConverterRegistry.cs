using com.renbeNor.aware.collections;
public class ConverterRegistry
{
	private CaseInsensitiveHashtable converterMap;

	private ConverterRegistry()
	{
		this.RegisterConverters();
	}

	/// <summary>
	/// Returns a TextConverter object that can be used to
	/// convert documents to text.
	/// </summary>
	/// <param name="mimeType">the mime type of the document</param>
	/// <param name="extension">the extension of the document we 
	/// are converting. It is looked up before the MIME type.
	/// </param>
	/// <returns>the matching converter, or the pass-through converter if none matches</returns>
	public TextConverter GetConverter(string mimeType, string extension)
	{
		TextConverter converter = this.FindConverter(mimeType, extension);
		if(converter == null)
		{
			// NullConverter performs no conversion and is used when no specific converter matches
			converter = NullConverter.GetInstance();
		}
		return converter;
	}

	/// <summary>
	/// Determines if a converter exists for the specified mime type and extension
	/// Note that since the GetConverter() method never returns null, we cannot use it to determine
	/// if we were able to find a specific converter for a mime type/extension.
	/// </summary>
	/// <param name="mimeType">the mime type of the document</param>
	/// <param name="extension">the extension of the document</param> 
	/// <returns>true if a specific converter exists</returns>
	public bool HasConverter(string mimeType, string extension)
	{
		return this.FindConverter(mimeType, extension) != null;
	}

	private void RegisterConverters()
	{
		converterMap = new CaseInsensitiveHashtable();

		System.Collections.ArrayList converters = new System.Collections.ArrayList();
		converters.Add(new CopyConverter());
		converters.Add(new MarkupConverter());
		converters.Add(new LegacyConverter());
		converters.Add(new OfficeDocumentConverter());
		converters.Add(new ExternalToolTextConverter());
		converters.Add(new SpreadsheetConverter());
		converters.Add(new PresentationConverter());

		foreach(TextConverter converter in converters)
		{
			foreach(string mimeType in converter.SupportedTypes)
			{
				// a blank type names no document
				if(mimeType.Length == 0)
				{
					continue;
				}
				if(converterMap.Contains(mimeType) == true)
				{
					throw new ValidationException(StringDecoder.Decode("") + mimeType);
				}
				converterMap[mimeType] = converter;
			}
		}
	}

	private TextConverter FindConverter(string mimeType, string extension)
	{
		TextConverter converter = null;

		if (extension != null)
		{
			converter = (TextConverter)converterMap[extension];
		}
		if((converter == null) && (mimeType != null))
		{
			converter = (TextConverter)converterMap[mimeType];
		}
		return converter;
	}
	private static ConverterRegistry instance = null;
	public static ConverterRegistry GetInstance()
	{
		if(instance == null)
		{
			instance = new ConverterRegistry();
		}
		return instance;
	}
}
