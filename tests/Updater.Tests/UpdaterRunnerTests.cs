using System.Diagnostics;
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

        [Fact]
        public void LauncherReportsAnUpdateWrapperThatCannotStartAndStartsNoClient()
        {
            using var layout = new Layout();
            layout.InstallLauncher();
            layout.WriteApplicationInformation("1.0");
            File.Delete(Path.Combine(layout.UpdaterDir, Layout.WrapperExe));
            string log = Path.Combine(layout.AppDir, "logs.");
            bool reported = false;
            using (var service = new UpdateServiceHost(layout.ServiceUrl, layout.Packages, "update-token"))
            {
                service.Start();
                using (Process launcher = Layout.StartMono("\"" + Path.Combine(layout.AppDir, Layout.LauncherExe) + "\"", layout.AppDir))
                {
                    // The error box is modal: the launcher waits on it until it is stopped here.
                    for (int i = 0; i < 240 && !reported && !launcher.WaitForExit(500); i++)
                    {
                        reported = Layout.ReadLog(log).Contains("The update could not be run.");
                    }

                    if (!launcher.HasExited)
                    {
                        launcher.Kill();
                    }
                }
            }

            Assert.True(reported);
            Assert.Empty(layout.StopClients());
        }
    }
}
