using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using ZALNOLIA.Surpass.SecureClient;
using Xunit;

namespace SecureClient.Tests
{
    /// <summary>
    /// The exam window's browser answers the delivery page's content requests (getcontent.ashx) through the
    /// client's own handlers (SecureClientResourceHandlerFactory, AshxGetContentRequestHandler), not the network.
    /// </summary>
    public class ChromiumHandlersTests
    {
        // nothing listens there: only the client's handlers can answer
        private const string DeliveryServer = "http://127.0.0.1:1/delivery/";

        [Fact]
        public void The_exam_window_answers_a_style_profile_request_from_the_clients_style_profile_folder()
        {
            const string css = "body { color: #123456; }";
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StyleProfiles", "abc", "7");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "style.css"), css);

            using (var program = new ProgramForms("-e -l=ABCD1234"))
            {
                var browser = program.BrowserOf(Assert.IsType<SecureClientChromiumForm>(program.MainForm));
                Assert.True(program.WaitForPage(browser));

                var page = Open(program, browser, DeliveryServer + "getcontent.ashx?sid=7&suffix=abc&file=style.css");

                Assert.Equal(CefErrorCode.None, page.Error);
                Assert.Equal(200, page.Status);
                Assert.Contains(css, page.Text);
            }
        }

        [Theory]
        [InlineData("sid=7&suffix=abc&file=..%5C..%5C..%5Csecret.css")]
        [InlineData("sid=..&suffix=.&file=secret.css")]
        public void A_style_profile_request_leading_out_of_the_style_profile_folder_gets_nothing(string query)
        {
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StyleProfiles"));
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "secret.css"), "secret-content");

            using (var program = new ProgramForms("-e -l=ABCD1234"))
            {
                var browser = program.BrowserOf(Assert.IsType<SecureClientChromiumForm>(program.MainForm));
                Assert.True(program.WaitForPage(browser));

                var page = Open(program, browser, DeliveryServer + "getcontent.ashx?" + query);

                Assert.DoesNotContain("secret-content", page.Text);
            }
        }

        /// <summary>Loads an address in the browser and waits for its end (loaded or failed); returns what the window shows.</summary>
        private static (int Status, CefErrorCode Error, string Text) Open(ProgramForms program, ChromiumWebBrowser browser, string url)
        {
            var done = new ManualResetEventSlim();
            int status = 0;
            CefErrorCode error = CefErrorCode.None;
            EventHandler<FrameLoadEndEventArgs> loaded = (sender, e) =>
            {
                if (e.Url == url) { status = e.HttpStatusCode; done.Set(); }
            };
            EventHandler<LoadErrorEventArgs> failed = (sender, e) =>
            {
                if (e.FailedUrl == url) { error = e.ErrorCode; done.Set(); }
            };

            browser.FrameLoadEnd += loaded;
            browser.LoadError += failed;
            try
            {
                program.Ui.Invoke(() => browser.Load(url));
                Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "no answer for " + url);
            }
            finally
            {
                browser.FrameLoadEnd -= loaded;
                browser.LoadError -= failed;
            }

            string text = program.Ui.Invoke(() => string.Join(Environment.NewLine, browser.Controls.OfType<TextBox>().Select(t => t.Text)));
            return (status, error, text);
        }
    }
}
