using com.renbeNor.aware.domain;
public sealed class NullConverter : TextConverter
{
	private static NullConverter instance = null;

	private NullConverter()
	{
	}

	public override string ConvertToText(string sourceLocation)
	{
		ValidationException.RequireNonNull(new object[] { sourceLocation });

		return AwareEnvironment.NoExtractFile;
	}

	/// <summary>
	/// Determines what document extension to use for the source document (e.g. .html,
	/// .txt, .shtml etc) based on the source extension
	/// </summary>
	/// <param name="sourceExtension">the location of the original file</param>
	/// <returns>the destination containing the proper extension</returns>
	public override string DetermineExtension(string sourceExtension)
	{
		return sourceExtension;
	}

	public static NullConverter GetInstance()
	{
		if(instance == null)
		{
			instance = new NullConverter();
		}
		return instance;
	}

	/// <summary>
	/// An empty ArrayList
	/// </summary>
	public override System.Collections.IList SupportedTypes
	{
		get
		{
			return new System.Collections.ArrayList();
	   	}
	}

	/// <summary>
	/// This property throws an exception because there is no default 
	/// extension for this converter (it does pass-through 
	/// processing that does not alter extensions)
	/// </summary>
	protected override string DefaultExtension
	{
		get 
		{
			throw new ValidationException(StringDecoder.Decode(""));
		}
	}
}
