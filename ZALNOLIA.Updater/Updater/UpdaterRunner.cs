using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ZALNOLIA.Updater;
using ZALNOLIA.Updater.Configuration;
using ZALNOLIA.Updater.Utility;
using ZALNOLIA.Utilities.Logging;

namespace Updater
{
    /// <summary>
    /// Entry point the launcher's splash finds by reflection in Updater.dll: updates the updater
    /// (UpdaterProgramme) from the updates the application update left for it. When the updater was
    /// updated it leaves the flag file "Updater.tmp" where the splash looks for it, so the splash runs
    /// the new updater again.
    /// </summary>
    public class UpdaterRunner
    {
        private const string UpdatedFlagFileName = "Updater.tmp";

        private static UpdaterRunner _instance;

        private UpdaterRunner()
        {
        }

        public static UpdaterRunner GetInstance()
        {
            if (_instance == null)
            {
                _instance = new UpdaterRunner();
            }

            return _instance;
        }

        public void Run()
        {
            CUpdaterUpdater updater = CUpdaterUpdater.Construct();
            decimal versionBefore = ReadUpdaterVersion();
            Status status = updater.Update();

            if (status.Failed)
            {
                CLog.WriteError("The updater could not be updated: " + status.FailureReason);
                return;
            }

            // With no update to take, Update reports the version the updater already has.
            if (status.Version != null && status.Version.Value != versionBefore)
            {
                CLog.WriteDebug("The updater has been updated to version " + status.Version);
                File.Create(AppDomain.CurrentDomain.BaseDirectory + CConstants.UPDATER_DIRECTORY_NAME + UpdatedFlagFileName).Dispose();
            }
        }

        /// <summary>
        /// The updater's version as its information file (UpdaterProgramme\data.txt) gives it.
        /// </summary>
        private static decimal ReadUpdaterVersion()
        {
            string updaterDirectory = CHardDiskStorage.AddSlashToDirectoryPath(CHardDiskStorage.AddSlashToDirectoryPath(Application.StartupPath) + CConstants.UPDATER_DIRECTORY_NAME);
            var applicationInfo = new XmlDocument();
            applicationInfo.Load(updaterDirectory + CConstants.APPLICATION_INFO_FILENAME);
            return decimal.Parse(applicationInfo.SelectSingleNode("/Application/CurrentVersion").InnerText, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
