using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using UpdateService;
using Xunit;

namespace Updater.Tests
{
    /// <summary>
    /// The updater updating itself: the launcher as built, started from an install whose client is at
    /// 1.1, runs the update wrapper (which first applies a downloaded update it has not completed), then
    /// Updater.dll's Updater.UpdaterRunner (RunUpdaterViaReflection), which takes the updater's part of a
    /// completed update; when the updater has updated itself both run again; then the secure client starts
    /// with the command line CommandLineGenerator builds.
    /// </summary>
    public class UpdaterRunnerTests
    {
        [Theory]
        [InlineData("completed")]
        [InlineData("not completed")]
        [InlineData("none")]
        public void LauncherUpdatesTheUpdaterFromTheUpdateTheWrapperCompleted(string applicationUpdate)
        {
            using var layout = new Layout();
            layout.InstallLauncher();
            layout.WriteApplicationInformation("1.1");
            File.WriteAllText(Path.Combine(layout.UpdaterDir, "data.txt"),
                "<Application><CurrentVersion>1.0</CurrentVersion><UpdateWebServiceURL>" + layout.ServiceUrl +
                "UpdateService.asmx</UpdateWebServiceURL><WebServiceTimeout>10000</WebServiceTimeout></Application>");
            string update = Path.Combine(layout.UpdaterDir, "Updates", "1.1");
            Directory.CreateDirectory(Path.Combine(layout.UpdaterDir, "Updates"));
            if (applicationUpdate != "none")
            {
                Directory.CreateDirectory(Path.Combine(update, "UpdaterUpdates"));
                File.WriteAllText(Path.Combine(update, "UpdaterUpdates", "updater-part.txt"), "1.1");
            }

            if (applicationUpdate == "completed")
            {
                File.WriteAllText(Path.Combine(update, "updateCompleted.txt"), string.Empty);
            }

            using (var service = new UpdateServiceHost(layout.ServiceUrl, layout.Packages, "update-token"))
            {
                service.Start();
                Assert.Equal(0, layout.RunLauncher());
            }

            var data = new XmlDocument();
            data.Load(Path.Combine(layout.UpdaterDir, "data.txt"));
            string version = data.SelectSingleNode("/Application/CurrentVersion").InnerText;
            int wrapperRuns = Regex.Matches(Layout.ReadLog(Path.Combine(layout.UpdaterDir, "SoftwareUpdate.log")), "BeginUpdate").Count;
            Assert.Equal(new[] { Path.Combine(layout.AppDir, "SecureClient.exe") + " IsUpdaterLaunch html masterConnection" }, layout.StopClients());
            Assert.False(File.Exists(Path.Combine(layout.AppDir, "UpdaterProgrammeUpdater.tmp")));
            if (applicationUpdate != "none")
            {
                Assert.Equal("1.1", File.ReadAllText(Path.Combine(layout.UpdaterDir, "updater-part.txt")));
                Assert.False(Directory.Exists(update));
                Assert.Equal("1.1", version);
                Assert.Equal(2, wrapperRuns);
            }
            else
            {
                Assert.False(File.Exists(Path.Combine(layout.UpdaterDir, "updater-part.txt")));
                Assert.Equal("1.0", version);
                Assert.Equal(1, wrapperRuns);
            }
        }

        [Fact]
        public void LauncherStartsTheClientInByodModeWhenItsFileIsThere()
        {
            using var layout = new Layout();
            layout.InstallLauncher();
            layout.WriteApplicationInformation("1.0");
            File.WriteAllText(Path.Combine(layout.AppDir, "byod.txt"), string.Empty);
            using (var service = new UpdateServiceHost(layout.ServiceUrl, layout.Packages, "update-token"))
            {
                service.Start();
                Assert.Equal(0, layout.RunLauncher());
            }

            Assert.Equal(new[] { Path.Combine(layout.AppDir, "SecureClient.exe") + " IsUpdaterLaunch html masterConnection byodEnabled -desktopName=SecureClientDesktop" }, layout.StopClients());
        }
    }
}
