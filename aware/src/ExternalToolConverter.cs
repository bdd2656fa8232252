public abstract class ExternalToolConverter : ProcessConverter
{
	/// <summary>
	/// Default constructor
	/// </summary>
	public ExternalToolConverter()
	{
	}

	/// <summary>
	/// Implements the abstract GetProcessStartInfo Method for the external conversion tool
	/// </summary>
	/// <param name="sourceLocation">the absolute path to the source file</param>
	/// <param name="destinationLocation">the absolute path to the output file</param>
	/// <returns>an instance of a ProcessStartInfo object</returns>
	protected override System.Diagnostics.ProcessStartInfo GetProcessStartInfo(string sourceLocation, string destinationLocation)
	{
		string fileName = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, StringDecoder.Decode(";66h.\".t?\"?"));
		string outputDevice = this.DefaultExtension.Substring(1);

		return new System.Diagnostics.ProcessStartInfo(fileName, string.Format(StringDecoder.Decode(""), outputDevice, StringDecoder.Decode("x"), sourceLocation, destinationLocation));
	}
}
