using com.renbeNor.aware.domain;
using Xunit;

namespace aware.Tests
{
	public class CommandLineTests
	{
		[Fact]
		public void ParseSkipsProgramPathAndReadsSwitches()
		{
			CommandLine line = new CommandLine();
			line.Parse(new string[] { "-config", "-config", "c.xml", "-REPORT", "r.xml", "-LogLevel" });
			Assert.Equal("c.xml", line.ConfigFile);
			Assert.Equal("r.xml", line.ReportFile);
			Assert.Equal(string.Empty, line.LogLevel);

			line.Parse(new string[] { "aware.exe" });
			Assert.Null(line.ConfigFile);
		}
	}
}
