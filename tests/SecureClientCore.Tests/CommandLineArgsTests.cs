using System;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Exceptions;
using Xunit;

namespace SecureClientCore.Tests
{
    /// <summary>
    /// The client's command line (CCommandLineArgsFactory.DecodeCommandLineParameters, as Program reads it): options are
    /// written name=value (case and the leading dash optional); value options keep their value, flags are set by being
    /// there, browser-only and native-only options are read only in their mode, and colours come in pairs.
    /// </summary>
    public class CommandLineArgsTests
    {
        [Fact]
        public void ValueOptionsKeepTheirValues()
        {
            var args = CCommandLineArgsFactory.DecodeCommandLineParameters(new[]
            {
                "Keycode=AB#12CD", "-s=fr", "-u=http://127.0.0.1:55518/", "n=http://127.0.0.1:55518/viewer",
                "-q=/usr/bin/vlc", "-y=1", "-z", "-x", "forecolor=#FFFFFF", "backcolor=Navy"
            });

            Assert.Equal("AB-12CD", args.KeyCode);
            Assert.Equal("fr", args.Language);
            Assert.Equal("http://127.0.0.1:55518/", args.LocalURL);
            Assert.Equal("http://127.0.0.1:55518/viewer", args.SurpassViewerURL);
            Assert.Equal("/usr/bin/vlc", args.ExternalVideoPlayer);
            Assert.Equal(DisplayAndPrint.Display, args.DisplayAndPrint);
            Assert.True(args.ByodEnabled);
            Assert.True(args.RestartOnExit);
            Assert.Equal(("#FFFFFF", "Navy"), (args.TextColor, args.BackgroundColor));
        }

        [Theory]
        [InlineData(new[] { "-t", "-b", "-c=XY", "-y=1" }, true, "XY", DisplayAndPrint.None)]
        [InlineData(new[] { "-b", "-c=XY", "-y=2" }, false, "", DisplayAndPrint.DisplayAndPrint)]
        public void BrowserAndNativeOptionsAreReadOnlyInTheirMode(string[] commandLine, bool flashMode, string suffix,
            DisplayAndPrint displayAndPrint)
        {
            var args = CCommandLineArgsFactory.DecodeCommandLineParameters(commandLine);

            Assert.Equal(flashMode, args.IsFlashMode);
            Assert.Equal(suffix, args.KeycodeSuffix);
            Assert.Equal(displayAndPrint, args.DisplayAndPrint);
        }

        [Fact]
        public void RestartOnExitNeedsBringYourOwnDevice()
        {
            Assert.False(CCommandLineArgsFactory.DecodeCommandLineParameters(new[] { "-x" }).RestartOnExit);
        }

        [Theory]
        [InlineData(typeof(CCoreConsoleArgsException), "forecolor=#FFFFFF")]
        [InlineData(typeof(CCoreConsoleArgsException), "forecolor=#FFFFFF", "backcolor=#12345")]
        [InlineData(typeof(IndexOutOfRangeException), "-y=9")]
        public void BadArgumentsAreRefused(Type error, params string[] commandLine)
        {
            Assert.Throws(error, () => CCommandLineArgsFactory.DecodeCommandLineParameters(commandLine));
        }

        [Fact]
        public void AValueWithAnEqualsSignIsKeptWhole()
        {
            var args = CCommandLineArgsFactory.DecodeCommandLineParameters(new[] { "-u=http://127.0.0.1:55518/?centre=1&lang=fr" });

            Assert.Equal("http://127.0.0.1:55518/?centre=1&lang=fr", args.LocalURL);
        }
    }
}
