using System;
using System.IO;
using System.Text;
using System.Xml;
using com.renbeNor.aware.domainFacade;
using Xunit;

namespace aware.Tests
{
	/// <summary>
	/// The batch report (aware.exe -config C -report R). The schema and the configuration carry the names the
	/// reader looks for, so both are written here with the reader's own literals: the schema into the program's
	/// Util folder, the configuration and its documents into the folder "batch" beside the program.
	/// </summary>
	public class BatchReportTests
	{
		private static readonly string Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "batch");

		private static string Schema()
		{
			string root = Path.GetFileNameWithoutExtension(EnvironmentFacade.ConfigValidationFile);
			string search = StringDecoder.Decode(")?..34=)"), value = StringDecoder.Decode(")5/(9?");
			string terms = StringDecoder.Decode(".?(7)"), term = StringDecoder.Decode(".?(7");
			string index = StringDecoder.Decode(">59/7?4.)"), document = StringDecoder.Decode(">59/7?4.");
			string item = StringDecoder.Decode(";4925("), alias = StringDecoder.Decode("<??>8;91");
			string text = StringDecoder.Decode(".?\"."), rating = StringDecoder.Decode("(;.34=");
			return "<!ELEMENT " + root + " (" + search + "|" + terms + "|" + index + "|" + item + "|" + alias + ")*>\n"
				+ "<!ELEMENT " + search + " (" + value + ")*>\n"
				+ "<!ATTLIST " + search + " " + StringDecoder.Decode("+/?(3?)") + " CDATA #REQUIRED " + StringDecoder.Decode("(?)/6.)")
				+ " CDATA #REQUIRED " + StringDecoder.Decode(">?*.2(;.35") + " CDATA #REQUIRED>\n"
				+ "<!ELEMENT " + value + " EMPTY>\n<!ATTLIST " + value + " " + StringDecoder.Decode("4;7?") + " CDATA #REQUIRED>\n"
				+ "<!ELEMENT " + terms + " (" + term + ")*>\n"
				+ "<!ELEMENT " + term + " EMPTY>\n<!ATTLIST " + term + " " + text + " CDATA #REQUIRED " + rating + " CDATA #REQUIRED>\n"
				+ "<!ELEMENT " + index + " (" + document + ")*>\n<!ELEMENT " + alias + " (" + document + ")*>\n"
				+ "<!ELEMENT " + document + " EMPTY>\n<!ATTLIST " + document + " " + rating + " CDATA #REQUIRED "
				+ StringDecoder.Decode("2(?<") + " CDATA #REQUIRED>\n"
				+ "<!ELEMENT " + item + " EMPTY>\n<!ATTLIST " + item + " " + text + " CDATA #REQUIRED>\n";
		}

		/// <summary>A configuration: settings and a source, two terms, two local documents, a listed name; extra is put inside the root.</summary>
		private static string Configuration(string liked, string disliked, string extra)
		{
			string root = Path.GetFileNameWithoutExtension(EnvironmentFacade.ConfigValidationFile);
			string text = StringDecoder.Decode(".?\"."), rating = StringDecoder.Decode("(;.34="), href = StringDecoder.Decode("2(?<");
			StringWriter output = new StringWriter();
			XmlTextWriter xml = new XmlTextWriter(output);
			xml.WriteStartElement(root);
			xml.WriteStartElement(StringDecoder.Decode(")?..34=)"));
			xml.WriteAttributeString(StringDecoder.Decode("+/?(3?)"), "2");
			xml.WriteAttributeString(StringDecoder.Decode("(?)/6.)"), "15");
			xml.WriteAttributeString(StringDecoder.Decode(">?*.2(;.35"), "1");
			xml.WriteStartElement(StringDecoder.Decode(")5/(9?"));
			xml.WriteAttributeString(StringDecoder.Decode("4;7?"), "Local");
			xml.WriteEndElement();
			xml.WriteEndElement();
			xml.WriteStartElement(StringDecoder.Decode(".?(7)"));
			foreach (string[] term in new string[][] { new string[] { "brown fox", "0" }, new string[] { "green turtle", "1" } })
			{
				xml.WriteStartElement(StringDecoder.Decode(".?(7"));
				xml.WriteAttributeString(text, term[0]);
				xml.WriteAttributeString(rating, term[1]);
				xml.WriteEndElement();
			}
			xml.WriteEndElement();
			xml.WriteStartElement(StringDecoder.Decode(">59/7?4.)"));
			foreach (string[] document in new string[][] { new string[] { liked, StringDecoder.Decode("*6/)") }, new string[] { disliked, StringDecoder.Decode("734/)") } })
			{
				xml.WriteStartElement(StringDecoder.Decode(">59/7?4."));
				xml.WriteAttributeString(rating, document[1]);
				xml.WriteAttributeString(href, new Uri(document[0]).AbsoluteUri);
				xml.WriteEndElement();
			}
			xml.WriteEndElement();
			xml.WriteStartElement(StringDecoder.Decode(";4925("));
			xml.WriteAttributeString(text, "listed name");
			xml.WriteEndElement();
			xml.WriteRaw(extra);
			xml.WriteEndElement();
			return output.ToString();
		}

