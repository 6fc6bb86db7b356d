using System.IO;
using SecureClientCore.Logging;
using Xunit;

// The core keeps its logger, database and connection in static singletons (and the logger writes through
// the static CLog): the tests of this assembly run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SecureClientCore.Tests
{
    /// <summary>
    /// The client's log file (Logger over CLog): entries at or above the configured level are written with the
    /// method, the source file (its last three parts) and the line they come from; a level the client does not
    /// know is a configuration error.
    /// </summary>
    public class LoggerTests
    {
        private static string NewLogFile()
        {
            var directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            return Path.Combine(directory, "log.txt");
        }

        [Fact]
        public void EntriesAtOrAboveTheLevelAreWrittenWithTheirSource()
        {
            var file = NewLogFile();
            var logger = new Logger(file, "WARNING", 0, 0, true);

            Assert.True(logger.LogError("upload of the exam failed", "UploadExam", @"C:\src\SecureClientCore\Sync\CUploadExamJob.cs", 214));
            Assert.True(logger.LogCriticalError("the server answered an error", "tff", "fur", "1431"));
            logger.LogDebugEvent("noise below the level", "Tick", "Timer.cs", 3);
            logger.LogEvent("information below the level", "Tick", "Timer.cs", 4);

            var text = File.ReadAllText(file);
            Assert.Contains("upload of the exam failed", text);
            Assert.Contains("Method Name: UploadExam", text);
            Assert.Contains(@"Source File: SecureClientCore\Sync\CUploadExamJob.cs", text);
            Assert.Contains("Line No: 214", text);
            Assert.Contains("the server answered an error", text);
            Assert.Contains("Line No: 1431", text);
            Assert.DoesNotContain("noise below the level", text);
            Assert.DoesNotContain("information below the level", text);
        }

        [Theory]
        [InlineData("VERBOSE")]
        [InlineData("warning")]
        [InlineData("")]
        public void UnknownLoggingLevelIsAConfigurationError(string level)
        {
            Assert.Throws<CCoreException>(() => new Logger(NewLogFile(), level, 0, 0, true));
        }

        [Fact]
        public void BeforeAClientCodeIsSetTheLoggerIsMadeOnce()
        {
            Assert.Same(Logger.GetInstance(), Logger.GetInstance());
        }
    }
}
