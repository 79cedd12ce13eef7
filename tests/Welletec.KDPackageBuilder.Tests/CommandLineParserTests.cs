using System;
using Welletec.Toolkit;
using Xunit;

namespace Welletec.KDPackageBuilder.Tests
{
	public class CommandLineParserTests
	{
		[Fact]
		public void ParsesKeysAndValues()
		{
			var parser = new CommandLineParser(new[] { "-EnableTracer", "-OutputFolder=X:\\a-b=c", "ignored", "-TraceBufferingMode" });

			Assert.Equal(3, parser.ArgsNumber);
			Assert.True(parser.ContainsKey("enabletracer"));
			Assert.Equal("", parser.GetValue("EnableTracer"));
			Assert.Equal("X:\\a-b=c", parser.GetValue("outputfolder"));
			Assert.False(parser.ContainsKey("ignored"));
			Assert.Equal("", parser.GetValue("Missing"));
		}

		[Fact]
		public void RepeatedKeyOrEmptyArgumentThrows()
		{
			Assert.Throws<ArgumentException>(() => new CommandLineParser(new[] { "-Key=1", "-KEY=2" }));
			Assert.Throws<IndexOutOfRangeException>(() => new CommandLineParser(new[] { "" }));
		}
	}
}
