using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using System.Xml;
using ZALNOLIA.Updater.Remote;
using ZALNOLIA.Updater.Utility;
using Status = ZALNOLIA.Updater.Utility.Status;

namespace ZALNOLIA.Updater
{
    /// <summary>
    ///     Description of LocalUpdate: as a wrapper of all the different methods to update the local install
    /// </summary>
    public class CLocalUpdate : ILocalUpdate
    {
        private const string AppOffline = "App_Offline.htm";

        private const string AppUpdateInProgress =
            "System Offline: Update In Progress";

        private const string AppUpdateProblem =
            "An error has occurred during system update; details: ";

        private string _commsKey;
        private string _centralAddress;
        private string _proxySetting;
        private string _systemPath;
        private string _databaseConnectionString;
        private decimal _currentVersionOfLocal;
        private int _webServicesTimeoutMilliseconds;
        private string _localUpdateHelperWebService = "";
        private string _windowsServiceName;
        private string _windowsServiceDirectory;
        private string _encryptionPassword = "33596";

        public CLocalUpdate()
        {
        }

        /// <summary>
        ///     This method would be called by the local update helper web service, which is made available only when the updater
        ///     is running as a Windows service. It is expected to maintain its availability as much as possible so if this method
        ///     fails the updater can try again.
        /// </summary>
        /// <remarks>
        ///     All logging here uses the simple file based logging. Once the web services come online the logs will go to the
        ///     database instead and once the updater is triggered again the logic should ideally replay the file based log contents
        ///     to the database.
        /// </remarks>
        /// <param name="encryptedDetails">
        ///     This is the encrypted string of all host system settings that the updater system needs. The reason it is encrypted
        ///     is because it contains a database connection string.
        /// </param>
        /// <param name="windowsServiceName">
        ///     The name of the Windows service for which an update should also be performed. Can be blank, in which case no update
        ///     is done for a Windows service.
        /// </param>
        /// <param name="windowsServiceDirectory">
        ///     The name of the directory in which the Windows service's files are running. Can be blank, in which case no update is
        ///     done for a Windows service.
        /// </param>
        /// <param name="localUpdateHelperServiceAddress">
        ///     This is the URL of the helper service. It needs to be sent so that the central update system
        ///     can update its storage of versions - as it otherwise would try to update and find it has already done so.
        /// </param>
        /// <returns>True when an update was applied, false otherwise; errors are logged and reported as false</returns>
        public bool Update(string encryptedDetails, string windowsServiceName, string windowsServiceDirectory,
            string localUpdateHelperServiceAddress)
        {
            {
                try
                {
                    Configuration.CConfigurationSetup.DoSetup();
                    Utilities.Logging.CLog.WriteDebug("Entering Try bit for Update");

                    var details = DecryptString(encryptedDetails);
                    if (details == null)
                    {
                        Utilities.Logging.CLog.WriteCritical("Could not decrypt the update details");
                        return false;
                    }

                    Utilities.Logging.CLog.WriteDebug("Returned from decryption");

                    _windowsServiceName = windowsServiceName;
                    _windowsServiceDirectory = windowsServiceDirectory;
                    _localUpdateHelperWebService = localUpdateHelperServiceAddress;

                    Utilities.Logging.CLog.WriteDebug("About to parse details");

                    ParseDetails(details);
                    // If parsing fails an exception will be thrown so we need to handle this elsewhere
                    Utilities.Logging.CLog.WriteDebug("Details parsed");

                    if (string.IsNullOrEmpty(_systemPath))
                    {
                        throw new CUpdateException(
                            "Cannot update Windows service as its directory path is blank is blank; this can occur when it is not installed, in which case update the system hosting the service's configuration before attempting to update again");
                    }

                    {
                        if (File.Exists(_systemPath + AppOffline) && File.ReadAllText(_systemPath + AppOffline) == AppUpdateInProgress)
                        {
                            // This means that the system is updating - should never be the case (a failed update leaves its error in the file and may be retried)
                            return false;
                        }
                    }

                    Utilities.Logging.CLog.WriteDebug("DELETED APP_OFFLINE IF IT WAS THERE");

                    CHardDiskStorage storage = new CHardDiskStorage(Configuration.CConstants.UPDATES_STORAGE_PATH);

                    decimal[] updatesAvailable = storage.GetListOfAvailableUpdates();

                    // is this the first time running?
                    {
                        if (updatesAvailable.Length == 0)
                        {
                            Utilities.Logging.CLog.WriteDebug("     GET UPDATES FROM CENTRAL");
                            GetUpdatesFromCentral();
                            updatesAvailable = storage.GetListOfAvailableUpdates();
                        }
                    }

                    if (updatesAvailable.Length == 0)
                    {
                        return false;
                    }

                    Utilities.Logging.CLog.WriteDebug("Updates exist for Windows service");

                    // check update queue to see if it has already been done
                    {
                        if (UpdateHasAlreadyCompleted(updatesAvailable[0]))
                        {
                            new CLocal(_localUpdateHelperWebService, Configuration.CConstants.REMOTE_CALL_TIMEOUT_MILLISECONDS)
                                .SetUpdateStatus(updatesAvailable[0], false, "UPDATE COMPLETED, NOTIFIED CENTRAL SYSTEM");
                            // already updated so tell the helper service

                            // simply return
                            return false;

                            // this is the update already completed bit
                        }
                    }

                    // this is the NEW update bit so do the near useless bit
                    // prepare the host system for the transfer by backing it up - we'll delete as we go on
                    Utilities.Logging.CLog.WriteDebug("Prepared host system for update by preparing backups");

                    CCopy.PrepareCurrentAppForBackup(_systemPath).Copy();
                    Utilities.Logging.CLog.WriteDebug("Backed up host sytem without copying");

                    var compress = new CZip();
                    if (!compress.CompressDirectory(
                        Configuration.CConstants.BACKUP_TEMP_DIRECTORY_PATH,
                        CHardDiskStorage.AddSlashToDirectoryPath(Configuration.CConstants.BACKUP_DIRECTORY_PATH) +
                        _currentVersionOfLocal + "_host_system" + Configuration.CConstants.DEFAULT_TEMPORARY_FILE_EXTENSION))
                    {
                        throw new CUpdateException("Failed to backup host system when attempting update");
                    }

                    Utilities.Logging.CLog.WriteDebug("Host system backed up, applying update");
                    DoUpdate(updatesAvailable[0]);

                    Utilities.Logging.CLog.WriteDebug("Applied updates, there were " + updatesAvailable.Length);
                    return updatesAvailable.Length >= 1;
                }
                catch (CUpdateException cUpdateException)
                {
                    Utilities.Logging.CLog.WriteCritical("A recoverable error has occurred during update",
                        cUpdateException);
                    NotifyCriticalErrorDuringUpdate(cUpdateException.Message);
                    return false;
                    // we don't need to rethrow this exception because we are the top of stack and everything is fine
                }

                catch (Exception exception)
                {
                    Utilities.Logging.CLog.WriteCritical("There was a critical error during update", exception);
                    NotifyCriticalErrorDuringUpdate("There was a critical error during update - contact support");
                    return false;
                    // we don't need to rethrow this exception because we are the top of stack and everything is fine
                }
            }
        }

