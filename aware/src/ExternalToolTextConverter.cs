/// <summary>
/// Supplies the type list and default extension for one output format of the external tool.
/// ExternalToolConverter passes DefaultExtension without its first character as the tool's output
/// format, and ProcessConverter runs the tool and collects the text.
/// </summary>
public class ExternalToolTextConverter : ExternalToolConverter
{
	/// <summary>
	/// Default constructor
	/// </summary>
	public ExternalToolTextConverter()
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
			supportedTypes.Add(StringDecoder.Decode(""));
			supportedTypes.Add(StringDecoder.Decode(""));
			supportedTypes.Add(StringDecoder.Decode(""));
			supportedTypes.Add(StringDecoder.Decode(""));
			supportedTypes.Add(StringDecoder.Decode(""));
			supportedTypes.Add(StringDecoder.Decode(""));
			supportedTypes.Add(StringDecoder.Decode(""));
			// The last entry is decoded from the same string as DefaultExtension, so this
			// converter is also registered under its own output extension.
			supportedTypes.Add(StringDecoder.Decode("t\"6)"));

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
			return StringDecoder.Decode("t\"6)");
		}
	}
}
