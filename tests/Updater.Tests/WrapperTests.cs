using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using UpdateService;
using Xunit;
using ZALNOLIA.Updater;
using ZALNOLIA.Updater.Configuration;
using ZALNOLIA.Utilities.Encryption;

namespace Updater.Tests
{
    /// <summary>
    /// The update wrapper (UpdaterProgramme\Application Update Wrapper.exe) run as the splash runs it,
    /// against the update service stand-in on 127.0.0.1; and the updater library's update of a host
    /// system (CLocalUpdate) and its central service client.
    /// </summary>
    public class WrapperTests
    {
        private const string ParentConfig =
            "<configuration><appSettings><add key=\"clientURL\" value=\"old\" /><add key=\"gone\" value=\"x\" />" +
            "<add key=\"kept\" value=\"mine\" /></appSettings></configuration>";

        [Fact]
        public void NewerVersionIsDownloadedCopiedCleanedAndConfigPatched()
        {
            using var layout = new Layout();
            layout.WriteApplicationInformation("1.0");
            File.WriteAllText(Path.Combine(layout.AppDir, "readme.txt"), "1.0");
            File.WriteAllText(Path.Combine(layout.AppDir, "obsolete.txt"), "old");
            File.WriteAllText(Path.Combine(layout.AppDir, "SecureClientInitialRun.exe.config"), ParentConfig);
            layout.AddPackageFile("1.1", "readme.txt", "1.1");
            layout.AddPackageFile("1.1", "assets/page.html", "<html/>");
            layout.AddPackageFile("1.1", "delete_cuba.txt", "obsolete.txt");
            layout.AddPackageFile("1.1", "SecureClientInitialRun.exe.config", "<configuration/>");
            layout.AddPackageFile("1.1", "configUpdates.xml",
                "<configUpdates>" +
                "<add path=\"configuration/appSettings\" name=\"\" value=\"yes\" key=\"newKey\" valueName=\"value\" />" +
                "<remove path=\"configuration/appSettings\" tagName=\"add\" keyName=\"key\" keyValue=\"gone\" />" +
                "<modify path=\"configuration/appSettings\" tagName=\"add\" keyName=\"key\" keyValue=\"clientURL\" valueName=\"value\" defaultValue=\"old\" newValue=\"new\" forceChange=\"false\" />" +
                "<modify path=\"configuration/appSettings\" tagName=\"add\" keyName=\"key\" keyValue=\"kept\" valueName=\"value\" defaultValue=\"default\" newValue=\"changed\" forceChange=\"false\" />" +
                "</configUpdates>");

            using (var service = new UpdateServiceHost(layout.ServiceUrl, layout.Packages, "update-token"))
            {
                service.Start();
                layout.RunWrapper("key", string.Empty, "TLSv1.2");
            }

            Assert.Equal("1.1", File.ReadAllText(Path.Combine(layout.AppDir, "readme.txt")));
            Assert.True(File.Exists(Path.Combine(layout.AppDir, "assets", "page.html")));
            Assert.False(File.Exists(Path.Combine(layout.AppDir, "obsolete.txt")));
            string config = File.ReadAllText(Path.Combine(layout.AppDir, "SecureClientInitialRun.exe.config"));
            Assert.Contains("key=\"newKey\" value=\"yes\"", config);
            Assert.Contains("key=\"clientURL\" value=\"new\"", config);
            Assert.Contains("key=\"kept\" value=\"mine\"", config);
            Assert.DoesNotContain("gone", config);
            Assert.Equal("1.1", layout.CurrentVersion());
            Assert.Equal("1.1", File.ReadAllText(Path.Combine(layout.UpdaterDir, "localVersion.txt")).Trim());
            Assert.True(File.Exists(Path.Combine(layout.UpdaterDir, "ERROR.FALSE")));
            Assert.True(File.Exists(Path.Combine(layout.UpdaterDir, "Updates", "1.1", "updateCompleted.txt")));
        }

        [Fact]
        public void NoNewerVersionLeavesTheApplicationAsItIs()
        {
            using var layout = new Layout();
            layout.WriteApplicationInformation("1.1");
            File.WriteAllText(Path.Combine(layout.AppDir, "readme.txt"), "1.1");
            layout.AddPackageFile("1.1", "readme.txt", "other");

            using (var service = new UpdateServiceHost(layout.ServiceUrl, layout.Packages, "update-token"))
            {
                service.Start();
                layout.RunWrapper("key", string.Empty, "TLSv1.2");
            }

            Assert.Equal("1.1", File.ReadAllText(Path.Combine(layout.AppDir, "readme.txt")));
            Assert.Equal("1.1", layout.CurrentVersion());
            Assert.Empty(Directory.GetDirectories(Path.Combine(layout.UpdaterDir, "Updates")));
            Assert.True(File.Exists(Path.Combine(layout.UpdaterDir, "ERROR.FALSE")));
            Assert.False(File.Exists(Path.Combine(layout.UpdaterDir, "RUNAGAIN.TRUE")));
        }