        private void DoUpdate(decimal updateVersion)
        {
            var updateDir = CHardDiskStorage.AddSlashToDirectoryPath(Configuration.CConstants.UPDATES_STORAGE_PATH) +
                            updateVersion;
            updateDir = CHardDiskStorage.AddSlashToDirectoryPath(updateDir);

            Utilities.Logging.CLog.WriteDebug("Checking whether update has already been applied");

            // check to see if it has already been done - this SHOULD NEVER BE THE CASE BUT IT IS A GOOD DOUBLE CHECK/FAIL SAFE
            {
                if (File.Exists(CHardDiskStorage.AddSlashToDirectoryPath(updateDir) +
                                Configuration.CConstants.UPDATE_COMPLETED_FILE_NAME))
                {
                    Utilities.Logging.CLog.WriteDebug("Update was already done, SHOULD NOT BE THIS CASE");
                    return;
                }
            }

            if (!ShutdownWebServices())
            {
                throw new CUpdateException("Failed to initiate App_Offline for update");
            }
            else
            {
                Utilities.Logging.CLog.WriteDebug("Successfully placed web servers offline");
            }

            // Delete selected files/directories according to delete_cuba.txt file in update
            var status = DeleteFilesAndDirectories(updateDir);

            // time to update
            ILocal remoteHelperService;
            if (status.Succeeded)
            {
                Utilities.Logging.CLog.WriteDebug("DeleteFilesAndDirectories succeeded");

                // these are extracted to the directory directly
                var hardDiskFilesToUpdate = new[]
                {
                    "pdb",
                    Configuration.CConstants.FILE_DELETION_SCRIPT_NAME.ToLower(CultureInfo.InvariantCulture),
                    Configuration.CConstants.SQL_UPDATES_SCRIPT_NAME.ToLower(CultureInfo.InvariantCulture),
                    Configuration.CConstants.CONFIG_UPDATES_SCRIPT_NAME.ToLower(CultureInfo.InvariantCulture)
                };

                // these are contained within the top directory of the update and point to other directories
                var directoriesToUpdate = new[]
                {
                    Configuration.CConstants.WINDOWS_SERVICE_UPDATE_DIRECTORY_NAME.ToLower(
                        CultureInfo.InvariantCulture),
                    Configuration.CConstants.SOFTWARE_UPDATER_UPDATES_DIRECTORY_NAME.ToLower(
                        CultureInfo.InvariantCulture)
                };

                // update files and directories
                var updateWebSystem = new CCopy(updateDir, _systemPath, hardDiskFilesToUpdate, directoriesToUpdate);
                Utilities.Logging.CLog.WriteDebug("Copying web files, please wait");
                updateWebSystem.Copy();
                Utilities.Logging.CLog.WriteDebug("  Done copying web files");

                // SQL
                // -----------------
                var updateDatabase = new CSqlUpdate(_databaseConnectionString,
                    updateDir + Configuration.CConstants.SQL_UPDATES_SCRIPT_NAME);

                Utilities.Logging.CLog.WriteDebug("Updating system database");
                Utilities.Logging.CLog.WriteDebug("Updating " + updateDir);
                var databaseStatus = updateDatabase.DoDatabaseUpdate();
                if (databaseStatus.Failed)
                {
                    throw new CUpdateException(databaseStatus.FailureReason);
                }
                Utilities.Logging.CLog.WriteDebug("DONE Updating system database");

                // CONFIGURATION
                // --------------------
                // This is the live system configuration file
                var updateSystemConfig = _systemPath + Configuration.CConstants.CONFIG_FILE_NAME;

                // This is the config file inside the update directory
                updateDir = CHardDiskStorage.AddSlashToDirectoryPath(updateDir);
                var updateConfigSource = updateDir + Configuration.CConstants.CONFIG_UPDATES_SCRIPT_NAME;

                Utilities.Logging.CLog.WriteDebug("Updating host system configuration files");
                var configurationUpdater = new CConfigUpdate(updateSystemConfig, updateConfigSource);
                configurationUpdater.DoConfigUpdate();
                Utilities.Logging.CLog.WriteDebug("DONE Updating host system configuration files");
            }

            Utilities.Logging.CLog.WriteDebug("About to start web services");

            // Now start web services back up again
            if (!StartWebServices())
            {
                throw new CUpdateException("Updated but failed to remove App offline, site will not work");
            }

            Utilities.Logging.CLog.WriteDebug("Web services have been started");

            #region remove app_offline and then contact central

            remoteHelperService = new CLocal(_localUpdateHelperWebService,
                Configuration.CConstants.REMOTE_CALL_TIMEOUT_MILLISECONDS);

            {
                if (status.Succeeded)
                {
                    try
                    {
                        // mark the code update directory for deletion on completion of the current update
                        CHardDiskStorage.MarkUpdateDirectoryWithCompletionFlag(updateDir,
                            Configuration.CConstants.UPDATE_COMPLETED_FILE_NAME);
                    }
                    catch (CUpdateException copEx)
                    {
                        if (ShutdownWebServices())
                        {
                            NotifyCriticalErrorDuringUpdate(string.Concat(
                                "Failed to mark update for deletion, this should be done automatically during next update: ",
                                updateVersion));
                        }

                        throw copEx;
                    }

                        Utilities.Logging.CLog.WriteDebug("UPDATE " + updateVersion +
                            " COMPLETE, Contacting update service for APP POOL PING");
                        string pingStatus = remoteHelperService.Ping();
                        if (pingStatus.IndexOf("PING OK") == -1)
                        {
                            // this would mean the app was unable to ping the application after removing the app offline flag
                            Utilities.Logging.CLog.WriteCritical(
                                "Helper service couldn't recall the Updater for some reason");
                        }
                        else
                        {
                            Utilities.Logging.CLog.WriteInformation("APP POOL PING was successful");
                        }

                        // notify the local service co-ordinator service of update progress
                        if (!remoteHelperService.SetUpdateStatus(updateVersion, true, string.Empty))
                        {
                            throw new CUpdateException("Unable to notify service of update"); 
                        }

                        Utilities.Logging.CLog.WriteDebug("Notified service co-ordinator of SUCCESSFUL update");
                        Utilities.Logging.CLog.WriteDebug("Notifying central system of new local version");
                        var remoteClient1 = new CCentral(_centralAddress, _proxySetting,
                            Configuration.CConstants.REMOTE_CALL_TIMEOUT_MILLISECONDS);
                        remoteClient1.SetLocalVersion(_commsKey, updateVersion);
                    }
                else
                {
                    Utilities.Logging.CLog.WriteDebug("UPDATE FAILED, REASON: " +
                        status.FailureReason.ToString());
                    // when this fails the version numbers remain as they are so the next application update is retriggered and will try again to update

                    // notify the helper service of the failed update
                    if (!remoteHelperService.SetUpdateStatus(updateVersion, false, status.FailureReason))
                    {
                        Utilities.Logging.CLog.WriteError("Couldn't notify service of update");
                    }
                }
            }

            #endregion
        }

