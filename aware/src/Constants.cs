/// <summary>
/// The versions that changed the format of the saved data.
/// </summary>
public class Constants
{
	/// <summary>From this version on a term index is saved with its document collection.</summary>
	public static string END_BATCH_FILE_VERSION { get { return "1.2.0"; } }
	/// <summary>From this version on the phrase scores of a document collection are kept up to date when saved.</summary>
	public static string PHOENIX_FILE_VERSION { get { return "1.2.0"; } }
}
