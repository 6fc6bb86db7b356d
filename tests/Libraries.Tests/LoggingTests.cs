using System.IO;
using ZALNOLIA.Utilities.Logging;
using Xunit;

namespace Libraries.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void EntriesAtOrAboveTheLevelAreWrittenToTheLogFile()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var file = Path.Combine(dir, "Log.xml");
            CLog.FilePathToLog = file;
            CLog.LevelToLog = CLog.LoggingLevels.WARNING;

            CLog.WriteError("exam upload failed");
            CLog.WriteDebug("noise that is below the level");
            CLog.Write(CLog.LoggingLevels.Informational, "also below", (int)CLog.LoggerMethods.LOG_FILE);

            var text = File.ReadAllText(file);
            Assert.Contains("exam upload failed", text);
            Assert.DoesNotContain("noise", text);
            Assert.DoesNotContain("also below", text);
        }
    }
}