        private void DoWindowsServiceUpdate(string windowsServiceName, string windowsServiceDirectoryPath,
            string windowsServiceUpdateDirectoryPath)
        {
            #region Stop the Windows service

            windowsServiceDirectoryPath = CHardDiskStorage.AddSlashToDirectoryPath(windowsServiceDirectoryPath);
            windowsServiceUpdateDirectoryPath = CHardDiskStorage.AddSlashToDirectoryPath(windowsServiceUpdateDirectoryPath);

            Utilities.Logging.CLog.WriteDebug("Stopping Windows Service: " + windowsServiceName);

            using (ServiceController updaterServiceController = new ServiceController())
            {
                updaterServiceController.MachineName = ".";
                updaterServiceController.ServiceName = windowsServiceName;

                try
                {
                    updaterServiceController.Stop();
                    TimeSpan spanTime = new TimeSpan(0, 0, 6);
                    Utilities.Logging.CLog.WriteDebug("Please wait while Windows service stops");

                    updaterServiceController.WaitForStatus(ServiceControllerStatus.Stopped, spanTime);
                    if (updaterServiceController.Status == ServiceControllerStatus.Stopped)
                    {
                        Utilities.Logging.CLog.WriteDebug("Shutdown Complete");
                    }

                    Utilities.Logging.CLog.WriteDebug("Status of Windows service: " +
                        updaterServiceController.Status.ToString());
                }
                catch (Exception ex)
                {
                    Utilities.Logging.CLog.WriteError("Could not stop Windows service", ex);
                    throw new CUpdateException("Could not stop Windows service", ex);
                }
            }

            #endregion

            #region Check windows service exists

            var exists = CHardDiskStorage.CheckDirectoryExists(windowsServiceUpdateDirectoryPath);

            if (exists)
            {
                Utilities.Logging.CLog.WriteDebug("Updates exist for Windows service");

                // Garbage Collection
                GC.Collect();
                Thread.Sleep(250);

                #region prepare backup

                Utilities.Logging.CLog.WriteDebug("Preparing Windows service for Update");

                CCopy.PrepareCurrentAppForBackup(_windowsServiceDirectory).Copy();

                Utilities.Logging.CLog.WriteDebug("About to backup Windows service");
                var compress1 = new CZip();
                if (
                    !compress1.CompressDirectory(
                        Configuration.CConstants.BACKUP_TEMP_DIRECTORY_PATH,
                        CHardDiskStorage.AddSlashToDirectoryPath(
                            Configuration.CConstants.BACKUP_DIRECTORY_PATH) +
                        _currentVersionOfLocal + "_windows_service" + Configuration.CConstants.DEFAULT_TEMPORARY_FILE_EXTENSION)
                )
                {
                    throw new CUpdateException(
                        "Could not backup Windows service, update cancelled");
                }

                #endregion

                Utilities.Logging.CLog.WriteDebug(
                    "Backed up Windows service, initiating Windows service update");

                #region file removal

                var removeFiles = new CFileRemover(
                    windowsServiceUpdateDirectoryPath +
                    Configuration.CConstants.FILE_DELETION_SCRIPT_NAME,
                    windowsServiceDirectoryPath);
                if (removeFiles.AreFilesToDelete)
                {
                    if (!removeFiles.RemoveFiles())
                    {
                        throw new CUpdateException("Could not remove files");
                    }
                }

                #endregion

                Utilities.Logging.CLog.WriteDebug(
                    "Removed obsolete files and directories from Windows service");

                // copy files but with a few differences
                var updateWindowsService = new CCopy(
                    windowsServiceUpdateDirectoryPath, windowsServiceDirectoryPath,
                    new[]
                    {
                        "pdb",
                        Configuration.CConstants.FILE_DELETION_SCRIPT_NAME,
                        Configuration.CConstants.CONFIG_UPDATES_SCRIPT_NAME
                    }, new string[0]);
                updateWindowsService.Copy();

                Utilities.Logging.CLog.WriteDebug(
                    "WINDOWS SERVICE UPDATED, PLEASE WAIT FOR SYSTEM TO UPDATE DATABASE");

                // config update only
                var configurationUpdater = new CConfigUpdate(
                    windowsServiceDirectoryPath +
                    Configuration.CConstants.WINDOWS_SERVICE_CONFIG_FILE_NAME,
                    windowsServiceUpdateDirectoryPath +
                    Configuration.CConstants.CONFIG_UPDATES_SCRIPT_NAME);
                configurationUpdater.DoConfigUpdate();
            }
            else
            {
                Utilities.Logging.CLog.WriteDebug("No windows service updates found");
            }

            #endregion
        }

