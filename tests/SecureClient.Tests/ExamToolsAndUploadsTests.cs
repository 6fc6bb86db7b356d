using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using Newtonsoft.Json;
using SecureClientCore.Local;
using ZALNOLIA.Surpass.SecureClient.ExternalTools;
using ZALNOLIA.Surpass.SecureClient.ExternalTools.WebBrowserControl;
using ZALNOLIA.Surpass.SecureClient.SplitScreen;
using Xunit;

namespace SecureClient.Tests
{
    /// <summary>
    /// The exam window as its delivery page uses it (the 1280-wide test screen, wider than the split-screen minimum):
    /// the page's tool calls (ApplicationCoreWrapper) reach the window's tools, a source material docks beside the
    /// delivery with its close button, and the candidate's uploads read back through getcontent.ashx.
    /// </summary>
    public class ExamToolsAndUploadsTests
    {
        private const string Server = "http://127.0.0.1:8765/";
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

        [Fact]
        public void The_pages_shared_tools_call_opens_the_named_tool_its_close_call_closes_it_and_an_unknown_tool_opens_nothing()
        {
            using (var program = new ProgramForms("-e -l=ABCD1234"))
            {
                var browser = OpenDelivery(program);
                // an exam in progress: the window logs its tool events under the exam's instance
                Field<ILocalExam>(program.MainForm, "_localExam").ExamInstanceId = 18;

                program.Evaluate(browser, Call("launchSharedToolsPopup", SourceMaterials(false), "NoSuchTool"));
                program.Evaluate(browser, Call("launchSharedToolsPopup", SourceMaterials(false), "ExternalToolsViewer"));
                Assert.True(program.Ui.WaitFor(() => ShownTools().Length == 1, Wait));

                program.Evaluate(browser, Call("closeSharedToolsPopup", false, true));
                Assert.True(program.Ui.WaitFor(() => ShownTools().Length == 0, Wait));
            }
        }

        [Fact]
        public void Split_screen_is_on_and_a_source_material_with_its_close_button_docks_beside_the_delivery_and_closes()
        {
            using (var program = new ProgramForms("-e -l=ABCD1234"))
            {
                var browser = OpenDelivery(program);
                Assert.Equal(true, program.Evaluate(browser, "ApplicationCoreWrapper.isSplitScreenEnabled()").Result);

                program.Evaluate(browser, Call("launchSharedToolsPopup", SourceMaterials(true), "ExternalToolsViewer"));
                Assert.True(program.Ui.WaitFor(() => ShownTools().Length == 1, Wait));
                var closeButton = program.Ui.Invoke(() =>
                {
                    Assert.NotNull(UserControlExtensions.FindFirstControlOfType(ShownTools()[0], typeof(SecureClientSplitScreenControl)));
                    return program.MainForm.Controls.Find("CloseButton", true).OfType<Button>().Single();
                });

                program.Ui.Invoke(() => closeButton.PerformClick());
                Assert.True(program.Ui.WaitFor(() => ShownTools().Length == 0, Wait));
            }
        }

        [Fact]
        public void Uploaded_documents_read_back_through_getcontent_and_an_unknown_document_is_refused()
        {
            using (var program = new ProgramForms("-e -l=ABCD1234"))
            {
                var browser = OpenDelivery(program);
                // items of their own: the test database keeps the uploads of earlier runs
                string itemA = "A" + Guid.NewGuid().ToString("N"), itemB = "B" + Guid.NewGuid().ToString("N");
                int first = Upload(browser, itemA, "answer18.txt", "My answer T18");
                int second = Upload(browser, itemB, "answer18.csv", "q,a\n1,yes18");

                Assert.Equal("My answer T18", Send(browser, GetContent(itemA, first, "answer18.txt")));
                Assert.Equal("q,a\n1,yes18", Send(browser, GetContent(itemB, second, "answer18.csv")));
                Assert.Null(Send(browser, GetContent(itemA, second + 1000, "missing18.txt")));
            }
        }

        [Fact]
        public void A_candidate_replacing_an_uploaded_document_keeps_its_id_and_reads_back_the_new_content()
        {
            using (var program = new ProgramForms("-e -l=ABCD1234"))
            {
                var browser = OpenDelivery(program);
                string item = "R" + Guid.NewGuid().ToString("N");
                int first = Upload(browser, item, "answer18.txt", "First answer T18");

                Assert.Equal(first, Upload(browser, item, "answer18.txt", "Second answer T18", first));
                Assert.Equal("Second answer T18", Send(browser, GetContent(item, first, "answer18.txt")));
            }
        }

