using System.Linq;
using SecureClientCore.CommandLineArgs;
using SecureClientInitialRun;
using SecureClientInitialRun.CommandLineGenerator;
using Xunit;

namespace Updater.Tests
{
    /// <summary>
    /// The launcher's command line (CommandLineGenerator, as the splash builds it) read by the client's
    /// CCommandLineArgsFactory after the client splits its command line as Program.Main does.
    /// </summary>
    public class ClientCommandLineTests
    {
        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void TheClientReadsTheLaunchersCommandLine(bool connected, bool byod)
        {
            string commandLine = new CommandLineGenerator
            {
                RunMode = RunMode.Html,
                IsConnectedToServer = connected,
                IsByodEnabled = byod,
                IsOfficeSimulationEnabled = byod,
                DesktopName = "Desk 1",
                ExtraArguments = { "keycode=AB12CD" }
            }.ToString();

            var args = CCommandLineArgsFactory.DecodeCommandLineParameters(
                SecureClientCore.Utility.Arguments.SplitCommandLine("SecureClient.exe " + commandLine).Skip(1).ToArray());

            Assert.True(args.ExecutedFromUpdater);
            Assert.False(args.LoadInBrowser);
            Assert.Equal(connected, args.MasterConnection);
            Assert.Equal(byod, args.ByodEnabled);
            Assert.Equal(byod ? "Desk 1" : null, args.DesktopName);
            Assert.Equal(byod, args.OfficeSimulationEnabled);
            Assert.Null(args.SurpassViewerURL);
            Assert.Equal("AB12CD", args.KeyCode);
        }
    }
}
