using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using SecureClient.Common.Localization;
using Xunit;

namespace SecureClient.Tests
{
    /// <summary>The program started as a user would (mono SecureClient.exe ...) with the wrong command line.</summary>
    public class ProgramStartTests
    {
        [Fact]
        public void Without_arguments_the_program_shows_the_parameters_error()
        {
            Assert.Contains(Localization.LaunchError, TitlesShownBy(string.Empty));
        }

        [Fact]
        public void Not_started_by_the_launcher_the_program_shows_the_updater_bypassed_error()
        {
            string[] titles = TitlesShownBy("-l=ABCD1234");

            Assert.Contains(Localization.MultipleInstancesNotAllowed_Title, titles);
            Assert.DoesNotContain(Localization.LaunchError, titles);
        }

        /// <summary>Starts the program and returns the window titles it shows (waits for the first one), then ends it.</summary>
        private static string[] TitlesShownBy(string arguments)
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string exe = Path.Combine(baseDirectory, "SecureClient.exe");
            string[] before = XWindows.Titles().ToArray();

            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments)
            {
                UseShellExecute = false,
                WorkingDirectory = baseDirectory
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";

            using (Process program = Process.Start(start))
            {
                try
                {
                    DateTime end = DateTime.UtcNow.AddSeconds(60);
                    string[] shown = new string[0];
                    while (DateTime.UtcNow < end && !program.HasExited)
                    {
                        shown = XWindows.Titles().Where(t => !before.Contains(t)).ToArray();
                        if (shown.Length > 0)
                        {
                            Thread.Sleep(500);
                            return XWindows.Titles().Where(t => !before.Contains(t)).ToArray();
                        }

                        Thread.Sleep(200);
                    }

                    return shown;
                }
                finally
                {
                    if (!program.HasExited)
                    {
                        program.Kill();
                        program.WaitForExit(10000);
                    }
                }
            }
        }
    }
}
