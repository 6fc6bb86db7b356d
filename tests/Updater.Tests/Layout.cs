using System;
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
    /// </summary>
    internal sealed class Layout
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

            File.Copy(Path.Combine(RepoRoot(), "010_ApplicationUpdateWrapper", "App.config"), Path.Combine(UpdaterDir, WrapperExe + ".config"));
        }

        public const string WrapperExe = "Application Update Wrapper.exe";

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

        public static int RunMono(string arguments, string workingDirectory)
        {
            var startInfo = new ProcessStartInfo("mono", arguments)
            {
                UseShellExecute = false,
                WorkingDirectory = workingDirectory,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(startInfo))
            {
                process.StandardOutput.ReadToEnd();
                process.StandardError.ReadToEnd();
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                    throw new TimeoutException("mono " + arguments);
                }

                return process.ExitCode;
            }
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
