using System.Diagnostics;
using System.IO;
using ZALNOLIA.Utilities.Encryption;
using Xunit;

namespace Libraries.Tests
{
    /// <summary>Runs the installer helper as the installer does: its own process, key=value arguments.</summary>
    public class LanteZoTests
    {
        private static readonly string Exe = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "LanteZo.exe");

        private static int Run(params string[] args)
        {
            var info = new ProcessStartInfo("mono", "\"" + Exe + "\" " + string.Join(" ", args)) { UseShellExecute = false };
            using (var process = Process.Start(info))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private static string TempFile(string text)
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void EncryptionModeWritesThePasswordEncrypted()
        {
            var file = TempFile("");
            Assert.Equal(0, Run("mode=encryption", "password=Secret1", "file=" + file));
            Assert.Equal("Secret1", new CEncryption().Decrypt(File.ReadAllText(file), "ENCRYPTION_KEY_PLACEHOLDER"));
        }

        [Theory]
        [InlineData("7", "SITE \"Default Web Site\" (id:1,bindings:http/*:8080:,state:Started)", "Default Web Site")]
        [InlineData("6", "Exams Site (W3SVC/2)   STARTED   All Unassigned   8080   N/A", "Exams Site")]
        [InlineData("7", "SITE \"Exams Site\" (id:2,bindings:https/*:443:,http/*:8080:,state:Started)", "Exams Site")]
        public void PortCheckReportsTheStartedSiteUsingThePort(string iisType, string listing, string site)
        {
            var file = TempFile(listing);
            Assert.Equal(1, Run("mode=tcpPortCheck", "iisType=" + iisType, "port=8080", "file=" + file));
            Assert.Equal(site, File.ReadAllText(file));
        }

        [Theory]
        [InlineData("7", "SITE \"Default Web Site\" (id:1,bindings:http/*:80:,state:Started)")]
        [InlineData("7", "SITE \"Old Site\" (id:2,bindings:http/*:8080:,state:Stopped)")]
        [InlineData("6", "Exams Site (W3SVC/2)   STOPPED   All Unassigned   8080   N/A")]
        [InlineData("6", "Exams Site (W3SVC/2)   STARTED   All Unassigned   18080   N/A")]
        public void PortCheckExitsZeroWhenNoStartedSiteUsesThePort(string iisType, string listing)
        {
            var file = TempFile(listing);
            Assert.Equal(0, Run("mode=tcpPortCheck", "iisType=" + iisType, "port=8080", "file=" + file));
            Assert.Equal("", File.ReadAllText(file));
        }

        [Fact]
        public void UnreadableListingAndWrongArgumentsExitThree()
        {
            Assert.Equal(3, Run("mode=tcpPortCheck", "iisType=7", "port=8080", "file=" + TempFile("SITE \"Broken\" (id:1)")));
            Assert.Equal(3, Run("mode=unknown", "file=" + TempFile("")));
            Assert.Equal(3, Run());
        }
    }
}
