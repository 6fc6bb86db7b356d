using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json.Linq;
using SecureClientCore.Data;
using SecureClientCore.Local;
using SecureClientCore.Utility;
using Surpass.Common.Encryption;
using Surpass.Common.Encryption.FenreLia;
using ZALNOLIA.Surpass.SecureClient;
using Xunit;
using Localization = SecureClient.Common.Localization.Localization;

namespace SecureClient.Tests
{
    /// <summary>
    /// The exam window's answers to the delivery page: the score report, the power state, and the local package server
    /// serving an HTML package item the page asked the content handler for.
    /// </summary>
    public class ExamWindowPageCallsTests
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        [Fact]
        public void The_pages_score_report_call_opens_the_report_window_on_the_address_given()
        {
            using (var server = new ExamServer.ExamServerHost("http://127.0.0.1:55518/", new ExamServer.ExamServerHost.Centre[0]))
            using (var program = new ProgramForms("-e -l=ABCD1234"))
            {
                server.Start();
                var browser = program.BrowserOf(program.MainForm);
                Assert.True(program.WaitForPage(browser));
                const string address = "http://127.0.0.1:55518/reports/style-profile.xml";

                var response = program.Evaluate(browser, "Communications.showStyleProfileReport(\"" + address + "\")");

                Assert.True(response.Success, response.Message);
                Assert.True(program.Ui.WaitFor(() => program.OpenForm<StyleProfileReportWebBrowserForm>() != null, TimeSpan.FromSeconds(10)));
                var report = program.OpenForm<StyleProfileReportWebBrowserForm>();
                Assert.Equal(address, program.Ui.Invoke(() => typeof(StyleProfileReportWebBrowserForm).GetField("_reportUrl", Private).GetValue(report)));
                program.Ui.Invoke(() => report.Close());
            }
        }

        [Fact]
        public void The_pdf_report_window_writes_its_page_with_the_pdf_it_was_given()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            File.WriteAllText(folder + "TextPdf.html", "<embed src=\"{0}\">");
            Directory.CreateDirectory(Path.Combine(folder, "PdfViewer"));
            using (var form = new SecureClentPdfReportWebBrowserForm("report.pdf", false))
            {
                form.ShowPdf();
            }