        private static ChromiumWebBrowser OpenDelivery(ProgramForms program)
        {
            var browser = program.BrowserOf(program.MainForm);
            Assert.True(program.WaitForPage(browser));
            return browser;
        }

        /// <summary>The page's call of a window member, with its arguments as the page passes them.</summary>
        private static string Call(string method, params object[] arguments)
        {
            return "ApplicationCoreWrapper." + method + "(" + string.Join(", ", arguments.Select(JsonConvert.SerializeObject)) + ")";
        }

        /// <summary>The shared tools' data: a CSV source material (the tools viewer needs no fetch for it).</summary>
        private static string SourceMaterials(bool closeEnabled)
        {
            string csv = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data18.csv");
            File.WriteAllText(csv, "city,population\nAlpha18,1200\n");
            return "<pdfViewerData><autoLaunched>false</autoLaunched><autoLaunchContent>true</autoLaunchContent><searchEnabled>false</searchEnabled>"
                + "<localisation><languageCode>en</languageCode><aliasing/></localisation><files><file><name>Data T18</name>"
                + "<path>" + new Uri(csv).AbsoluteUri + "</path><toolName>data18.csv</toolName><order>0</order><selected>true</selected></file></files>"
                + "<sourceMaterialBrowserNavigationShown>false</sourceMaterialBrowserNavigationShown>"
                + "<isSourceMaterialCloseEnabled>" + (closeEnabled ? "true" : "false") + "</isSourceMaterialCloseEnabled></pdfViewerData>";
        }

        /// <summary>The source materials shown in any window (docked or in a popup); read on the UI thread.</summary>
        private static WebBrowserBasedExternalToolUserControl[] ShownTools()
        {
            return Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.Find("WebBrowserBasedExternalToolUserControl", true))
                .OfType<WebBrowserBasedExternalToolUserControl>().Where(c => c.Visible).ToArray();
        }

        private static int Upload(ChromiumWebBrowser browser, string itemId, string fileName, string content, int documentId = 0)
        {
            var request = new Request(Server + "candidateUpload.ashx?iid=" + itemId + "&examSessionId=18&documentId=" + documentId + "&file=" + fileName + "&maxFileSize=1", "POST")
            {
                PostData = new PostData()
            };
            request.PostData.Elements.Add(new PostDataElement { Bytes = Encoding.UTF8.GetBytes(content) });
            return int.Parse(System.Xml.Linq.XDocument.Parse(Send(browser, request)).Descendants("fileId").Single().Value);
        }

        private static Request GetContent(string itemId, int documentId, string fileName)
        {
            return new Request(Server + "getcontent.ashx?iid=" + itemId + "&examSessionId=18&documentId=" + documentId + "&file=" + fileName);
        }

        /// <summary>
        /// Sends a request of the page through the window's resource handlers as the browser engine does; answers the
        /// response's text, or null when the handler cancels the request.
        /// </summary>
        private static string Send(ChromiumWebBrowser browser, IRequest request)
        {
            bool disableDefaultHandling = false;
            IResourceHandler handler = browser.ResourceRequestHandlerFactory
                .GetResourceRequestHandler(browser, browser.GetBrowser(), null, request, false, false, null, ref disableDefaultHandling)
                .GetResourceHandler(browser, browser.GetBrowser(), null, request);
            using (var callback = new Callback())
            {
                handler.ProcessRequestAsync(request, callback);
                Assert.True(callback.Done.Wait(Wait));
                if (!callback.Continued)
                {
                    return null;
                }

                handler.GetResponseHeaders(new Response(), out _, out _);
                return new StreamReader(handler.GetResponseStream()).ReadToEnd();
            }
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private sealed class Callback : ICallback
        {
            public ManualResetEventSlim Done { get; } = new ManualResetEventSlim();

            public bool Continued { get; private set; }

            public bool IsDisposed { get; private set; }

            public void Continue()
            {
                Continued = true;
                Done.Set();
            }

            public void Cancel()
            {
                Done.Set();
            }

            public void Dispose()
            {
                IsDisposed = true;
            }
        }
    }
}
