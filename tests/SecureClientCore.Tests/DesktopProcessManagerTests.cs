using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autofac;
using Autofac.Core;
using Surpass.Common.DesktopManagement;
using Surpass.Common.DesktopManagement.ProcessStarter;
using Surpass.Common.Windows.UnmanagedDlls;
using Surpass.Common.Windows.UnmanagedDlls.Enums;
using Xunit;

namespace SecureClientCore.Tests
{
    /// <summary>
    /// Attachments and tools are started through the desktop process manager, which picks a process
    /// starter by runner type (Autofac keyed starters, as the client's bootstrapper registers them).
    /// </summary>
    public class DesktopProcessManagerTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "hcore2-dpm-" + Guid.NewGuid().ToString("N"));

        public DesktopProcessManagerTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(_folder, true);
            }
            catch (IOException)
            {
            }
        }

        [Fact]
        public void LaunchedProcessIsTrackedAndKilledWithTheOtherLaunchedProcesses()
        {
            string program = CopyOfSleep("attach" + Guid.NewGuid().ToString("N").Substring(0, 6));
            IDesktopProcessManager manager = BuildManager();
            var started = new List<MonitoredProcessEventArgs>();
            var stopped = new List<MonitoredProcessEventArgs>();
            manager.ProcessStarted += (sender, e) => started.Add(e);
            manager.ProcessStopped += (sender, e) => stopped.Add(e);

            IProcess process = manager.CreateProcess(program, "60", null);

            try
            {
                Assert.NotNull(process);
                Assert.False(process.HasExited);
                Assert.Equal(Path.GetFileName(program), process.ProcessName);
                Assert.Same(process, manager.GetLaunchedProcesses().Single());
                Assert.Equal(MonitoredProcessType.Monitored, started.Single().MonitoredProcessType);

                manager.KillLaunchedProcesses();

                Assert.Empty(manager.GetLaunchedProcesses());
                Assert.True(Process.GetProcessesByName(Path.GetFileName(program)).All(p => p.HasExited));
                Assert.Equal(process.ProcessName, stopped.Single().ProcessName);
            }
            finally
            {
                foreach (var leftOver in Process.GetProcessesByName(Path.GetFileName(program)))
                {
                    leftOver.Kill();
                }
            }
        }

        [Theory]
        [InlineData("WordDocumentEditorWithRecordingEnabled", "", RunnerType.WordDocumentEditorWithRecordingEnabled)]
        [InlineData("notepad", "docx", RunnerType.WordDocumentEditor)]
        [InlineData("notepad", "xlsx", RunnerType.ExcelDocumentEditor)]
        [InlineData("vlc", "mp4", RunnerType.SecondaryViewer)]
        [InlineData("", "", RunnerType.SecondaryViewer)]
        public void RunnerIsChosenByExecutableNameThenByDocumentExtension(string exeName, string extension, RunnerType expected)
        {
            Assert.Equal(expected, new RunnerTypeDetector().GetRunner(exeName, extension));
        }

        private static IDesktopProcessManager BuildManager()
        {
            var builder = new ContainerBuilder();
            builder.RegisterType<ProcessHelper>().As<IProcessHelper>().SingleInstance();
            builder.RegisterType<RunnerTypeDetector>().As<RunnerTypeDetector>().SingleInstance();
            builder.RegisterType<ProcessStarterBase>()
                .Keyed<IProcessStarterBase>(RunnerType.SecondaryViewer)
                .WithParameters(new Parameter[]
                {
                    new TypedParameter(typeof(IKernel32), new HostKernel32()),
                    new TypedParameter(typeof(IUser32), null),
                    new TypedParameter(typeof(SecureClient.Common.IHelperMethodsCommon), null),
                    new TypedParameter(typeof(SecureClient.Common.ILogger), null),
                    new NamedParameter("desktopName", null)
                })
                .SingleInstance();
            builder.RegisterType<DesktopProcessManager>().As<IDesktopProcessManager>()
                .WithParameter("byodMonitoringIntervalSeconds", 0)
                .SingleInstance();
            return builder.Build().Resolve<IDesktopProcessManager>();
        }

        private string CopyOfSleep(string name)
        {
            string path = Path.Combine(_folder, name);
            File.Copy("/bin/sleep", path);
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            return path;
        }

        /// <summary>
        /// The host's kernel32 for this test: CreateProcess starts the program through System.Diagnostics
        /// (Windows' kernel32 is not there under Mono) and reports its id as CreateProcess does.
        /// </summary>
        private sealed class HostKernel32 : IKernel32
        {
            public bool CreateProcess(string lpApplicationName, string lpCommandLine, IntPtr lpProcessAttributes, IntPtr lpThreadAttributes,
                bool bInheritHandles, int dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory,
                ref STARTUPINFO lpStartupInfo, ref PROCESS_INFORMATION lpProcessInformation)
            {
                string arguments = lpCommandLine.Substring(lpApplicationName.Length + 2).Trim();
                var process = Process.Start(new ProcessStartInfo(lpApplicationName, arguments) { UseShellExecute = false });
                lpProcessInformation.DwProcessId = process.Id;
                return true;
            }

            public uint GetCurrentThreadId() => throw new NotSupportedException();

            public bool CloseHandle(IntPtr handle) => throw new NotSupportedException();

            public NTStatus NtQueryObject(IntPtr objectHandle, ObjectInformationClass informationClass, IntPtr informationPtr, int informationLength, out int returnLength)
                => throw new NotSupportedException();
        }
    }
}
