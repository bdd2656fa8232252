/// <summary>
/// Supplies the type list and default extension for a further output format of the external tool,
/// which ExternalToolConverter and ProcessConverter run.
/// </summary>
public class OfficeDocumentConverter : ExternalToolConverter
{
	/// <summary>
	/// Default constructor
	/// </summary>
	public OfficeDocumentConverter()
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

    	 	supportedTypes.Add(StringDecoder.Decode(";**639;.354u*><"));
			supportedTypes.Add(StringDecoder.Decode(";**639;.354u\"w*><"));
			supportedTypes.Add(StringDecoder.Decode(""));
			supportedTypes.Add(StringDecoder.Decode(""));
			supportedTypes.Add(StringDecoder.Decode(""));
			supportedTypes.Add(StringDecoder.Decode(""));
			// Decoded from the same string as DefaultExtension, so the converter is also
			// registered under its output extension.
			supportedTypes.Add(StringDecoder.Decode("t*><"));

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
			return StringDecoder.Decode("t*><");
		}
	}
}