        /// <summary>
        ///     Create the app_offline FILE in the public directory - this should not be shipped so it is created when the first
        ///     update happens.
        /// </summary>
        /// <returns>true on success, false on failure and can't do nufink about it</returns>
        private bool ShutdownWebServices()
        {
            FileStream create = null;
            // each app will have an App_Offline file into the public directory 

            try
            {
                create = File.Create(_systemPath + AppOffline);
            }
            catch (Exception exception)
            {
                Utilities.Logging.CLog.WriteError("Could not shutdown web services", exception);
                return false;
            }
            finally
            {
                if (create != null)
                {
                    create.Dispose();
                }
            }

            try
            {
                WriteMessageToAppOfflineFile(AppUpdateInProgress);
            }
            catch
            {
                return false;
            }

            return true;
        }

        private bool StartWebServices()
        {
            // each app will have an App_Offline file into the public directory 
            try
            {
                Utilities.Logging.CLog.WriteDebug("Removing app offline");
                File.Delete(_systemPath + AppOffline);
            }
            catch (Exception exception)
            {
                Utilities.Logging.CLog.WriteError("Failed to remove app_offline", exception);
                return false;
            }

            return true;
        }

        /// <summary>
        ///     Downloads the latest update available from the central system and stores it, decompressed, in the updates
        ///     storage directory so that it can be applied afterwards.
        /// </summary>
        private void GetUpdatesFromCentral()
        {
            var remoteClient = new CCentral(_centralAddress, _proxySetting,
                Configuration.CConstants.REMOTE_CALL_TIMEOUT_MILLISECONDS);

            // downloading any updates that may be available
            Utilities.Logging.CLog.WriteDebug("Downloading any local updates that may be available");
            var updateTypes = remoteClient.GetAvailableUpdateVersions(_commsKey, _currentVersionOfLocal);
            if (updateTypes.Length == 0)
            {
                return;
            }

            var byteArray = remoteClient.GetUpdate(_commsKey, _currentVersionOfLocal,
                updateTypes[updateTypes.Length - 1]);
            if (byteArray != null)
            {
                var storage = new CHardDiskStorage(Configuration.CConstants.UPDATES_STORAGE_PATH);
                var updateFile = storage.StoreByteArray(byteArray,
                    Configuration.CConstants.DEFAULT_TEMPORARY_FILE_EXTENSION);

                // decompress update and delete the compressed file, after storing it for an update later
                if (!storage.DecompressFile(new CZip(), updateFile))
                {
                    throw new CUpdateException("Failed to decompress update");
                }

                storage.DeleteFile(updateFile);
            }
            else
            {
                throw new CUpdateException(
                    "Failed to retrieve byte array for update; also check the firewall from dealing with 417 error codes");
            }
        }

