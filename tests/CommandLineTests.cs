using System;
using System.IO;
using com.renbeNor.aware.domain;
using com.renbeNor.aware.presentation.toolbar;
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

		[Fact]
		public void SharableQueueRoundTripsThroughItsFile()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".queue");
			try
			{
				SharableQueue queue = new SharableQueue(path);
				queue.Enqueue("first");
				queue.Enqueue("second");
				Assert.Null(queue.Remove("missing"));

				SharableQueue reopened = new SharableQueue(path);
				Assert.Equal("first", reopened.Remove("first"));
				Assert.Null(reopened.Remove("first"));
				Assert.Equal("second", reopened.Remove("second"));
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
