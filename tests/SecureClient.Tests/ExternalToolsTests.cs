using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CefSharp;
using SecureClientCore.Enums;
using SecureClientCore.ExternalTools;
using SecureClientCore.ExternalTools.HtmlViewer;
using SecureClientCore.Logging;
using ZALNOLIA.Surpass.SecureClient.ExternalTools.WebBrowserControl;
using ZALNOLIA.Surpass.SecureClient.Utility;
using Xunit;

namespace SecureClient.Tests
{
    /// <summary>
    /// An HTML source material opens in a tool browser held to its white list (WebBrowserControlFactory,
    /// ChromiumBrowserWrapperControl, RestrictedBrowserRequestHandler): its own pages and the listed sites open,
    /// anything else is refused before a request is sent.
    /// </summary>
    public class ExternalToolsTests : IClassFixture<SharedUiThread>
    {
        private readonly SharedUiThread _ui;

        public ExternalToolsTests(SharedUiThread ui)
        {
            _ui = ui;
        }

        [Theory]
        [InlineData("http://127.0.0.1:{0}/material/page2.html", true)]
        [InlineData("http://localhost:{0}/linked.html", true)]
        [InlineData("http://127.0.0.1:{0}/elsewhere.html", false)]
        public void A_source_material_opens_its_own_pages_and_the_sites_it_lists_and_nothing_else(string addressFormat, bool opens)
        {
            int port = FreePort();
            var served = new ConcurrentQueue<string>();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Prefixes.Add($"http://localhost:{port}/");
                listener.Start();
                var serving = new Thread(() => Serve(listener, served)) { IsBackground = true };
                serving.Start();

                string home = $"http://127.0.0.1:{port}/material/";
                string address = string.Format(addressFormat, port);
                var settings = new ToolSettings(ToolType.DisplayMedia, "source-material")
                {
                    MediaType = ExternalToolMediaType.Html,
                    InitialAddress = new ToolAddress(home, "Source material"),
                    WhitelistUrls = new List<string> { $"http://localhost:{port}/" },
                    DockStyle = DockStyle.Fill
                };

                UiThread ui = _ui.Thread;
                var control = ui.Invoke(() =>
                {
                    var browserControl = (ChromiumBrowserWrapperControl)WebBrowserControlFactory.Instance.CreateBrowserControl(
                        settings, Logger.GetInstance(), null, null, null);
                    var window = new Form { Text = "Source material" };
                    window.Controls.Add(browserControl);
                    window.Show();
                    return browserControl;
                });
                Assert.True(ui.WaitFor(() => control.Address == home && !control.Browser.IsLoading && served.Contains("/material/"), TimeSpan.FromSeconds(20)));

                var done = new ManualResetEventSlim();
                control.Browser.FrameLoadEnd += (sender, e) => { if (e.Url == address) done.Set(); };
                control.Browser.LoadError += (sender, e) => { if (e.FailedUrl == address) done.Set(); };
                control.Navigate(new ToolAddress(address, "Source material"));

                Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
                Assert.Equal(opens, served.Contains(new Uri(address).AbsolutePath));
                Assert.Equal(opens ? address : home, ui.Invoke(() => control.Address));

                listener.Stop();
            }
        }

        [Fact]
        public void A_tool_call_that_failed_runs_again_when_the_page_repeats_it()
        {
            var toolCalls = new IdempotentCallsProxy<string>();
            int runs = 0;

            Assert.Throws<InvalidOperationException>(() => toolCalls.Call("<call><arg>toolCall</arg></call>", () => { runs++; throw new InvalidOperationException(); }));
            toolCalls.Call("<call><arg>toolCall</arg></call>", () => runs++);

            Assert.Equal(2, runs);
        }

        [Fact]
        public void A_pdf_the_candidate_picks_in_the_viewer_is_reported_as_a_pdf_selection_change()
        {
            var proxy = new HtmlViewerToolProxy("{}");
            var control = new ChromiumHandlersTests.Fake<IWebBrowserControl>().On("RegisterJsObject", args => null).On("add_AddressChanged", args => null);
            IWebBrowserExternalTool tool = new HtmlViewerTool(null, control.Object, new ToolSettings(ToolType.DisplayMedia, "viewer"), proxy);
            var reported = new List<string>();
            tool.ToolPdfFileSelectionChangedEvent += order => reported.Add("order " + order);
            tool.ExternalToolEvent += (id, data, type) => reported.Add(type + " " + data);

            proxy.SelectedPdfFileOrder(1);

            Assert.Equal(new[] { "order 1", "ToolPdfFileSelectionChanged 1" }, reported);
        }

        private static void Serve(HttpListener listener, ConcurrentQueue<string> served)
        {
            try
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = listener.GetContext();
                    served.Enqueue(context.Request.Url.AbsolutePath);
                    byte[] body = Encoding.UTF8.GetBytes("<html><head><title>Material</title></head><body>Material page</body></html>");
                    context.Response.ContentType = "text/html";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (HttpListenerException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
