using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Local;
using SecureClientCore.SystemEventLogging;
using ZALNOLIA.Surpass.SecureClient.Utility;
using Xunit;

namespace SecureClient.Tests
{
    /// <summary>
    /// The exam page's lockMode / unlockMode: locked, the exam window covers the screen above the others and the process
    /// invigilator ends watched processes (a console host); unlocked, the window is a normal one and they run again.
    /// </summary>
    public class LockDownModeTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "sc-lock-" + Guid.NewGuid().ToString("N"));

        public LockDownModeTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void LockMode_keeps_the_exam_window_on_top_and_ends_a_console_host_and_unlockMode_undoes_it()
        {
            using (var program = new ProgramForms("-e -l=ABCD1234"))
            {
                var browser = program.BrowserOf(program.MainForm);
                Assert.True(program.WaitForPage(browser));

                var locked = program.Evaluate(browser, "ApplicationCoreWrapper.lockMode()");
                Assert.True(locked.Success, locked.Message);
                Assert.True(program.Ui.WaitFor(() => program.MainForm.TopMost && program.MainForm.FormBorderStyle == FormBorderStyle.None, TimeSpan.FromSeconds(10)));
                using (Process consoleHost = StartConsoleHost())
                {
                    Assert.True(consoleHost.WaitForExit(20000), "the invigilator left the console host running");
                }

                var unlocked = program.Evaluate(browser, "ApplicationCoreWrapper.unlockMode()");
                Assert.True(unlocked.Success, unlocked.Message);
                Assert.True(program.Ui.WaitFor(() => !program.MainForm.TopMost && program.MainForm.FormBorderStyle == FormBorderStyle.Sizable, TimeSpan.FromSeconds(10)));
                using (Process consoleHost = StartConsoleHost())
                {
                    Assert.False(consoleHost.WaitForExit(8000), "the invigilator still ends processes after unlockMode");
                    consoleHost.Kill();
                }
            }
        }

        [Fact]
        public void The_system_monitor_set_up_again_after_a_stop_still_reports_a_session_switch()
        {
            var systemEvents = new SystemEventsStandIn();
            var monitor = new SecureClientSystemMonitor(systemEvents,
                new ChromiumHandlersTests.Fake<ICommandLineArgs>().On("get_ByodEnabled", args => false).Object,
                new ChromiumHandlersTests.Fake<ILocalExam>().On("get_Keycode", args => string.Empty).Object);
            int changes = 0;
            monitor.SessionStateChanged += (sender, e) => changes++;

            monitor.SetupSystemEventMonitor();
            monitor.StopSystemEventMonitor();
            monitor.SetupSystemEventMonitor();
            systemEvents.Switch();

            Assert.Equal(1, changes);
        }

        /// <summary>A copy of sleep named conhost, the Windows console host the invigilator watches for.</summary>
        private Process StartConsoleHost()
        {
            string path = Path.Combine(_folder, "conhost");
            if (!File.Exists(path))
            {
                File.Copy("/bin/sleep", path);
                Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            }
            return Process.Start(new ProcessStartInfo(path, "60") { UseShellExecute = false });
        }

        /// <summary>The host's session events, a session switch raised by the test.</summary>
        private sealed class SystemEventsStandIn : ISystemEventMonitor
        {
            public event EventHandler<SessionSwitchEventArgs> SessionSwitchEvent;
            public event EventHandler<SessionEndingEventArgs> SessionEndingEvent { add { } remove { } }
            public event EventHandler<SessionEndedEventArgs> SessionEndedEvent { add { } remove { } }
            public event EventHandler<PowerEventArgs> PowerEvent { add { } remove { } }
            public bool IsRunning { get; private set; }
            public void Start() => IsRunning = true;
            public void Stop() => IsRunning = false;
            public void Dispose() { }
            public void Switch() => SessionSwitchEvent?.Invoke(this, new SessionSwitchEventArgs(SessionSwitchReason.SessionLock));
        }
    }
}