		/// <summary>Writes the schema, the documents, a valid and a broken configuration; returns the paths of the configurations.</summary>
		private static string[] WriteFiles()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(EnvironmentFacade.ConfigValidationFile));
			File.WriteAllText(EnvironmentFacade.ConfigValidationFile, Schema());
			Directory.CreateDirectory(Folder);
			string liked = Path.Combine(Folder, "liked.txt"), disliked = Path.Combine(Folder, "disliked.txt");
			File.WriteAllText(liked, TermTests.LikedText);
			File.WriteAllText(disliked, TermTests.DislikedText);
			string[] paths = { Path.Combine(Folder, "config.xml"), Path.Combine(Folder, "broken.xml") };
			File.WriteAllText(paths[0], Configuration(liked, disliked, ""));
			File.WriteAllText(paths[1], Configuration(liked, disliked, "<unknown/>"));
			return paths;
		}

		/// <summary>Runs the job as aware.exe runs it; returns what it wrote to stderr.</summary>
		private static string Run(string config, string report)
		{
			TextWriter error = Console.Error;
			StringWriter captured = new StringWriter();
			Console.SetError(captured);
			try
			{
				new ReportRunner(config, report).RunApplication();
			}
			finally
			{
				Console.SetError(error);
				Environment.ExitCode = 0;
			}
			return captured.ToString();
		}

		[Fact]
		public void TheReportHoldsTheConfiguredDocumentsAndTerms()
		{
			string config = WriteFiles()[0], report = Path.Combine(Folder, "report.xml");
			File.Delete(report);
			Run(config, report);

			XmlDocument written = new XmlDocument();
			written.Load(report);
			Assert.Equal("2", written.SelectSingleNode("/report/search/@queries").Value);
			Assert.Equal("Local", written.SelectSingleNode("/report/search/source").InnerText);
			foreach (string[] rated in new string[][] { new string[] { "liked.txt", "2" }, new string[] { "disliked.txt", "3" } })
			{
				XmlNode document = written.SelectSingleNode("/report/documents/document[@location='" + new Uri(Path.Combine(Folder, rated[0])).AbsoluteUri + "']");
				Assert.Equal(rated[1], document.Attributes["rating"].Value);
			}
			StringBuilder terms = new StringBuilder("|");
			foreach (XmlNode term in written.SelectNodes("/report/terms/term/@text"))
			{
				terms.Append(TermTests.Words(term.Value)).Append("|");
			}
			Assert.Contains("|" + TermTests.Words("brown fox") + "|", terms.ToString());
			Assert.Contains("|" + TermTests.Words("green turtle") + "|", terms.ToString());
			Assert.Equal("listed name", written.SelectSingleNode("/report/listed/name").InnerText);
		}

		[Fact]
		public void AConfigurationThatBreaksTheSchemaEndsWithTheValidationMessageAndNoReport()
		{
			string config = WriteFiles()[1], report = Path.Combine(Folder, "broken-report.xml");
			File.Delete(report);
			string error = Run(config, report);
			Assert.Contains("unknown", error);
			Assert.False(File.Exists(report));
		}
	}
}
