using System.IO;
using com.renbeNor.aware.domain;
using Xunit;

namespace aware.Tests
{
	public class ConverterTests
	{
		private static string Convert(TextConverter kind, string content)
		{
			string source = Path.ChangeExtension(Path.GetTempFileName(), kind.DetermineExtension(".none"));
			File.WriteAllText(source, content);
			TextConverter converter = ConverterRegistry.GetInstance().GetConverter(null, Path.GetExtension(source));
			Assert.IsType(kind.GetType(), converter);
			string textPath = converter.ConvertToText(source);
			Assert.StartsWith(AwareEnvironment.ExtractsDir, textPath);
			return File.ReadAllText(textPath);
		}

		[Fact]
		public void PlainTextAndMarkupConvertToText()
		{
			Assert.Equal("alpha beta\ngamma", Convert(new CopyConverter(), "alpha beta\ngamma"));

			string text = Convert(new MarkupConverter(), "<html><head><title>alpha</title></head><body><p>beta <b>gamma</b></p></body></html>");
			Assert.Equal(new string[] { "alpha", "beta", "gamma" }, text.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries));
		}

		[Fact]
		public void ExtensionIsLookedUpBeforeMimeAndAMissingToolGivesNoText()
		{
			string markupType = (string)new MarkupConverter().SupportedTypes[0];
			string textExtension = new CopyConverter().DetermineExtension(".none");
			Assert.IsType<CopyConverter>(ConverterRegistry.GetInstance().GetConverter(markupType, textExtension));
			Assert.IsType<MarkupConverter>(ConverterRegistry.GetInstance().GetConverter(markupType, ".none"));

			TextConverter tool = ConverterRegistry.GetInstance().GetConverter(null, new ExternalToolTextConverter().DetermineExtension(".none"));
			Assert.IsType<ExternalToolTextConverter>(tool);
			Assert.Equal(AwareEnvironment.NoExtractFile, tool.ConvertToText(Path.GetTempFileName()));
		}
	}
}
