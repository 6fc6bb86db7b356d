using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

namespace Updater.Tests
{
    /// <summary>
    /// An install in a temporary folder: the launcher folder (the application the wrapper updates) with
    /// UpdaterProgramme\ holding the update wrapper as built, its config and application.information.
    /// Disposing it deletes the folder.
    /// </summary>
    internal sealed class Layout : IDisposable
    {
        public Layout()
        {
            Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "hup-" + Path.GetRandomFileName())).FullName;
            AppDir = Directory.CreateDirectory(Path.Combine(Root, "app")).FullName;
            UpdaterDir = Directory.CreateDirectory(Path.Combine(AppDir, "UpdaterProgramme")).FullName;
            Packages = Directory.CreateDirectory(Path.Combine(Root, "packages")).FullName;
            Port = FreePort();

            string bin = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string file in Directory.GetFiles(bin))
            {
                string name = Path.GetFileName(file);
                if (name.EndsWith(".dll") || name == WrapperExe)
                {
                    File.Copy(file, Path.Combine(UpdaterDir, name));
                }
            }

            File.Copy(Path.Combine(RepoRoot(), "Application_Update_Wrapper", "App.config"), Path.Combine(UpdaterDir, WrapperExe + ".config"));
        }

        public const string WrapperExe = "Application Update Wrapper.exe";

        public const string LauncherExe = "SecureClientInitialRun.exe";

        public string Root { get; }

        public string AppDir { get; }

        public string UpdaterDir { get; }

        public string Packages { get; }

        public int Port { get; }

        public string ServiceUrl => "http://127.0.0.1:" + Port + "/";

        public void WriteApplicationInformation(string currentVersion)
        {
            File.WriteAllText(Path.Combine(UpdaterDir, "application.information"),
                "<updateInfo><appExePath>" + AppDir + "</appExePath><appExe>SecureClient.exe</appExe>" +
                "<currentVersion>" + currentVersion + "</currentVersion><appName>SecureClient</appName>" +
                "<unifiedClientMode>0</unifiedClientMode><remoteUpdateUrl>" + ServiceUrl + "UpdateService.asmx</remoteUpdateUrl>" +
                "<remoteTimeOutMilliseconds>10000</remoteTimeOutMilliseconds></updateInfo>");
        }

        public string CurrentVersion()
        {
            var document = new XmlDocument();
            document.Load(Path.Combine(UpdaterDir, "application.information"));
            return document.SelectSingleNode("/updateInfo/currentVersion").InnerText;
        }

        /// <summary>
        /// Writes a file of an update package version folder served by the update service.
        /// </summary>
        public void AddPackageFile(string version, string relativePath, string content)
        {
            string path = Path.Combine(Packages, "SecureClient", version, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }

        /// <summary>
        /// Runs the wrapper as the splash does (from the launcher's folder) and waits for it.
        /// </summary>
        public int RunWrapper(params string[] arguments)
        {
            var builder = new StringBuilder("\"" + Path.Combine(UpdaterDir, WrapperExe) + "\"");
            foreach (string argument in arguments)
            {
                builder.Append(" \"").Append(argument).Append('"');
            }

            return RunMono(builder.ToString(), AppDir);
        }

        /// <summary>
        /// Puts the launcher as built beside the application (its exe and config, the secure client and the
        /// dlls, Updater.dll among them) and the updater's information file at 1.0, its connection check
        /// pointed at the update service stand-in.
        /// </summary>
        public void InstallLauncher()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string file in Directory.GetFiles(bin))
            {
                string name = Path.GetFileName(file);
                if (name.EndsWith(".dll") || name.EndsWith(".dll.config") || name.StartsWith("SecureClient"))
                {
                    File.Copy(file, Path.Combine(AppDir, name));
                }
            }

            Directory.CreateDirectory(Path.Combine(AppDir, "Images"));
            File.Copy(Path.Combine(bin, "Images", "progress.gif"), Path.Combine(AppDir, "Images", "progress.gif"));
            string config = Path.Combine(AppDir, LauncherExe + ".config");
            File.WriteAllText(config, File.ReadAllText(config).Replace("http://127.0.0.1:8731/", ServiceUrl));
            File.WriteAllText(Path.Combine(UpdaterDir, "data.txt"),
                "<Application><CurrentVersion>1.0</CurrentVersion><UpdateWebServiceURL>" + ServiceUrl +
                "UpdateService.asmx</UpdateWebServiceURL><WebServiceTimeout>10000</WebServiceTimeout></Application>");
        }

        /// <summary>
        /// Starts the launcher as a user does (from its folder) and waits for it.
        /// </summary>
        public int RunLauncher()
        {
            return RunMono("\"" + Path.Combine(AppDir, LauncherExe) + "\"", AppDir);
        }

        /// <summary>
        /// The command lines of the secure clients started from this install (mono's /proc entries), which
        /// are then stopped.
        /// </summary>
        public List<string> StopClients()
        {
            string client = Path.Combine(AppDir, "SecureClient.exe");
            var commandLines = new List<string>();
            foreach (Process process in Process.GetProcesses())
            {
                string commandLine;
                try
                {
                    commandLine = File.ReadAllText("/proc/" + process.Id + "/cmdline").TrimEnd('\0').Replace('\0', ' ');
                }
                catch (IOException)
                {
                    continue;
                }
                catch (UnauthorizedAccessException)
                {
                    continue;
                }

                if (commandLine.Contains(client))
                {
                    commandLines.Add(commandLine.Substring(commandLine.IndexOf(client)));
                    try
                    {
                        process.Kill();
                        process.WaitForExit(10000);
                    }
                    catch (InvalidOperationException)
                    {
                        // It ended by itself meanwhile.
                    }
                }
            }

            return commandLines;
        }

        public void Dispose()
        {
            StopClients();
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }

        public static int RunMono(string arguments, string workingDirectory)
        {
            using (Process process = StartMono(arguments, workingDirectory))
            {
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                    throw new TimeoutException("mono " + arguments);
                }

                return process.ExitCode;
            }
        }

        public static Process StartMono(string arguments, string workingDirectory)
        {
            // Output not redirected: a program the launcher starts would hold a redirected pipe open.
            var startInfo = new ProcessStartInfo("mono", arguments)
            {
                UseShellExecute = false,
                WorkingDirectory = workingDirectory
            };
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(startInfo);
        }

        public static string RepoRoot([CallerFilePath] string sourceFile = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(sourceFile), "..", ".."));
        }

        /// <summary>
        /// CLog writes its XML log as UTF-16 without a root element.
        /// </summary>
        public static string ReadLog(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path, Encoding.Unicode) : string.Empty;
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
