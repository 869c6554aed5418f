using System.IO;
using TORREBEX.Log;
using Xunit;

namespace PTrade.Tests.Log
{
    public class HsLoggerTests
    {
        [Fact]
        public void TheLoggerWritesOnlyLevelsFromItsThresholdUp()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var logger = new HsLogger(HSLogType.IO);
            logger.SetLogDir(dir);
            logger.SetIoLogLevel(HSLogLevel.Warn);
            logger.LogInfo("quiet");
            logger.LogWarn("loud", "T2");
            logger.LogException(new IOException("broken"), "T2", HSLogFormat.PlainText);
            var text = File.ReadAllText(logger.CurrentFile);
            Directory.Delete(dir, true);

            Assert.DoesNotContain("quiet", text);
            Assert.Contains("[Warn] [T2] loud", text);
            Assert.Contains("[Error] [T2] broken", text);
        }
    }
}