        [Fact]
        public void ASubfolderThatCannotBeCopiedFailsTheUpdate()
        {
            using var layout = new Layout();
            layout.WriteApplicationInformation("1.0");
            File.WriteAllText(Path.Combine(layout.AppDir, "assets"), "a file where the update has a folder");
            layout.AddPackageFile("1.1", "assets/page.html", "<html/>");

            using (var service = new UpdateServiceHost(layout.ServiceUrl, layout.Packages, "update-token"))
            {
                service.Start();
                layout.RunWrapper("key", string.Empty, "TLSv1.2");
            }

            Assert.True(File.Exists(Path.Combine(layout.UpdaterDir, "ERROR.TRUE")));
            Assert.Equal("1.0", layout.CurrentVersion());
        }

        [Theory]
        [InlineData("update-token", false)]
        [InlineData("another-token", true)]
        public void UnreachableOrRefusingServiceEndsInTheErrorFlag(string serviceToken, bool serviceRunning)
        {
            using var layout = new Layout();
            layout.WriteApplicationInformation("1.0");
            layout.AddPackageFile("1.1", "readme.txt", "1.1");

            using (var service = new UpdateServiceHost(layout.ServiceUrl, layout.Packages, serviceToken))
            {
                if (serviceRunning)
                {
                    service.Start();
                }

                layout.RunWrapper("key", string.Empty, "TLSv1.2");
            }

            Assert.True(File.Exists(Path.Combine(layout.UpdaterDir, "ERROR.TRUE")));
            Assert.False(File.Exists(Path.Combine(layout.UpdaterDir, "ERROR.FALSE")));
            Assert.False(File.Exists(Path.Combine(layout.AppDir, "readme.txt")));
            Assert.Equal("1.0", layout.CurrentVersion());
            Assert.Contains("Unexpected Error", Layout.ReadLog(Path.Combine(layout.UpdaterDir, "SoftwareUpdate.log")));
        }

        [Fact]
        public void HostSystemUpdateIsRetriedAfterItsDatabaseScriptFailed()
        {
            string site = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "hup-" + Path.GetRandomFileName())).FullName;
            string update = Path.Combine(CConstants.UPDATES_STORAGE_PATH, "9.9");
            Directory.CreateDirectory(update);
            File.WriteAllText(Path.Combine(update, "page.html"), "9.9");
            File.WriteAllText(Path.Combine(update, "sqlUpdates.sql"), "UPDATE T SET V = 1");
            var localUpdate = new CLocalUpdate();
            string key = (string)typeof(CLocalUpdate).GetField("_encryptionPassword", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(localUpdate);
            string details = new CEncryption().Encrypt(
                "<Settings><CommunicationKey>key</CommunicationKey><CentralAddress>http://127.0.0.1:1/</CentralAddress>" +
                "<ProxySetting><ApplyProxy>false</ApplyProxy></ProxySetting><HostSystemPath>" + site + "</HostSystemPath>" +
                "<DatabaseConnectionString>no database</DatabaseConnectionString><CurrentVersionNumber>1.0</CurrentVersionNumber>" +
                "<WebServicesTimeout>1000</WebServicesTimeout></Settings>", key);
            try
            {
                localUpdate.Update(details, string.Empty, string.Empty, "http://127.0.0.1:1/");
                Assert.Contains("An error has occurred during system update", File.ReadAllText(Path.Combine(site, "App_Offline.htm")));

                File.Delete(Path.Combine(update, "sqlUpdates.sql"));
                localUpdate.Update(details, string.Empty, string.Empty, "http://127.0.0.1:1/");

                Assert.False(File.Exists(Path.Combine(site, "App_Offline.htm")));
                Assert.True(File.Exists(Path.Combine(update, "updateCompleted.txt")));
            }
            finally
            {
                Directory.Delete(update, true);
                Directory.Delete(CConstants.BACKUP_DIRECTORY_PATH, true);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CentralServiceProxyTakesItsCredentialsAndBypassLocal(bool bypassLocal)
        {
            Type central = typeof(CLocalUpdate).Assembly.GetType("ZALNOLIA.Updater.Remote.CCentral");
            var proxy = (WebProxy)central.GetMethod("ParseProxySettings", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(
                FormatterServices.GetUninitializedObject(central), new object[] { "<Proxy><ApplyProxy>true</ApplyProxy><ProxyAddress>127.0.0.1</ProxyAddress>" +
                "<ProxyPort>3128</ProxyPort><ProxyBypassLocal>" + bypassLocal.ToString().ToLower() + "</ProxyBypassLocal>" +
                "<ProxyUserName>user</ProxyUserName><ProxyPassword>secret</ProxyPassword></Proxy>" });

            Assert.Equal("user", (proxy.Credentials as NetworkCredential)?.UserName);
            Assert.Equal(bypassLocal, proxy.BypassProxyOnLocal);
        }

        [Fact]
        public void WithoutArgumentsTheWrapperLogsItsErrorAndDoesNothing()
        {
            using var layout = new Layout();
            layout.WriteApplicationInformation("1.0");

            layout.RunWrapper();

            Assert.Contains("At least 1 argument is required", Layout.ReadLog(Path.Combine(layout.AppDir, "Log.xml")));
            Assert.False(File.Exists(Path.Combine(layout.UpdaterDir, "ERROR.FALSE")));
            Assert.False(Directory.Exists(Path.Combine(layout.UpdaterDir, "Updates")));
        }
    }
}
