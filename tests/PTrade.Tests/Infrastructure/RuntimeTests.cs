using System;
using System.IO;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Runtime;
using Xunit;

namespace PTrade.Tests.Infrastructure
{
    // The program's start writes unhandled exceptions to log/UE under the program folder.
    public class RuntimeTests
    {
        [Fact]
        public void TheUnhandledExceptionFolderIsMadeUnderTheCommonLogFolder()
        {
            var folder = RuntimeInstance.PlatformConfig.GetRuntimeCommonLogFolder("").PushDirectory("UE").CheckIfOrCreateDirectoryExist();
            var expected = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log", "UE") + Path.DirectorySeparatorChar;
            Assert.Equal(expected, folder);
            Assert.True(Directory.Exists(folder));
            Assert.Equal("e\r\n", "e".AppendLine("\r\n"));
        }

        [Fact]
        public void OnlyLiteAndNoQuoteRunWithoutQuotes()
        {
            Assert.True(RunMode.Lite.IsLiteOrNoQuote());
            Assert.True(RunMode.NoQuote.IsLiteOrNoQuote());
            Assert.False(RunMode.Default.IsLiteOrNoQuote());
            Assert.False(RunMode.DataService.IsLiteOrNoQuote());
        }
    }
}
