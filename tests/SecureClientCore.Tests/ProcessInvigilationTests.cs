using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ProcessInvigilation;
using SecureClient.Common.ProcessInvigilation;
using Xunit;

namespace SecureClientCore.Tests
{
    /// <summary>
    /// During an exam the process invigilator sweeps the running processes on a timer and kills
    /// browsers and console hosts (conhost).
    /// </summary>
    public class ProcessInvigilationTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "hcore2-inv-" + Guid.NewGuid().ToString("N"));

        public ProcessInvigilationTests()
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
        public void InvigilatorKillsAConsoleHostAndLeavesOtherProcessesRunning()
        {
            Process consoleHost = StartCopyOfSleep("conhost");
            Process other = StartCopyOfSleep("notes" + Guid.NewGuid().ToString("N").Substring(0, 6));
            var invigilator = new ProcessInvigilator(new ConfigProcessInvigilation { ProcessInvigilationEnabled = true, ProcessInvigilationDelay = 200 });

            try
            {
                Assert.True(invigilator.Start());
                Assert.True(invigilator.IsRunning);

                Assert.True(consoleHost.WaitForExit(10000));
                Thread.Sleep(1000);
                Assert.False(other.HasExited);

                Assert.True(invigilator.Stop());
                Assert.False(invigilator.IsRunning);
            }
            finally
            {
                foreach (var process in new[] { consoleHost, other }.Where(p => !p.HasExited))
                {
                    process.Kill();
                }
            }
        }

        [Fact]
        public void ASweepStillRunningWhenTheManagerFinishesKillsNothingMore()
        {
            // Timer ticks overlap on a busy machine: one tick finishes the manager while another is mid-sweep.
            Process other = StartCopyOfSleep("notes" + Guid.NewGuid().ToString("N").Substring(0, 6));
            var manager = new ProcessManager(200);
            try
            {
                manager.Stop();
                typeof(ProcessManager).GetMethod("CheckProcessIsBlackListed", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(manager, new object[] { Process.GetProcessById(other.Id) });

                Assert.False(other.WaitForExit(500));
            }
            finally
            {
                if (!other.HasExited)
                {
                    other.Kill();
                }
            }
        }

        [Fact]
        public void DisabledInvigilatorNeitherStartsNorStops()
        {
            var invigilator = new ProcessInvigilator(new ConfigProcessInvigilation { ProcessInvigilationEnabled = false, ProcessInvigilationDelay = 200 });

            Assert.False(invigilator.Start());
            Assert.False(invigilator.IsRunning);
            Assert.False(invigilator.Stop());
        }

        private Process StartCopyOfSleep(string name)
        {
            string path = Path.Combine(_folder, name);
            File.Copy("/bin/sleep", path);
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            return Process.Start(new ProcessStartInfo(path, "60") { UseShellExecute = false });
        }
    }
}
