/// <summary>
/// Supplies the type list and default extension for another output format of the external tool.
/// ExternalToolConverter builds the command line from DefaultExtension, and ProcessConverter runs
/// it.
/// </summary>
public class LegacyConverter : ExternalToolConverter
{
	/// <summary>
	/// Default constructor
	/// </summary>
	public LegacyConverter()
	{
	}

	/// <summary>
	/// List of supported file extensions
	/// </summary>
	public override System.Collections.IList SupportedTypes
	{
		get
		{
			System.Collections.IList supportedTypes = new System.Collections.ArrayList();

    	 	supportedTypes.Add(StringDecoder.Decode(""));
			supportedTypes.Add(StringDecoder.Decode(""));
			supportedTypes.Add(StringDecoder.Decode(";**6u.?\"."));
			supportedTypes.Add(StringDecoder.Decode(""));
			supportedTypes.Add(StringDecoder.Decode(""));
			supportedTypes.Add(StringDecoder.Decode(""));
			supportedTypes.Add(StringDecoder.Decode(""));
			supportedTypes.Add(StringDecoder.Decode(""));
			supportedTypes.Add(StringDecoder.Decode(""));
			supportedTypes.Add(StringDecoder.Decode(""));
			// DefaultExtension is decoded from this same string, so the converter is also
			// registered under its own output extension. The entry after this one adds a second
			// key.
			supportedTypes.Add(StringDecoder.Decode("t>59"));
			supportedTypes.Add(StringDecoder.Decode("t>5."));

			return supportedTypes;
        }
	}

	/// <summary>
	/// The default extension
	/// </summary>
	protected override string DefaultExtension
	{
		get
		{
			return StringDecoder.Decode("t>59");
		}
	}
}