        private void ParseDetails(
            string details)
        {
            {
                var xDoc = new XmlDocument();

                var missingNodes = new List<string>();

                try
                {
                    xDoc.LoadXml(details);

                    Utilities.Logging.CLog.WriteDebug("Settings XML loaded");

                    var node = "CommunicationKey";
                    _commsKey = CHelperMethods.returnNodeText(node, xDoc);
                    Utilities.Logging.CLog.WriteDebug("Node value: <hidden>");
                    if (_commsKey == string.Empty)
                    {
                        missingNodes.Add(node);
                    }

                    Utilities.Logging.CLog.WriteDebug(node + ": PROCESSED");

                    node = "CentralAddress";
                    _centralAddress = CHelperMethods.returnNodeText(node, xDoc);
                    Utilities.Logging.CLog.WriteDebug("Node value: " + _centralAddress);
                    if (_centralAddress == string.Empty)
                    {
                        missingNodes.Add(node);
                    }

                    Utilities.Logging.CLog.WriteDebug(node + ": PROCESSED");

                    node = "ProxySetting";
                    _proxySetting = CHelperMethods.returnNodeInnerXml(node, xDoc);
                    Utilities.Logging.CLog.WriteDebug("Node value: " + _proxySetting);
                    if (_proxySetting == string.Empty)
                    {
                        missingNodes.Add(node);
                    }

                    Utilities.Logging.CLog.WriteDebug(node + ": PROCESSED");

                    // add a slash if it doesn't exist already
                    node = "HostSystemPath";
                    _systemPath = CHelperMethods.returnNodeText(node, xDoc);
                    Utilities.Logging.CLog.WriteDebug("Node value: " + _systemPath);
                    if (_systemPath == string.Empty)
                    {
                        missingNodes.Add(node);
                    }

                    _systemPath = CHardDiskStorage.AddSlashToDirectoryPath(_systemPath);
                    Utilities.Logging.CLog.WriteDebug(node + ": PROCESSED");

                    node = "DatabaseConnectionString";
                    _databaseConnectionString = CHelperMethods.returnNodeText(node, xDoc);
                    Utilities.Logging.CLog.WriteDebug("Node value: <hidden>");
                    if (_databaseConnectionString == string.Empty)
                    {
                        missingNodes.Add(node);
                    }

                    Utilities.Logging.CLog.WriteDebug(node + ": PROCESSED");

                    node = "CurrentVersionNumber";
                    string sys = CHelperMethods.returnNodeText(node, xDoc);

                    try
                    {
                        _currentVersionOfLocal = decimal.Parse(sys, CultureInfo.InvariantCulture);
                        Utilities.Logging.CLog.WriteDebug("Node value: " + _currentVersionOfLocal);
                    }
                    catch
                    {
                        missingNodes.Add(node);
                    }

                    Utilities.Logging.CLog.WriteDebug(node + ": PROCESSED");

                    node = "WebServicesTimeout";
                    string tout = CHelperMethods.returnNodeText(node, xDoc);

                    try
                    {
                        _webServicesTimeoutMilliseconds = int.Parse(tout);
                        Utilities.Logging.CLog.WriteDebug("Node value: " +
                            _webServicesTimeoutMilliseconds.ToString());
                    }
                    catch
                    {
                        missingNodes.Add(node);
                    }
                }
                catch (Exception ex)
                {
                    Utilities.Logging.CLog.WriteDebug(ex.Message, ex);
                    throw new CUpdateException("There are missing configuration nodes in the settings string - contact support", ex.InnerException);
                }

                Utilities.Logging.CLog.WriteDebug("Node fucks: " + missingNodes.Count);

                if ((missingNodes.Count > 0))
                {
                    var sb = new System.Text.StringBuilder(
                        "The updater didn't receive the following nodes: ");
                    sb.Append(missingNodes[0]);
                    for (var i = 1; i < missingNodes.Count; i += 1)
                    {
                        sb.AppendFormat(", {0}", missingNodes[i]);
                    }

                    throw new CUpdateException(sb.ToString());
                }
            }
        }

