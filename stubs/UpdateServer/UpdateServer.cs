// Stands in for the product's update server, a host the program reaches for new search configurations.
// It publishes a full update into the update source folder that the program reads (the environment
// variable AWARE_SEARCH_UPDATES, or the folder given as argument): full/<name>/ holds the configuration
// file SearchSources.xml, naming the stand-in engine Local in a stream of its own, and the engine
// plug-in LocalSearchEngine.dll. The configuration's names are the ones the program's reader
// (SearchManager.readConfigFile) looks for, written through the same decoder and literals.
using System;
using System.IO;
using System.Xml;

public static class UpdateServer
{
	private const string UpdateSourceSetting = "AWARE_SEARCH_UPDATES";
	private const string EngineName = "Local";
	private const string EngineDisplayName = "Local documents";
	private const string StreamName = "Local";
	private const string EngineFile = "LocalSearchEngine.dll";

	public static int Main(string[] args)
	{
		string source = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable(UpdateSourceSetting);
		if (string.IsNullOrEmpty(source))
		{
			Console.Error.WriteLine("usage: UpdateServer.exe [update source folder]   (default: $" + UpdateSourceSetting + ")");
			return 2;
		}
		Console.WriteLine(Publish(source));
		return 0;
	}

	/// <summary>
	/// Writes the next full update into the update source and returns its folder. Updates are
	/// applied in the order of their names, so each is named by the time it is published.
	/// </summary>
	public static string Publish(string source)
	{
		string name = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff");
		string update = Path.Combine(Path.Combine(source, "full"), name);
		Directory.CreateDirectory(update);
		File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, EngineFile), Path.Combine(update, EngineFile), true);
		WriteConfiguration(Path.Combine(update, "SearchSources.xml"), name, StreamName);
		return update;
	}

	/// <summary>
	/// Writes a configuration file of the given version with the engine Local, in the stream named.
	/// </summary>
	public static void WriteConfiguration(string path, string version, string stream)
	{
		using (XmlTextWriter writer = new XmlTextWriter(path, null))
		{
			writer.Formatting = Formatting.Indented;
			writer.WriteStartElement(StringDecoder.Decode("\t?;(92\t5/(9?)"));
			writer.WriteAttributeString(StringDecoder.Decode(",?()354"), version);
			writer.WriteStartElement(StringDecoder.Decode("\t?;(92\u001F4=34?)"));
			WriteEngine(writer);
			writer.WriteEndElement();
			writer.WriteStartElement(StringDecoder.Decode("\t?;(92\u001D(5/*34=)"));
			writer.WriteStartElement(StringDecoder.Decode("=(5/*34="));
			writer.WriteAttributeString(StringDecoder.Decode("4;7?"), stream);
			writer.WriteAttributeString(StringDecoder.Decode(">?<;/6."), StringDecoder.Decode("#?)"));
			WriteEngine(writer);
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndElement();
		}
	}

	private static void WriteEngine(XmlTextWriter writer)
	{
		writer.WriteStartElement(StringDecoder.Decode("?4=34?"));
		writer.WriteAttributeString(StringDecoder.Decode("4;7?"), EngineName);
		writer.WriteAttributeString(StringDecoder.Decode(">3)*6;#\u0014;7?"), EngineDisplayName);
		writer.WriteEndElement();
	}
}
