/*
 * Runs one pass of an application update from the command line and reports the outcome to a
 * polling service through flag files in the startup directory. Main reads application.information
 * for the executable path, name, current version, service URLs and timeout, builds a CAppUpdater
 * (with a proxy when one is built) and calls Update. When the result carries a version, Main
 * writes it back to the XML and to localVersion.txt, then creates or deletes the run-again flag
 * depending on whether updates remain. Updater failures and thrown exceptions create the error
 * flag, while missing or unparsable settings are only logged and end the run.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml;
using ZALNOLIA.Updater;
using ZALNOLIA.Updater.Utility;
using ZALNOLIA.Utilities.Logging;

namespace Application_Update_Wrapper
{
    internal class Program
    {
        /// <summary>
        /// Flag file names, all resolved against the startup directory: Filename tells the service
        /// to run the updater again, ErrorFilename marks a failed run, and SuccessFilename is
        /// created at the end of a completed run.
        /// </summary>
        private const string Filename = "RUNAGAIN.TRUE";
        private const string ErrorFilename = "ERROR.TRUE";
        private const string SuccessFilename = "ERROR.FALSE";
        /// <summary>
        /// Optional fourth command-line argument handed to CAppUpdater; it stays empty when three
        /// or fewer arguments are given.
        /// </summary>
        private static string _suffix = string.Empty;

        /// <summary>
        /// Arguments: args[0] is the key passed to BuildProxy, args[1] an optional proxy URL,
        /// args[2] the TLS setting and args[3] the optional suffix.
        /// </summary>
        private static void Main(string[] args)
        {
            try
            {
                // Removes the success flag first so a leftover from an earlier run is not read as
                // this run's result; File.Delete does nothing when the file is absent.
                CleanUpRunFlagIfPresent();

                if (args.Length < 1)
                {
                    OutputError("At least 1 argument is required");
                    return;
                }

                var key = args[0];
                NewMessage("Update in progress...");
                System.Threading.Thread.Sleep(2000);
                var isUnifiedClientMode = false;

                // Build the full path to the application information file.
                var configPath = System.Windows.Forms.Application.StartupPath;
                // Joined with a backslash, so the file must sit next to the executable under a
                // Windows-style path.
                var infoPath = $@"{configPath}\application.information";

                // Load the document.
                var infoDoc = new XmlDocument();
                infoDoc.Load(infoPath);

                var appExePathNode = infoDoc.SelectSingleNode("/updateInfo/appExePath");
                if (appExePathNode == null)
                {
                    OutputError("Unable to find the application executable path");
                    return;
                }

                var appExePath = appExePathNode.InnerText.Trim();
                var appExeNode = infoDoc.SelectSingleNode("/updateInfo/appExe");
                if (appExeNode == null)
                {
                    OutputError("Unable to find the application executable");
                    return;
                }

                var appExe = appExeNode.InnerText;
                var versionNode = infoDoc.SelectSingleNode("/updateInfo/currentVersion");
                if (versionNode == null)
                {
                    OutputError("Unable to ascertain current application version");
                    return;
                }

                decimal currentVersion;

                try
                {
                    // InvariantCulture makes "1.5" parse the same on every machine locale; "1,5"
                    // fails here and the run ends after logging.
                    currentVersion = decimal.Parse(versionNode.InnerText, CultureInfo.InvariantCulture);
                }
                catch (Exception exc)
                {
                    OutputError("Could not convert current version number to decimal, deteails: " + exc.Message);
                    return;
                }

                var appNode = infoDoc.SelectSingleNode("/updateInfo/appName");
                if (appNode == null)
                {
                    OutputError("Unable to obtain the name of the application to be updated");
                    return;
                }

                var appName = appNode.InnerText;
                NewMessage("Getting SecureClient Mode");
                var unifiedClientModeNode = infoDoc.SelectSingleNode("/updateInfo/unifiedClientMode");
                if (unifiedClientModeNode != null)
                {
                    try
                    {
                        var out_value = 0;
                        // Text that is not an integer leaves out_value at 0, so "true" or "abc"
                        // gives false; any nonzero integer, such as 1 or -1, gives true. A failure
                        // here is wrapped in CUpdateException, which the outer catch turns into
                        // the error flag.
                        int.TryParse(unifiedClientModeNode.InnerText, out out_value);
                        isUnifiedClientMode = Convert.ToBoolean(out_value);
                    }
                    catch (Exception exc)
                    {
                        throw new CUpdateException("Unable to parse SecureClient Mode", exc);
                    }
                }

                NewMessage("Is Unified Mode: " + (isUnifiedClientMode ? "True" : "False"));
                var updateUrl = null as string;
                var rootUpdateNode = null as XmlNode;
                // Unified mode concatenates root and api with no separator, so root "A/" and api
                // "b" give "A/b". Otherwise remoteUpdateUrl is used alone. Either way
                // rootUpdateNode keeps the root node, which BuildProxy receives below.
                if (isUnifiedClientMode)
                {
                    rootUpdateNode = infoDoc.SelectSingleNode("/updateInfo/remoteUpdateCMSUrl");
                    if (rootUpdateNode == null)
                    {
                        OutputError("Unable to obtain the Root URL of the Update CMS service");
                        return;
                    }

                    var updateNode = infoDoc.SelectSingleNode("/updateInfo/remoteUpdateCMSApi");
                    if (updateNode == null)
                    {
                        OutputError("Unable to obtain the URL of the Update CMS service api");
                        return;
                    }

                    updateUrl = rootUpdateNode.InnerText + updateNode.InnerText;
                }
                else
                {
                    rootUpdateNode = infoDoc.SelectSingleNode("/updateInfo/remoteUpdateUrl");
                    if (rootUpdateNode == null)
                    {
                        OutputError("Unable to obtain the Root URL of the Update Web service");
                        return;
                    }

                    updateUrl = rootUpdateNode.InnerText;
                }

                var timeoutNode = infoDoc.SelectSingleNode("/updateInfo/remoteTimeOutMilliseconds");
                if (timeoutNode == null)
                {
                    OutputError("Unable to retrieve timeout value to use when calling update service");
                    return;
                }

                int remoteTimeOutMilliseconds;

                try
                {
                    // Parsed with the current culture; non-numeric text ends the run after
                    // logging, with no error flag.
                    remoteTimeOutMilliseconds = int.Parse(timeoutNode.InnerText);
                }
                catch (Exception exc)
                {
                    OutputError("Could not convert timout value to a number, deteails: " + exc.Message);
                    return;
                }

                var url = string.Empty;

                try
                {
                    // With a single argument the index fails and the empty catch leaves url empty,
                    // which means no proxy URL was given.
                    url = args[1];
                }
                catch
                {
                }

                TlsManager.SetTlsVersion(args[2]);
                // A null proxy counts as a failure only when a proxy URL was supplied; with an
                // empty url a null proxy simply selects the constructor without a proxy.
                var proxy = CHelperMethods.BuildProxy(rootUpdateNode.InnerText, url, key);

                if (!string.IsNullOrEmpty(url) && (proxy == null))
                {
                    OutputError("Unable to obtain proxy settings");
                    return;
                }

                if (args.Length > 3)
                {
                    _suffix = args[3];
                }

                var appUpdater = (proxy == null)
                    ? new CAppUpdater(appName, appExePath, currentVersion, updateUrl, remoteTimeOutMilliseconds,
                        isUnifiedClientMode, _suffix)
                    : new CAppUpdater(appName, appExePath, currentVersion, updateUrl, remoteTimeOutMilliseconds, proxy,
                        isUnifiedClientMode, _suffix);
                NewMessage("starting the update");
                // The result's Failed, Version and UpdatesRemaining fields decide which flag files
                // are written below.
                var status = ((IAppUpdater)appUpdater).Update();
                // On failure the run-again and success flags are left as they are and only the
                // error flag is added.
                if (status.Failed)
                {
                    OutputError(status.FailureReason);
                    NotifyServiceOfError();
                    NewMessage("stopped calling after error");
                    return;
                }

                if (status.Version != null)
                {
                    // Write the new version number from the result to the file
                    NewMessage("Setting new version to: " + status.Version);
                    // Reloads the file from disk and changes only currentVersion, so every other
                    // setting is saved back as read.
                    infoDoc = new XmlDocument();
                    infoDoc.Load(infoPath);
                    infoDoc.SelectSingleNode("/updateInfo/currentVersion").InnerText = status.Version.ToString();
                    infoDoc.Save(infoPath);

                    // Overwrites, rather than appends, localVersion.txt with the same version
                    // string written to the XML.
                    var outputFile = new StreamWriter($@"{configPath}\localVersion.txt", false);
                    outputFile.WriteLine(status.Version.ToString());
                    outputFile.Flush();
                    outputFile.Close();
                }

                // True creates the run-again flag so the service invokes this program again; false
                // deletes it.
                if (status.UpdatesRemaining.Value) // check if there are any updates left to download
                {
                    NewMessage("calling again");
                    NotifyServiceToCallAgain();
                }
                else
                {
                    NewMessage("Stopping Calling");
                    NotifyServiceToStopCalling();
                }

                NewMessage("Finished");
                // Written last, after the run-again flag has been decided, so the success flag
                // appears only after a full pass.
                NotifyServiceOfSuccessfulRun();
            }
            catch (Exception exc)
            {
                // Catches anything thrown in Main, including logging failures rethrown by
                // NewMessage, and marks the run as failed.
                CLog.WriteError("General error:", exc);
                CLog.WriteDebug(exc.StackTrace);
                NotifyServiceOfError();
            }
        }

        /// <summary>
        /// The error flag is cleared only when the success flag is newly created; if it already
        /// exists, an existing error flag remains.
        /// </summary>
        private static void NotifyServiceOfSuccessfulRun()
        {
            var filePath = $@"{System.Windows.Forms.Application.StartupPath}\{SuccessFilename}";
            try
            {
                if (!File.Exists(filePath))
                {
                    File.Create(filePath).Dispose();
                    CleanUpErrorIfPresent();
                }
            }
            catch (Exception exc)
            {
                OutputError("Unable to create 'run again' Windows' service flag file, details: " + exc.Message);
            }
        }

        /// <summary>
        /// As with the success flag, the error flag is cleared only when the run-again flag did not
        /// already exist.
        /// </summary>
        private static void NotifyServiceToCallAgain()
        {
            var filePath = $@"{System.Windows.Forms.Application.StartupPath}\{Filename}";
            try
            {
                if (!File.Exists(filePath))
                {
                    File.Create(filePath).Dispose();
                    CleanUpErrorIfPresent();
                }
            }
            catch (Exception exc)
            {
                OutputError("Unable to create 'run again' Windows' service flag file, details: " + exc.Message);
            }
        }

        /// <summary>
        /// Adds the error flag without removing any other flag, so a run-again flag from an earlier
        /// pass stays in place.
        /// </summary>
        private static void NotifyServiceOfError()
        {
            var filePath = $@"{System.Windows.Forms.Application.StartupPath}\{ErrorFilename}";
            try
            {
                if (!File.Exists(filePath))
                {
                    File.Create(filePath).Dispose();
                }
            }
            catch (Exception exc)
            {
                OutputError("Unable to create 'Error in update' flag file, details: " + exc.Message);
            }
        }

        private static void CleanUpRunFlagIfPresent()
        {
            try
            {
                File.Delete($@"{System.Windows.Forms.Application.StartupPath}\{SuccessFilename}");
            }
            catch (Exception exc)
            {
                OutputError("Unable to delete 'Error in update' flag file, details: " + exc.Message);
            }
        }

        /// <summary>
        /// Called after the run-again or success flag is written, so a later successful pass
        /// removes the error left by a failed one.
        /// </summary>
        private static void CleanUpErrorIfPresent()
        {
            try
            {
                File.Delete($@"{System.Windows.Forms.Application.StartupPath}\{ErrorFilename}");
            }
            catch (Exception exc)
            {
                OutputError("Unable to delete 'Error in update' flag file, details: " + exc.Message);
            }
        }

        /// <summary>
        /// If deleting the run-again flag throws, the error flag clean-up that follows in the same
        /// try is skipped.
        /// </summary>
        private static void NotifyServiceToStopCalling()
        {
            try
            {
                File.Delete($@"{System.Windows.Forms.Application.StartupPath}\{Filename}");
                CleanUpErrorIfPresent();
            }
            catch (Exception exc)
            {
                OutputError("Unable to delete 'run again' Windows' service flag file, details: " + exc.Message);
            }
        }

        /// <summary>
        /// Only writes the message to the error log; callers decide whether to return, and no flag
        /// file is touched.
        /// </summary>
        private static void OutputError(string message)
        {
            var stayForErrors = ConfigurationManager.AppSettings["CONSOLE_STAY_FOR_ERRORS"];
            CLog.WriteError(message);
        }

        /// <summary>
        /// The catch rethrows, so a logging failure inside Main reaches its outer catch and
        /// produces the error flag.
        /// </summary>
        private static void NewMessage(string message)
        {
            try
            {
                CLog.WriteDebug(message);
            }
            catch
            {
                throw;
            }
        }
    }
}
