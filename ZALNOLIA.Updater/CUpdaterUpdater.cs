/*
 * Updates the updater itself from version folders staged under its own startup directory.
 * Construct reads the application info XML for unified mode, service URL, current version and
 * timeout, then builds an instance. Any read or parse failure during this step surfaces as a
 * CUpdateException. Update asks the staging storage for available versions and applies the first
 * one through DoUpdate. It then deletes that version's folder and writes the new version number
 * back into the same XML through UpdateVersionNumber. The three static paths are built from
 * Application.StartupPath when the type is first used and are shared by all these methods.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using ZALNOLIA.Updater.Utility;
using ZALNOLIA.Utilities.Logging;
using ZALNOLIA.Updater.Configuration;

namespace ZALNOLIA.Updater
{
    public class CUpdaterUpdater : CAppUpdater
    {
        /// <summary>
        /// Path of the info XML that Construct reads and UpdateVersionNumber rewrites, built as
        /// startup directory, then updater directory name, then file name.
        /// </summary>
        private static string applicationInfoPath = CHardDiskStorage.AddSlashToDirectoryPath(CHardDiskStorage.AddSlashToDirectoryPath(Application.StartupPath) + CConstants.UPDATER_DIRECTORY_NAME) + CConstants.APPLICATION_INFO_FILENAME;
        /// <summary>
        /// Staging root holding one subfolder per version; Update and DoUpdate append the version's
        /// decimal ToString text to it, so version 1.5 maps to a folder named after that text.
        /// </summary>
        private static string updatesDirectoryLocation = CHardDiskStorage.AddSlashToDirectoryPath(CHardDiskStorage.AddSlashToDirectoryPath(Application.StartupPath) + CConstants.UPDATER_DIRECTORY_NAME) + CHardDiskStorage.AddSlashToDirectoryPath(CConstants.UPDATES_STORAGE_DIRECTORY_NAME);
        /// <summary>
        /// Updater's own directory, passed as the install path by Construct; inside the
        /// constructors the parameter of the same name hides this field.
        /// </summary>
        private static string appPath = CHardDiskStorage.AddSlashToDirectoryPath(CHardDiskStorage.AddSlashToDirectoryPath(Application.StartupPath) + CConstants.UPDATER_DIRECTORY_NAME);

        /// <summary>
        /// Both overloads pass an empty string as the base class's last argument; the second one
        /// also forwards a proxy.
        /// </summary>
        public CUpdaterUpdater(string appName, string appPath, decimal currentVersion, string remoteUpdaterWebServiceUrl, int webServiceTimeoutMilliseconds, bool isUnifiedMode) : base(appName, appPath, currentVersion, remoteUpdaterWebServiceUrl, webServiceTimeoutMilliseconds, isUnifiedMode, string.Empty)
        {

        }

        public CUpdaterUpdater(string appName, string appPath, decimal currentVersion, string remoteUpdaterWebServiceUrl, int webServiceTimeoutMilliseconds, WebProxy proxy, bool isUnifiedMode) : base(appName, appPath, currentVersion, remoteUpdaterWebServiceUrl, webServiceTimeoutMilliseconds, proxy, isUnifiedMode, string.Empty)
        {

        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Wish to catch all other exceptions and handle them as a generic class")]
        public new static CUpdaterUpdater Construct()
        {
            CConfigurationSetup.DoSetup();

            // Stays off when the SingleSignOn node is absent.
            bool isUnifiedMode = false;
            string remoteUpdaterWebServiceUrl;
            decimal version;
            int webServiceTimeoutMilliseconds;

            try
            {
                CLog.WriteDebug("Loading Application Info: " + applicationInfoPath);

                XmlDocument applicationInfo = new XmlDocument();
                applicationInfo.Load(applicationInfoPath);

                CLog.WriteDebug("Application Info Loaded.");

                XmlNode unifiedMode = applicationInfo.SelectSingleNode("/Application/SingleSignOn");
                if (unifiedMode != null)
                {
                    try
                    {
                        // TryParse leaves temp at 0 on non-numeric text, so "yes" and "0" give
                        // false, while any non-zero integer such as "1" or "2" gives true.
                        int temp = 0;
                        int.TryParse(unifiedMode.InnerText, out temp);
                        isUnifiedMode = Convert.ToBoolean(temp);
                    }
                    catch (Exception ex)
                    {
                        throw new CUpdateException("Could not convert Unified Application Reference to a 'bool'", ex);
                    }
                }

                CLog.WriteDebug("Unified Mode: " + (isUnifiedMode ? "On" : "Off"));

                CLog.WriteDebug("Preparing to Fetch web service URL..");
                XmlNode serverNode;
                if (isUnifiedMode)
                {
                    serverNode = applicationInfo.SelectSingleNode("/Application/RootUpdateServerURL");
                    if (serverNode == null)
                    {
                        throw new CUpdateException("Could not extract the Root Server Node for web service URL.");
                    }
                    XmlNode webMethodNode = applicationInfo.SelectSingleNode("/Application/WebServiceMethodName");
                    if (webMethodNode == null)
                    {
                        throw new CUpdateException("Could not extract the WebMethodNode Node for web service URL.");
                    }

                    // The root server URL and method name are joined by plain concatenation, so
                    // any separator between them must already be in one of the two node texts.
                    remoteUpdaterWebServiceUrl = serverNode.InnerText + webMethodNode.InnerText;
                }
                else
                {
                    // Outside unified mode, the full URL is taken as-is from UpdateWebServiceURL.
                    serverNode = applicationInfo.SelectSingleNode("/Application/UpdateWebServiceURL");
                    if (serverNode == null)
                    {
                        throw new CUpdateException("Could not extract the Server Node for web service URL.");
                    }
                    remoteUpdaterWebServiceUrl = serverNode.InnerText;
                }

                CLog.WriteDebug("Fetched URL: " + remoteUpdaterWebServiceUrl);

                CLog.WriteDebug("Preparing to Fetch web version from XML");

                XmlNode currentVersionNumberNode = applicationInfo.SelectSingleNode("/Application/CurrentVersion");

                if (currentVersionNumberNode != null)
                {
                    try
                    {
                        // Invariant culture makes "1.5" parse as 1.5 whatever the machine's locale
                        // is.
                        version = decimal.Parse(currentVersionNumberNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex)
                    {
                        throw new CUpdateException("Could not convert Current Version to a 'decimal'", ex);
                    }
                }
                else
                {
                    throw new CUpdateException("Could not extract 'Application/CurrentVersion' Node");
                }

                CLog.WriteDebug("Version Fetched: " + version.ToString());

                CLog.WriteDebug("Preparing to Fetch 'WebServiceTimeout' from XML");

                XmlNode webServiceTimeout = applicationInfo.SelectSingleNode("/Application/WebServiceTimeout");
                if (webServiceTimeout != null)
                {
                    try
                    {
                        // int.Parse uses the current culture here; text such as "30000" is passed
                        // on unchanged as the millisecond timeout.
                        webServiceTimeoutMilliseconds = int.Parse(webServiceTimeout.InnerText);
                    }
                    catch (Exception ex)
                    {
                        throw new CUpdateException("Could not convert the Web Service Timeout to a 'int'", ex);
                    }
                }
                else
                {
                    throw new CUpdateException("Could not extract the Application Version");
                }

                CLog.WriteDebug("Web Service Timeout Fetched: " + webServiceTimeoutMilliseconds.ToString());
            }
            catch (Exception exception)
            {
                // Every failure in the block, including the specific CUpdateExceptions thrown
                // above, is rewrapped here. Callers see this generic message, with the detailed
                // exception as InnerException.
                throw new CUpdateException("An error occurred in fetching Application information.", exception);
            }

            // This line is reached only when nothing threw, so version, URL and timeout are all
            // assigned; the application name is fixed as "Updater".
            return new CUpdaterUpdater("Updater", appPath, version, remoteUpdaterWebServiceUrl, webServiceTimeoutMilliseconds, isUnifiedMode);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "IDE1006:NamingStyle", Justification = "The function is to be marked as a method in the parent class and the case of the first letter is to remain capitalised to match to parent")]
        public static void UpdateVersionNumber(decimal version)
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();

                // Loads and later saves the same file, so the rest of the document is kept and
                // only the version text changes.
                xmlDocument.Load(applicationInfoPath);
                XmlNode versionNode = xmlDocument.SelectSingleNode("/Application/CurrentVersion");

                if (versionNode != null)
                {
                    versionNode.InnerText = version.ToString();
                }
                else
                {
                    // When CurrentVersion is missing, a Version element is built in a scratch
                    // document. It must be imported before AppendChild, because nodes cannot move
                    // between XmlDocuments. It is attached only under a root Update element;
                    // otherwise the file is saved unchanged.
                    XmlDocument xmlDocument2 = new XmlDocument();
                    xmlDocument2.LoadXml("<Version></Version>");
                    XmlNode node = xmlDocument2.FirstChild;
                    node.InnerText = version.ToString();

                    XmlNode node3 = xmlDocument.SelectSingleNode("/Update");
                    if (node3 != null)
                    {
                        node3.AppendChild(xmlDocument.ImportNode(node, true));
                    }
                }

                CLog.WriteDebug("Writing updated Application Info XML to file: " + applicationInfoPath);

                xmlDocument.Save(applicationInfoPath);
            }
            catch (Exception exception)
            {
                // Load, save and I/O errors all come back as CUpdateException; Update does not
                // catch this call, so the exception reaches Update's caller.
                throw new CUpdateException("Could not update the version number!", exception);
            }
        }

        public override Status Update()
        {
            CLog.WriteDebug("Checking version information from update directory: " + updatesDirectoryLocation);
            CHardDiskStorage hardDiskStorage = new CHardDiskStorage(updatesDirectoryLocation);
            CLog.WriteDebug("Fetching list of available updates..");
            decimal[] availableUpdates = hardDiskStorage.GetListOfAvailableUpdates();
            // Nothing is staged, so the current version is reported with the second flag false.
            if (availableUpdates.Length == 0)
            {
                CLog.WriteDebug("No updates");
                return new Status(CurrentVersion, false);
            }
            bool updateCompleted = false;

            try
            {
                CLog.WriteDebug("Updates Available..preparing to Update");

                // Only the first listed version is applied per call.
                updateCompleted = DoUpdate(availableUpdates[0]);
            }
            catch (CUpdateException exception)
            {
                // A CUpdateException's own message becomes the Status message; any other exception
                // gets a generic message naming the version.
                return new Status(exception.Message);
            }
            catch
            {
                return new Status("An error occurred in updating to version  " + availableUpdates[0].ToString());
            }

            if (updateCompleted)
            {
                try
                {
                    CLog.WriteDebug("Update Completed for version " + availableUpdates[0].ToString() + " ..deleting update directory..: " + updatesDirectoryLocation + availableUpdates[0].ToString());
                    // Deletion comes before the version bump. If the delete fails, the method
                    // returns early and the recorded version keeps its old value, while the staged
                    // folder may already be partly removed.
                    Directory.Delete(updatesDirectoryLocation + availableUpdates[0].ToString(), true);
                }
                catch
                {
                    return new Status("Could not delete update directory completely", availableUpdates[0], false);
                }

                CLog.WriteDebug("Updating Version Number for the Updater..");
                // Runs outside any try, so a failure here propagates out of Update instead of
                // becoming a Status.
                UpdateVersionNumber(availableUpdates[0]);

                // The second argument is true when more than one version was listed; for example,
                // [1.5, 1.6] returns 1.5 with true.
                return new Status(availableUpdates[0], (availableUpdates.Length > 1));
            }
            else
            {
                // DoUpdate returned false because the version folder had no completion marker; the
                // folder is kept and a default Status is returned.
                return new Status();
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exception is to be caught, logged and re-thrown, nothing fails silently here")]
        private bool DoUpdate(decimal updateToVersion)
        {
            CLog.WriteDebug("Preparing to go to version directory from updates directory: " + updatesDirectoryLocation);

            // The version's decimal text is appended to the staging root, so 1.5 resolves to the
            // "1.5" subfolder.
            string updateLocation = CHardDiskStorage.AddSlashToDirectoryPath(updatesDirectoryLocation + updateToVersion.ToString());

            CLog.WriteDebug("Checking for existence of the directory: " + updateLocation);
            CLog.WriteDebug("Checking for existence of the file: " + updateLocation + CConstants.UPDATE_COMPLETED_FILE_NAME);

            //Check to see if the directory actually contains files that have to be installed
            if (!File.Exists(updateLocation + CConstants.UPDATE_COMPLETED_FILE_NAME))
            {
                // Nothing is touched, and Update keeps the folder for a later run.
                return false;
            }

            CLog.WriteDebug("Check completed..both files exist");

            //Check for the existence of the "Updates" directory within the update storage directory for the specific version
            string fileLocation = CHardDiskStorage.AddSlashToDirectoryPath(updateLocation) + CHardDiskStorage.AddSlashToDirectoryPath(CConstants.SOFTWARE_UPDATER_UPDATES_DIRECTORY_NAME);

            CLog.WriteDebug("Checking for existence of the directory: " + fileLocation);
            CLog.WriteDebug("Looking for files in updates directory..");

            //This is the directory where the updates were downloaded to and contains the files to be updated
            if (Directory.Exists(fileLocation))
            {
                CLog.WriteDebug("Updates directory found: " + fileLocation + " ..preparing to update..");
                //Go ahead and do the update from this update directory
                DoUpdate(updateToVersion, fileLocation);
            }

            return true;
        }

    }
}
