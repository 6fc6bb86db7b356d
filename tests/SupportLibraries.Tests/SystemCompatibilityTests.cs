using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using AlvoNo;
using AlvoNo.Utility;
using Xunit;

namespace SupportLibraries.Tests
{
    public class SystemCompatibilityTests
    {
        private const string ReleaseKeys = "528040:4.8,461808:4.7.2,461308:4.7.1,460798:4.7,394802:4.6.2,394254:4.6.1,393295:4.6,379893:4.5.2,378675:4.5.1,378389:4.5";

        private static double MemTotalMB()
        {
            string kB = Regex.Match(File.ReadAllText("/proc/meminfo"), @"MemTotal:\s+(\d+) kB").Groups[1].Value;
            return Math.Round(double.Parse(kB, CultureInfo.InvariantCulture) * 1024 / (1024 * 1024), 2);
        }

        private static XmlNode Test(XmlDocument result, string name) => result.SelectSingleNode("/Data/" + name);

        [Fact]
        public void ThisMachine_MeetsModestRequirements_AndFailsOneItDoesNotMeet()
        {
            SystemCompatibilityClass.DotNetFrameworkVersion4Dot5AndHigherDetails = ReleaseKeys;
            double ram = MemTotalMB();

            XmlDocument met = new SystemCompatibilityClass().GetSystemCompatibilityData(512, 64, 1, 0, "640X480", 4.0, 0, 0.5, 1);

            foreach (string name in new[] { "processor", "systemRAM", "graphicsCardRAM", "freeDiskSpace", "dotNet", "flashVersion", "screenResolution" })
            {
                Assert.True(Test(met, name)["TestPassed"].InnerText == "1", name + " failed: " + Test(met, name).OuterXml);
            }
            Assert.Equal("RAM", Test(met, "systemRAM")["Caption"].InnerText);
            Assert.Equal(ram.ToString(CultureInfo.CurrentCulture) + " MB", Test(met, "systemRAM")["Available"].InnerText);
            Assert.Equal("4.8 SP 0", Test(met, "dotNet")["Available"].InnerText);
            Assert.NotEqual("0 MB", Test(met, "freeDiskSpace")["Available"].InnerText);
            Assert.Equal("Information not available", Test(met, "graphicsCardRAM")["Available"].InnerText);
            // The operating system rule accepts Windows only.
            Assert.Equal("0", Test(met, "operatingSystem")["TestPassed"].InnerText);

            XmlDocument failed = new SystemCompatibilityClass().GetSystemCompatibilityData(ram * 2, 64, 1, 0, "640X480", 4.0, 0, 0.5, 1);

            XmlNode memory = Test(failed, "systemRAM");
            Assert.Equal("0", memory["TestPassed"].InnerText);
            Assert.Equal(ram * 2 + " MB", memory["Required"].InnerText);
            Assert.Equal("1", Test(failed, "processor")["TestPassed"].InnerText);
        }

        private class InstalledFramework : IDotNetFrameworkHelper
        {
            private readonly int? m_ReleaseKey;
            private readonly Version m_OlderVersion;

            public InstalledFramework(int? releaseKey, string olderVersion)
            {
                m_ReleaseKey = releaseKey;
                m_OlderVersion = olderVersion == null ? null : new Version(olderVersion);
            }

            public int? GetDotNetInstalledVersionReleaseKey4Dot5AndAbove() => m_ReleaseKey;
            public Version GetDotNetVersionLowerThen4Dot5() => m_OlderVersion;
        }

        [Theory]
        [InlineData(461808, null, 4.7, 2, "1", "4.7 SP 2")]     // release key names 4.7.2: meets 4.7 SP2
        [InlineData(461808, null, 4.8, 0, "0", "4.7 SP 2")]     // but not 4.8
        [InlineData(461810, null, 4.7, 1, "1", "4.7 SP 2")]     // a later key than listed counts as the highest below it
        [InlineData(null, "4.0", 4.5, 0, "0", "4.0 SP 0")]      // no release key: the older framework list decides
        [InlineData(null, null, 4.0, 0, "0", "Not available")]  // nothing installed
        public void DotNetRule_ComparesTheInstalledVersionWithTheRequiredOne(int? releaseKey, string olderVersion, double required, int servicePack, string passed, string available)
        {
            SystemCompatibilityClass.DotNetFrameworkVersion4Dot5AndHigherDetails = ReleaseKeys;

            XmlDocument result = new SystemCompatibilityClass(new InstalledFramework(releaseKey, olderVersion))
                .GetSystemCompatibilityData(1, 1, 0, 0, "1X1", required, servicePack, 0, 1);

            Assert.Equal(passed, Test(result, "dotNet")["TestPassed"].InnerText);
            Assert.Equal(available, Test(result, "dotNet")["Available"].InnerText);
        }

        [Fact]
        public void ClientInformation_DescribesThisMachineAndTheInstalledVersion()
        {
            string info = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            File.WriteAllText(info, "<updateInfo><currentVersion>12.5</currentVersion></updateInfo>");

            var clientInformation = new XmlDocument();
            clientInformation.LoadXml(new SystemInfoLibraryClass(info).GetSystemInformation("Secure"));

            Assert.Equal("Secure", clientInformation.SelectSingleNode("/ClientInformation/WebMode").InnerText);
            Assert.Equal("12.5", clientInformation.SelectSingleNode("/ClientInformation/ClientVersion").InnerText);
            var screen = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            Assert.Equal(screen.Width + "x" + screen.Height, clientInformation.SelectSingleNode("/ClientInformation/ScreenResolution").InnerText);
            Assert.Contains(File.ReadAllLines("/etc/os-release").First(l => l.StartsWith("PRETTY_NAME=")).Substring(12).Trim('"'),
                clientInformation.SelectSingleNode("/ClientInformation/SystemOS").InnerText);
        }
    }
}
