using System;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Exceptions;
using SecureClientCore.ExternalTools;
using SecureClientCore.Utility;
using ZALNOLIA.Surpass.SecureClient;
using Xunit;

namespace SecureClient.Tests
{
    /// <summary>The command line as Program.Main reads it: Arguments.SplitCommandLine, then CCommandLineArgsFactory.</summary>
    public class CommandLineTests
    {
        private static ICommandLineArgs Read(string commandLine)
        {
            return CCommandLineArgsFactory.DecodeCommandLineParameters(Arguments.SplitCommandLine(commandLine));
        }

        [Theory]
        [InlineData("-e -l=ABCD1234", "ABCD1234")]
        [InlineData("-e keycode=ABCD1234", "ABCD1234")]
        [InlineData("-e \"-l=AB CD12\"", "AB CD12")]
        [InlineData("-e -l=AB/CD?12", "AB-CD-12")]
        public void The_keycode_is_taken_from_the_command_line_in_either_form_and_sanitised(string commandLine, string keycode)
        {
            ICommandLineArgs args = Read(commandLine);

            Assert.True(args.ExecutedFromUpdater);
            Assert.Equal(keycode, args.KeyCode);
        }

        [Fact]
        public void The_launchers_switches_and_addresses_are_read()
        {
            ICommandLineArgs args = Read("-e -z -x -u=http://127.0.0.1:1/delivery -n=http://127.0.0.1:1/paper.pdf");

            Assert.True(args.ByodEnabled);
            Assert.True(args.RestartOnExit);
            Assert.Equal("http://127.0.0.1:1/delivery", args.LocalURL);
            Assert.Equal("http://127.0.0.1:1/paper.pdf", args.SurpassViewerURL);
        }

        [Fact]
        public void Restart_on_exit_is_for_BYOD_only()
        {
            Assert.False(Read("-e -x").RestartOnExit);
        }

        [Theory]
        [InlineData("-e -forecolor=#FFFFFF")]
        [InlineData("-e -backcolor=Black")]
        [InlineData("-e -forecolor=#GG0000 -backcolor=#000000")]
        [InlineData("-e -forecolor=White -backcolor=not-a-colour")]
        public void Colours_must_come_in_pairs_of_hex_or_named_colours(string commandLine)
        {
            Assert.Throws<CCoreConsoleArgsException>(() => Read(commandLine));
        }

        [Theory]
        [InlineData("a b", new[] { "a", "b" })]
        [InlineData("\"a b\" c", new[] { "a b", "c" })]
        [InlineData("\"-u=C:\\Exams\\\\\" -e", new[] { "-u=C:\\Exams\\", "-e" })]
        [InlineData("say \\\"hi\\\"", new[] { "say", "\"hi\"" })]
        public void The_command_line_is_split_as_Windows_splits_it(string commandLine, string[] expected)
        {
            Assert.Equal(expected, Arguments.SplitCommandLine(commandLine));
        }

        [Theory]
        [InlineData("-e -t -l=ABCD1234", false)]
        [InlineData("-e -t -h -l=ABCD1234", true)]
        public void The_hide_admin_console_switch_hides_the_admin_button_of_the_HTML_delivery(string commandLine, bool hidden)
        {
            using (var form = new DeliveryForm { CommandLineArgs = Read(commandLine) })
            {
                Assert.Equal(hidden, form.Open().Contains("&ShowAdminButton=False"));
            }
        }

        private sealed class DeliveryForm : SecureClientBaseWebForm
        {
            private string _address;

            public DeliveryForm() : base(false, null, null)
            {
            }

            public string Open()
            {
                RefreshBrowser();
                return _address;
            }

            public override void AttachOpenAttachmentEventHandler(EventHandler attachmentOpenEventHandler)
            {
            }

            public override void DetachOpenAttachmentEventHandler(EventHandler attachmentOpenEventHandler)
            {
            }

            protected override string GetBasePath() => "http://127.0.0.1:1/";

            protected override string GetLocalHTMLDeliveryPath() => "/delivery/";

            protected override void RefreshBrowserUrl(ToolAddress uri) => _address = uri.Address;
        }
    }
}
