using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using CefSharp;
using SecureClientCore.Utility;
using ZALNOLIA.Surpass.SecureClient.SurpassViewer;
using ZALNOLIA.Surpass.SecureClient.WebViewerWhiteList;
using Xunit;

namespace SecureClient.Tests
{
    /// <summary>The viewer opens only addresses on its white list (ViewerRequestHandler, WebViewerWhitelist).</summary>
    public class ViewerWhiteListTests
    {
        [Theory]
        [InlineData("127.0.0.1", true)]
        [InlineData("localhost", false)]
        public void The_viewer_opens_an_address_on_the_white_list_and_refuses_one_that_is_not(string host, bool onWhiteList)
        {
            // the white list as the program keeps it (VIEWER_WHITELIST_FILE_PATH): only 127.0.0.1 is listed
            string whiteListPath = new CConstants().VIEWER_WHITELIST_FILE_PATH;
            Directory.CreateDirectory(Path.GetDirectoryName(whiteListPath));
            new XDocument(new XElement("Whitelist", new XElement("Domain", new XAttribute("Value", "127.0.0.1")))).Save(whiteListPath);

            int port = FreePort();
            int served = 0;
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Prefixes.Add($"http://localhost:{port}/");
                listener.Start();
                var serving = new Thread(() =>
                {
                    try
                    {
                        while (listener.IsListening)
                        {
                            HttpListenerContext context = listener.GetContext();
                            Interlocked.Increment(ref served);
                            byte[] body = Encoding.UTF8.GetBytes("<html><head><title>Paper</title></head><body>Source paper</body></html>");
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
                }) { IsBackground = true };
                serving.Start();

                string url = $"http://{host}:{port}/paper.html";
                using (var program = new ProgramForms("-e -n=" + url))
                {
                    var viewer = Assert.IsType<SurpassViewerForm>(program.MainForm);
                    var browser = program.BrowserOf(viewer);
                    Assert.True(program.WaitForPage(browser));

                    if (onWhiteList)
                    {
                        Assert.Equal(url, browser.Address);
                        Assert.Equal(1, served);
                    }
                    else
                    {
                        Assert.EndsWith("app-assets/html/URLWhitelistBlock.html", browser.Address);
                        Assert.Equal(0, served);
                    }
                }

                listener.Stop();
            }
        }

        [Theory]
        [InlineData("file:///tmp/paper.html", true)]
        [InlineData("http://docs.example.org/paper", true)]
        [InlineData("https://www.docs.example.org/paper", true)]
        [InlineData("http://example.com/paper", false)]
        [InlineData("http://mydocs.example.org/paper", false)]
        public void A_listed_domain_admits_its_sub_domains_and_local_files_are_always_admitted(string url, bool admitted)
        {
            var whiteList = new WebViewerWhitelist(new XElement("Whitelist", new XElement("Domain", new XAttribute("Value", "docs.example.org"))));

            Assert.Equal(admitted, whiteList.CheckUrlOnWhitelist(url));
        }

        [Fact]
        public void A_new_window_link_to_an_address_not_on_the_white_list_is_refused()
        {
            string whiteListPath = new CConstants().VIEWER_WHITELIST_FILE_PATH;
            Directory.CreateDirectory(Path.GetDirectoryName(whiteListPath));
            new XDocument(new XElement("Whitelist", new XElement("Domain", new XAttribute("Value", "127.0.0.1")))).Save(whiteListPath);
            string page = Path.Combine(Path.GetTempPath(), "viewer-paper.html");
            File.WriteAllText(page, "<html><head><title>Paper</title></head><body>Source paper</body></html>");

            using (var program = new ProgramForms("-e -n=" + new Uri(page).AbsoluteUri))
            {
                var browser = program.BrowserOf(program.MainForm);
                Assert.True(program.WaitForPage(browser));

                // the engine hands a new-window link to the viewer's life span handler
                program.Ui.Invoke(() =>
                {
                    bool noJavascriptAccess = false;
                    browser.LifeSpanHandler.OnBeforePopup(browser, browser.GetBrowser(), null, "http://localhost:1/other.html", null,
                        WindowOpenDisposition.NewPopup, true, null, null, null, ref noJavascriptAccess, out IWebBrowser _);
                });

                Assert.True(program.Ui.WaitFor(() => browser.Address.EndsWith("app-assets/html/URLWhitelistBlock.html"), TimeSpan.FromSeconds(20)));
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