            Assert.Contains(Directory.GetFiles(Path.Combine(folder, "PdfViewer")), f => File.ReadAllText(f) == "<embed src=\"report.pdf\">");
        }

        [Fact]
        public void With_the_exam_server_stopped_the_score_report_shows_its_error_page_and_the_exam_window_goes_on()
        {
            using (var program = new ProgramForms("-e -l=ABCD1234"))
            {
                var browser = program.BrowserOf(program.MainForm);
                Assert.True(program.WaitForPage(browser));

                var response = program.Evaluate(browser, "Communications.showStyleProfileReport(\"http://127.0.0.1:55518/reports/style-profile.xml\")");

                Assert.True(response.Success, response.Message);
                // the code's box (its Ping finds no exam server), closed as the candidate would
                Form box = null;
                Assert.True(program.Ui.WaitFor(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm")) != null, TimeSpan.FromSeconds(20)));
                Assert.Equal(Localization.CommunicationError, program.Ui.Invoke(() => box.Text));
                program.Ui.Invoke(() => box.Close());
                // then the report window on its error page, and the exam window answers the page's next call
                Assert.True(program.Ui.WaitFor(() => program.OpenForm<StyleProfileReportWebBrowserForm>()?.Visible == true, TimeSpan.FromSeconds(10)));
                Assert.True(program.Evaluate(browser, "ApplicationCoreWrapper.getClientVersion()").Success);
                program.Ui.Invoke(() => program.OpenForm<StyleProfileReportWebBrowserForm>().Close());
            }
        }

        [Fact]
        public void The_page_reads_the_power_state_the_power_monitor_reads()
        {
            using (var program = new ProgramForms("-e -l=ABCD1234"))
            {
                var browser = program.BrowserOf(program.MainForm);
                Assert.True(program.WaitForPage(browser));

                var response = program.Evaluate(browser, "ApplicationCoreWrapper.getPowerInfoJson()");

                Assert.True(response.Success, response.Message);
                var power = JObject.Parse((string)response.Result);
                var machine = new SecureClientCore.SystemEventLogging.PowerStatus();
                Assert.Equal(machine.PowerLineStatus.ToString(), (string)power["powerLineStatus"]);
                Assert.Equal(machine.BatteryChargeStatus.ToString(), (string)power["batteryChargeStatus"]);
                Assert.Equal(machine.BatteryLifePercent, (float)power["batteryLifePercent"]);
            }
        }

        [Fact]
        public void An_HTML_package_item_the_page_asks_for_is_served_by_the_local_package_server()
        {
            using (var program = new ProgramForms("-e -l=ABCD1234"))
            {
                var browser = program.BrowserOf(program.MainForm);
                Assert.True(program.WaitForPage(browser));
                var localExam = (ILocalExam)typeof(SecureClientChromiumForm).GetField("_localExam", Private).GetValue(program.MainForm);
                string itemId = "3001P" + new Random().Next(100, 999);
                string keycode = StoreExamWithPackageItem(localExam, itemId);
                try
                {
                    // the page asks the content handler for the item's XML
                    string itemAddress = "http://127.0.0.1:8765/secureassess/getcontent.ashx?iid=" + itemId + "&iv=1&file=" + itemId + ".xml";
                    program.Ui.Invoke(() => browser.Load(itemAddress));
                    Assert.True(program.Ui.WaitFor(() => browser.Address == itemAddress && !browser.IsLoading, TimeSpan.FromSeconds(20)));

                    using (var client = new WebClient())
                    {
                        Assert.Equal("<p>package " + itemId + "</p>", client.DownloadString("http://localhost:8765/htmlpackage/" + itemId + "_1/index.htm"));
                        var missing = Assert.Throws<WebException>(() => client.DownloadString("http://localhost:8765/htmlpackage/" + itemId + "_2/index.htm"));
                        Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)missing.Response).StatusCode);
                    }
                }
                finally
                {
                    DataBaseQueries.GetInstance().DeleteExam(keycode);
                }
            }
        }

        /// <summary>
        /// An exam as the download leaves it, taken by the window's local exam: one advanced-encrypted item whose XML
        /// names a package item, with the package folder "(item id).zip" beside it.
        /// </summary>
        private static string StoreExamWithPackageItem(ILocalExam localExam, string itemId)
        {
            IData data = DataBaseQueries.GetInstance();
            string keycode = "PK" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();
            string itemXml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Content><PackageID>" + itemId + "</PackageID><C type=\"packageItem\" /></Content>";
            string structure = "<Exam><Itemsxml><Item ID=\"" + itemId + "\" Version=\"1\" ItemAttempted=\"0\" UserMark=\"0\" /></Itemsxml></Exam>";
            data.InsertExam(keycode, "<STUDENT/>", 0, "<Exam/>", "<Centre/>");
            data.InsertStructureXml(keycode, new Encryption().Encrypt(structure, new CConstantsFactory().GetConstants().Sync_Local_Data_EncryptionKey, true), string.Empty, 4711, DateTime.Today.AddDays(1));
            localExam.Keycode = keycode;
            localExam.MarkHtmlExam(keycode);

            // the keys the local exam reads the item with: its XML with the advanced key, its files with the item's key
            var advancedKey = ((IEncryptionConstants)localExam.GetType().GetField("m_encryptionConstants", Private).GetValue(localExam)).GetAdvancedEncryptionKey();
            data.StoreItem(itemId, 2, keycode.GetLastTwoChars(), new byte[0], true, null);
            var itemKey = new DpApiEncryption().ToInsecureString((SecureString)localExam.GetType().GetMethod("GetItemEncryptionKey", Private).Invoke(localExam, new object[] { itemId, 2 }));

            var package = new MemoryStream();
            using (var zip = new ZipOutputStream(package) { IsStreamOwner = false })
            {
                byte[] xml = AdvancedEncryption.Encrypt(Encoding.Unicode.GetBytes(itemXml), advancedKey, "package-test-xml");
                byte[] page = AdvancedEncryption.Encrypt(Encoding.UTF8.GetBytes("<p>package " + itemId + "</p>"), itemKey, "package-test-item");
                zip.PutNextEntry(new ZipEntry(itemId + ".xml"));
                zip.Write(xml, 0, xml.Length);
                zip.PutNextEntry(new ZipEntry(itemId + ".zip/index.htm"));
                zip.Write(page, 0, page.Length);
            }

            data.StoreItem(itemId, 1, keycode.GetLastTwoChars(), package.ToArray(), true, null);
            return keycode;
        }

        [Fact]
        public void The_local_package_server_serves_again_after_it_was_stopped()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            File.WriteAllText(Path.Combine(folder, "index.htm"), "<p>again</p>");
            var server = new ZALNOLIA.Surpass.SecureClient.LocalHttpServer.SimpleHttpServer(55521);
            server.RegisterPath("/htmlpackage/again/", folder);
            server.Start();
            server.Stop();
            try
            {
                server.Start();

                using (var client = new WebClient())
                {
                    Assert.Equal("<p>again</p>", client.DownloadString("http://localhost:55521/htmlpackage/again/index.htm"));
                }
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
