using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using WindowsHost;

namespace AlvoNo
{
    /// <summary>
    /// Reads this machine's figures (memory, flash player, operating system, screen) and writes them
    /// as XML nodes; used by SystemCompatibilityClass for the compatibility tests and by the client
    /// for its platform information.
    /// </summary>
    public class SystemInfoLibraryClass
    {
        private readonly string _infoPath;

        /// <param name="infoPath">The updater's application.information file, which holds the client version.</param>
        public SystemInfoLibraryClass(string infoPath)
        {
            _infoPath = infoPath;
        }

        public double ByteToMBConvertionFactor
        {
            get { return 1024 * 1024; }
        }

        public double MHZToGHZConvertionFactor
        {
            get { return 1000; }
        }

        /// <summary>
        /// Element named <paramref name="name"/> holding <paramref name="value"/>; a localized value, when
        /// given, goes in its localizedValue attribute.
        /// </summary>
        public XmlNode SerializeValueToNode(XmlDocument doc, string name, string value, string localizedValue)
        {
            XmlElement node = doc.CreateElement(name);
            node.InnerText = value;
            if (localizedValue != null)
            {
                node.SetAttribute("localizedValue", localizedValue);
            }
            return node;
        }

        /// <summary>
        /// Installed physical memory in bytes.
        /// </summary>
        public double GetInstalledPhysicalMemory()
        {
            double memory = 0;
            using (ManagementObjectSearcher computerSystem = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_ComputerSystem"))
            {
                foreach (ManagementObject system in computerSystem.Get())
                {
                    memory += Convert.ToDouble(system["TotalPhysicalMemory"], CultureInfo.InvariantCulture);
                }
            }
            return memory;
        }

        /// <summary>
        /// Major.minor version of the installed flash player, 0 when none is installed.
        /// </summary>
        public double GetAvailableFlashPlayerVersion()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Macromedia\FlashPlayer"))
            {
                // The value reads like "32,0,0,465".
                string version = key?.GetValue("CurrentVersion") as string;
                if (string.IsNullOrEmpty(version))
                    return 0;
                string[] parts = version.Split(',', '.');
                return double.Parse(parts[0] + "." + (parts.Length > 1 ? parts[1] : "0"), CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The client's platform information as a ClientInformation XML string.
        /// </summary>
        /// <param name="webMode">How the client delivers the exam, as the caller names it.</param>
        public string GetSystemInformation(string webMode)
        {
            XmlDocument doc = new XmlDocument();
            XmlNode root = doc.AppendChild(doc.CreateElement("ClientInformation"));

            root.AppendChild(SerializeValueToNode(doc, "WebMode", webMode, null));
            root.AppendChild(SerializeValueToNode(doc, "ClientVersion", GetClientVersion(), null));
            root.AppendChild(SerializeValueToNode(doc, "SystemOS", GetOperatingSystemName(), null));
            root.AppendChild(SerializeValueToNode(doc, "ScreenResolution", string.Format(CultureInfo.InvariantCulture, "{0}x{1}", Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height), null));
            root.AppendChild(SerializeValueToNode(doc, "FlashVersion", GetAvailableFlashPlayerVersion().ToString(CultureInfo.InvariantCulture), null));
            root.AppendChild(SerializeValueToNode(doc, "RAM", Math.Round(GetInstalledPhysicalMemory() / ByteToMBConvertionFactor, 2).ToString(CultureInfo.InvariantCulture) + " MB", null));

            return doc.OuterXml;
        }

        private string GetClientVersion()
        {
            if (string.IsNullOrEmpty(_infoPath) || !File.Exists(_infoPath))
                return string.Empty;
            XmlDocument info = new XmlDocument();
            info.Load(_infoPath);
            XmlNode version = info.SelectSingleNode("/updateInfo/currentVersion");
            return version != null ? version.InnerText : string.Empty;
        }

        private static string GetOperatingSystemName()
        {
            string name = string.Empty;
            using (ManagementObjectSearcher operatingSystem = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_OperatingSystem"))
            {
                foreach (ManagementObject os in operatingSystem.Get())
                {
                    name = os["Name"].ToString().Split('|')[0];
                }
            }
            return name;
        }
    }
}
