/*
 * Brings an installed application up to a newer version from update packages kept in a local
 * updates folder. Update looks for packages already unpacked there, and only when none exist does
 * it ask a remote provider for the newest package and unpack it. It then installs one version by
 * running a deletion script, copying files over the application folder and applying config
 * changes. Finally it drops a completion flag in that version's folder so the same package is not
 * installed twice. Failures are turned into a Status carrying a message rather than thrown to the
 * caller.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

using ZALNOLIA.Updater.Configuration;
using ZALNOLIA.Updater.Remote;
using ZALNOLIA.Utilities.Logging;

using ZALNOLIA.Updater.Utility;

namespace ZALNOLIA.Updater
{
    public class CAppUpdater : IAppUpdater
    {
        private readonly string _appName;
        private readonly string _appPath;
        private readonly string _remoteUpdaterServiceUrl;
        private readonly string _suffix;
        private readonly decimal _currentVersion;
        private readonly int _webServiceTimeoutMilliseconds;
        private readonly WebProxy _proxy;
        private readonly bool _isUnifiedMode;
        
        public CAppUpdater(string appName, string appPath, decimal currentVersion, string remoteUpdaterServiceUrl, int webServiceTimeoutMilliseconds, WebProxy proxy, bool isUnifiedMode, string suffix)
        {
            // Runs before any field is set, so configuration is in place before any other work.
            CConfigurationSetup.DoSetup();

            _appName = appName;
            // The result is joined directly with file names below, such as _appPath +
            // CConstants.CONFIG_FILE_NAME.
            _appPath = CHardDiskStorage.AddSlashToDirectoryPath(appPath); 
            _currentVersion = currentVersion;
            _remoteUpdaterServiceUrl = remoteUpdaterServiceUrl;
            _webServiceTimeoutMilliseconds = webServiceTimeoutMilliseconds;
            _proxy = proxy;
            _isUnifiedMode = isUnifiedMode;
            _suffix = suffix;
        }

        /// <summary>
        /// Same as the full constructor with no proxy, passing null for it.
        /// </summary>
        public CAppUpdater(string appName, string appPath, decimal currentVersion, string remoteUpdaterWebServiceUrl, int webServiceTimeoutMilliseconds, bool isUnifiedMode, string suffix) : this(appName, appPath, currentVersion, remoteUpdaterWebServiceUrl, webServiceTimeoutMilliseconds, null, isUnifiedMode, suffix)
        {
        }

        protected decimal CurrentVersion
        {
            get
            {   
                return _currentVersion;
            }
        }

        public virtual Status Update() 
        {
            CLog.WriteDebug("****************** BeginUpdate ******************");
            try
            {
                CHardDiskStorage myStorage = new CHardDiskStorage(CConstants.UPDATES_STORAGE_PATH);

                // The local folder is checked first, so the remote service is contacted only when
                // nothing is waiting locally.
                decimal[] updates = myStorage.GetListOfAvailableUpdates();

                if (updates.Length == 0)
                {
                    CLog.WriteDebug("calling GetUpdatesFromRemote");
                    GetUpdatesFromRemote();
                    // Re-read after the download, because GetUpdatesFromRemote unpacks into the
                    // same storage path rather than returning versions.
                    updates = myStorage.GetListOfAvailableUpdates();
                }

                if (updates.Length > 0)
                {
                    try
                    {
                        // The file is overwritten, not appended, and is written before DoUpdate
                        // runs, so it holds the last listed version even if the install below
                        // fails.
                        StreamWriter streamWriter = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + "SESUPDATECOMPLETFLAGSOFTWAREUPDATER.txt", false);
                        streamWriter.WriteLine(updates[updates.Length - 1].ToString());
                        streamWriter.Flush();
                        streamWriter.Close();

                        CLog.WriteDebug("drop the remote updates on the file system");
                        // Only the first listed version is installed per call. For example, with
                        // updates [2.1, 2.2] the flag file gets 2.2, version 2.1 is installed, and
                        // the result is Status(2.1, true).
                        DoUpdate(updates[0]);
                    }
                    catch (CUpdateException upE)
                    {
                        CLog.WriteCritical(upE.Message);
                        return new Status(upE.Message);
                    }
                    catch (Exception ex)
                    {
                        // Unexpected failures get a generic message naming the version being
                        // installed, while CUpdateException messages above are passed through as
                        // they are.
                        string uiMessage = "Update failed, please contact ZALNOLIA support " + updates[0].ToString();
                        CLog.WriteError(uiMessage, ex);
                        return new Status(uiMessage);
                    }

                    string isUpdateAvailable = String.Empty;
                    if (updates.Length > 1)
                    {
                        isUpdateAvailable = "Updates available";
                    }
                    else
                    {
                        isUpdateAvailable = "There is no additional update to install";
                    }

                    CLog.WriteDebug("EndUpdate: App Version Updated to " + updates[0].ToString() + ", " + isUpdateAvailable);
                    // The flag is true when more than one version was listed, telling the caller
                    // another call will install the next one.
                    return new Status(updates[0], (updates.Length > 1));
                }
                else
                {
                    //There are no additional updates
                    return new Status(_currentVersion, false);
                }
            }
            catch (Exception ex)
            {
                CLog.WriteError("Unexpected Error: " + ex.Message, ex);
                return new Status("Unexpected Error: " + ex.Message);
            }
        }

        protected void DoUpdate(decimal updateToVersion, string updatePath)
        {
            CLog.WriteDebug("CAppUpdater.DoUpdate");

            string currentUpdatePath = CHardDiskStorage.AddSlashToDirectoryPath(updatePath);
            updatePath = currentUpdatePath;
            CLog.WriteDebug("**currentUpdatePath**" + updatePath);

            // Delete any files that a site wants removed before the update
            CFileRemover fileRemover = new CFileRemover(updatePath + CConstants.FILE_DELETION_SCRIPT_NAME, _appPath);
            // A failed removal is only logged as a warning, and the update carries on.
            if (fileRemover.AreFilesToDelete && fileRemover.RemoveFiles() == false)
            {
                String[] errMsgs = fileRemover.GetListOfErrors();
                var sb = new StringBuilder(errMsgs[0]);
                for (int i = 1; i < errMsgs.Length; i += 1)
                {
                    sb.AppendFormat("{0}. ", errMsgs[i]);
                }
                CLog.WriteWarning(sb.ToString());
            }

            // Update all the programs, but by default protect partial updates passed in a self-named subdirectory, executables and config files
            // Get the files/directories we don't want to copy directly (or indirectly as it goes recursively)
            var updateCopy = new CCopy(updatePath, _appPath, new string[] { CConstants.SOFTWARE_UPDATER_UPDATES_DIRECTORY_NAME, CConstants.FILE_DELETION_SCRIPT_NAME, CConstants.CONFIG_FILE_NAME, CConstants.CONFIG_UPDATES_SCRIPT_NAME }, new string[] { CConstants.SOFTWARE_UPDATER_UPDATES_DIRECTORY_NAME});
            // The listed names are left out of the copy, so the updates directory, the deletion
            // script, the config file and the config script never overwrite their counterparts in
            // the application folder.
            updateCopy.Copy();

            // Do configuration changes related to the update
            var c = new CConfigUpdate(_appPath + CConstants.CONFIG_FILE_NAME, updatePath + CConstants.CONFIG_UPDATES_SCRIPT_NAME);
            c.ExtraUpdateReferencePath = _appPath;
            // Runs after the copy, so the config script is applied to the config file already in
            // the application folder.
            c.DoConfigUpdate();

            // Marked last, so if any earlier step throws, the folder stays unmarked and the next
            // Update call retries this version.
            CHardDiskStorage.MarkUpdateDirectoryWithCompletionFlag(updatePath, CConstants.UPDATE_COMPLETED_FILE_NAME);
        }

        private void DoUpdate(decimal updateToVersion)
        {
            // Builds a path such as <storage>/2.1/ from the version's default string form.
            string updatePath = CHardDiskStorage.AddSlashToDirectoryPath(CConstants.UPDATES_STORAGE_PATH);

            // The update resides in a subdirectory of the updates folder named after the update's version
            updatePath = CHardDiskStorage.AddSlashToDirectoryPath(updatePath + updateToVersion.ToString());

            // A flag already in the folder means this version was installed before, so the call
            // returns without doing anything.
            if (!File.Exists(updatePath + CConstants.UPDATE_COMPLETED_FILE_NAME))
                DoUpdate(updateToVersion, updatePath);
        }

        private void GetUpdatesFromRemote()
        {
            var myStorage = new CHardDiskStorage(CConstants.UPDATES_STORAGE_PATH);
            
            // Unified mode uses the CMS-service provider, which also receives _suffix. Otherwise
            // the web-service provider is used. The using block disposes of whichever one was
            // built.
            using (IUpdateProvider updateProvider = _isUnifiedMode ? (IUpdateProvider)new AppUpdateProviderCMSService(myStorage, _proxy, _remoteUpdaterServiceUrl, _webServiceTimeoutMilliseconds, _suffix) : new AppUpdateProviderWebService(myStorage, _proxy, _remoteUpdaterServiceUrl, _webServiceTimeoutMilliseconds))
            {
                //Get a list of all the updates that are after the current version
                decimal[] updates = updateProvider.GetAvailableUpdateVersions(_appName, _currentVersion);

                CLog.WriteDebug(string.Format("Downloading update for '{0}', app version {1}...", _appName, _currentVersion));

                if (updates.Any())
                {
                    //get the last update in the list
                     string updateFile = updateProvider.GetUpdate(_appName, _currentVersion, updates.Last());

                    if (updateFile == null)
                        throw new CUpdateException("Received buffer of update is null");

                    // The archive is deleted only after it unpacks successfully. A failed unpack
                    // leaves it in place and throws.
                    if (myStorage.DecompressFile(new CZip(), updateFile))
                        myStorage.DeleteFile(updateFile);
                    else
                        throw new CUpdateException("Unable to unpack the update file");

                }
                else
                    CLog.WriteDebug("Received empty update list");
            }
        }
    }
}