        private string DecryptString(string encryptedItem)
        {
            {
                var decryptor = new Utilities.Encryption.CEncryption();
                return decryptor.Decrypt(encryptedItem, _encryptionPassword, false);
            }
        }

        private Status DeleteFilesAndDirectories(string updateDir)
        {
            CFileRemover opInfo = null;

            {
                {
                    updateDir = CHardDiskStorage.AddSlashToDirectoryPath(updateDir);
                    try
                    {
                        opInfo = new CFileRemover(updateDir + Configuration.CConstants.FILE_DELETION_SCRIPT_NAME,
                            _systemPath);
                        Utilities.Logging.CLog.WriteDebug("Delete_CUBA: systemPath: " + _systemPath + ", updateDir: " + updateDir + Configuration.CConstants.FILE_DELETION_SCRIPT_NAME);
                    }
                    catch (CUpdateException)
                    {
                        return new Status("No file deletion script available");
                    }
                }

                if (opInfo.AreFilesToDelete)
                {
                    Utilities.Logging.CLog.WriteDebug("About to remove obsolete files and directories");
                    if (!opInfo.RemoveFiles())
                    {
                        throw new CUpdateException("Could not remove files");
                    }
                }
            }

            return new Status();
        }

        private void NotifyCriticalErrorDuringUpdate(string errorMessage)
        {
            {
                WriteMessageToAppOfflineFile(AppUpdateProblem + errorMessage);
            }
        }

        private void WriteMessageToAppOfflineFile(string message)
        {
            var s = _systemPath + AppOffline;

            {
                if (File.Exists(s))
                {
                    {
                        StreamWriter sw = null;
                        try
                        {
                            sw = new StreamWriter(File.Open(s, FileMode.Create));
                            sw.Write(message);
                        }
                        catch (Exception exception)
                        {
                            Utilities.Logging.CLog.WriteError(
                                "Could not write to app_offline file", exception);
                        }
                        finally
                        {
                            if (sw != null)
                            {
                                sw.Dispose();
                            }
                        }
                    }
                }
            }
        }

        private bool UpdateHasAlreadyCompleted(decimal version)
        {
            var updateDir = CHardDiskStorage.AddSlashToDirectoryPath(Configuration.CConstants.UPDATES_STORAGE_PATH) +
                            version;
            updateDir = CHardDiskStorage.AddSlashToDirectoryPath(updateDir);
            Utilities.Logging.CLog.WriteDebug("Update directory: " + updateDir);
            if (!Directory.Exists(updateDir))
            {
                throw new CUpdateException("Update directory doesn't exist");
            }

            return File.Exists(updateDir + Configuration.CConstants.UPDATE_COMPLETED_FILE_NAME);
        }
    }
}
