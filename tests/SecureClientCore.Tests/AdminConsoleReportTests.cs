using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using SecureClient.AdminConsole.Models;
using SecureClient.AdminConsole.Services;
using SecureClientCore.Data;
using SecureClientCore.Local;
using SecureClientCore.Utility;
using Surpass.Common.Encryption.FenreLia;
using Surpass.Common.Windows.UnmanagedDlls;
using Xunit;

namespace SecureClientCore.Tests
{
    /// <summary>
    /// The admin console's exam list (018's AdminConsoleExamsService over CLocalAdmin), the data of its candidate
    /// report (CLocalAdmin.GetReports, which CAdminCommunications.GetPDFReportForExams hands to 019's PDF reports) and
    /// the report itself, on exams stored the way the download writes them: the row with the candidate and centre, and
    /// the server's structure whose assessment items carry the marks 007 reads. Uses the configured local database.
    /// </summary>
    [Collection(LocalStoreCollection.Name)]
    public class AdminConsoleReportTests
    {
        private static string StoreExam(IData data, string firstName, string itemMarks)
        {
            string keycode = "AR" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();
            // the delivery's items and the assessment's items with their marks, pass mark 60 %, Fail below 60 %, Pass from 60 %
            string structure = "<Exam><Itemsxml><Section ID=\"1\" />" + string.Concat(itemMarks.Split(',').Select((mark, i) =>
                "<Item ID=\"1P" + i + "\" Version=\"1\" Section=\"1\" ItemAttempted=\"1\" UserMark=\"" + mark + "\" />")) + "</Itemsxml>" +
                "<assessment passMark=\"60\" passType=\"1\"><section id=\"1\" name=\"Section1\" passLevelValue=\"0\" passLevelType=\"1\" itemsToMark=\"0\">" +
                string.Concat(itemMarks.Split(',').Select((mark, i) => "<item id=\"1P" + i + "\" name=\"Q" + i + "\" version=\"1\" totalMark=\"1\" userMark=\"" + mark +
                "\" markingType=\"0\" userAttempted=\"1\" viewingTime=\"30\" />")) + "</section></assessment><gradeBoundaryData><gradeBoundaries passLevelType=\"1\"" +
                " adjustedGradeBoundaries=\"0\"><grade modifier=\"lt\" value=\"60\" description=\"Fail\" /><grade modifier=\"gt\" value=\"60\" description=\"Pass\" />" +
                "</gradeBoundaries></gradeBoundaryData></Exam>";
            data.InsertExam(keycode, "<candidate><reference>R-" + firstName + "</reference><firstname>" + firstName + "</firstname><lastname>Archer</lastname>" +
                "<dateofbirth>2000-01-01</dateofbirth><gender>F</gender></candidate>", 0, "<Exam/>", "<centre><name>Northgate</name><reference>NG1</reference></centre>");
            data.InsertStructureXml(keycode, new Encryption().Encrypt(structure, new CConstantsFactory().GetConstants().Sync_Local_Data_EncryptionKey, true),
                "1234", 8001, DateTime.Today.AddDays(3));
            data.SetExamState(keycode, (int)EExamStates.Exam_Submitted);
            data.SetCompletionDate(keycode, DateTime.Today);
            return keycode;
        }

        private static CLocalAdmin LocalAdmin(IData data)
        {
            return new CLocalAdmin(new ExamMarkerController(), new CHelperMethods(new UnmanagedDllFactory()), data);
        }

        [Fact]
        public void ExamListNamesTheStoredExamsInTheClientsCulture()
        {
            IData data = LocalExamTests.Store();
            string keycode = StoreExam(data, "Ann", "1");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // the client's culture unless -s=en is given
                Thread.CurrentThread.CurrentCulture = new CultureInfo("ar");
                var exams = new AdminConsoleExamsService(LocalAdmin(data), null, null, null, null, null).GetAllExams();

                ExamDto exam = exams.Single(e => e.Keycode == keycode);
                Assert.Equal(EExamStates.Exam_Submitted, exam.State);
                Assert.Equal("1234", exam.Pin);
                Assert.Equal(DateTime.Today.AddDays(3).ToString("dd/MM/yyyy"), exam.EndDate);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                data.DeleteExam(keycode);
            }
        }

        [Fact]
        public void ReportDataGivesEachCandidateTheMarkGradeAndResultMarkingGives()
        {
            IData data = LocalExamTests.Store();
            string ann = StoreExam(data, "Ann", "1,0.5,0,1");
            string bob = StoreExam(data, "Bob", "0,0");
            try
            {
                var report = new XmlDocument();
                report.LoadXml(LocalAdmin(data).GetReports(new[] { ann, bob }));

                XmlNode annResult = report.SelectSingleNode("lockdown/reportdata/candidate[keycode='" + ann + "']");
                Assert.Equal("Ann Archer R-Ann Northgate", annResult.SelectSingleNode("firstname").InnerText + " " + annResult.SelectSingleNode("lastname").InnerText + " " +
                    annResult.SelectSingleNode("candidateref").InnerText + " " + annResult.SelectSingleNode("centrename").InnerText);
                // 2.5 of 4 marks, which 007 rounds to the configured places (none)
                Assert.Equal("3 / 4 (63%) Pass 1", Result(annResult));
                Assert.Equal("0 / 2 (0%) Fail 0", Result(report.SelectSingleNode("lockdown/reportdata/candidate[keycode='" + bob + "']")));
                // the exam breakdown's count of the reports each item was marked in
                Assert.Equal("2", report.SelectSingleNode("lockdown/aggregation/items/item[@id='1P0']/@marked").Value);

                // an exam the store does not hold is refused, as the console is told
                var unknown = Assert.Throws<CCoreException>(() => LocalAdmin(data).GetReports(new[] { "NOSUCHKEYCODE99" }));
                Assert.Equal((int)EErrorCodes.UnderlyingServiceError, unknown.ErrorCode);
            }
            finally
            {
                data.DeleteExam(ann);
                data.DeleteExam(bob);
            }
        }

        [Fact]
        public void CandidateReportOfExamsTakenThroughThePageWritesEachCandidatesSlipAndNoneForAnUnknownKeycode()
        {
            IData data = LocalExamTests.Store();
            string ann = StoreExam(data, "Ann", "0,0"), bob = StoreExam(data, "Bob", "0,0");
            // the delivery's aliasing in the folder above the delivery, as in the program's folder
            string delivery = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "SRC", "Shared")).Parent.Parent.FullName;
            File.WriteAllText(Path.Combine(delivery, "SRC", "aliasing_definition_file.xml"),
                "<aliasing><client title=\"Acme\"/><languages><language name=\"en\" used=\"1\" def=\"1\">English</language></languages></aliasing>");
            File.WriteAllText(Path.Combine(delivery, "SRC", "Shared", ".xml"), "<aliasing><keywords/><messages/></aliasing>");
            string deliveryPath = delivery.Replace('/', '\\') + "\\ClientApp/delivery";
            try
            {
                ClientConsole console = ClientConsole.Create();
                // both items answered through the page's save: the first right, the second right (Ann) or wrong (Bob)
                console.Take(ann, 1);
                console.Take(bob, 2);
                string[] before = console.Pdfs();

                Assert.ThrowsAny<Exception>(() => console.Report(new[] { "NOSUCHKEYCODE99" }, deliveryPath));
                Assert.Equal(before, console.Pdfs());

                console.Report(new[] { ann, bob }, deliveryPath);
                string text = string.Concat(console.Pdfs().Except(before).Select(PdfText));
                Assert.Contains("Candidate: Ann Archer", text);
                Assert.Contains("Candidate: Bob Archer", text);
            }
            finally
            {
                data.DeleteExam(ann);
                data.DeleteExam(bob);
                Directory.Delete(delivery, true);
            }
        }

        private static string PdfText(string file)
        {
            using (Process pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "\"" + file + "\" -") { RedirectStandardOutput = true, UseShellExecute = false }))
            {
                return pdftotext.StandardOutput.ReadToEnd();
            }
        }

        /// <summary>
        /// The console's exam service joined as the client joins it (the exam window's local exam, CAdminCommunications), in
        /// an application domain set up like the client's: the report joins its folders (sitting, assets) straight onto
        /// the base directory, which ends with a separator for the exe and not in the test host.
        /// </summary>
        public sealed class ClientConsole : MarshalByRefObject
        {
            // the window's own exam, none of the reported ones
            private const string WindowKeycode = "WINDOWEXAM00ZZ";
            private IData _data;
            private EncryptionConstants _encryptionConstants;
            private CLocalExamHTML _localExam;
            private AdminConsoleExamsService _service;

            public static ClientConsole Create()
            {
                var setup = new AppDomainSetup
                {
                    ApplicationBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + Path.DirectorySeparatorChar,
                    ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile
                };
                AppDomain domain = AppDomain.CreateDomain("client", null, setup);
                var console = (ClientConsole)domain.CreateInstanceAndUnwrap(typeof(ClientConsole).Assembly.FullName, typeof(ClientConsole).FullName);
                console.Open();
                return console;
            }

            public override object InitializeLifetimeService() => null;

            /// <summary>The page's save of both items of the exam through the window's local exam, the option chosen for the second.</summary>
            public void Take(string keycode, int secondOption)
            {
                LocalExamTests.StoreItemPackage(_data, _encryptionConstants, keycode, "1P0");
                LocalExamTests.StoreItemPackage(_data, _encryptionConstants, keycode, "1P1");
                _localExam.Keycode = keycode;
                _localExam.SetExamUserNavigationAndItemResponses(HtmlExamMarkingTests.Saved("1P0", HtmlExamMarkingTests.Chose("1P0", 1)), string.Empty);
                _localExam.SetExamUserNavigationAndItemResponses(HtmlExamMarkingTests.Saved("1P1", HtmlExamMarkingTests.Chose("1P1", secondOption)), string.Empty);
                _localExam.Keycode = WindowKeycode;
            }

            public void Report(string[] keycodes, string deliveryPath) =>
                _service.GenerateCandidateReport(new ReportSettings { Keycodes = keycodes, ShowSummary = true, ShowResultsSlips = true }, deliveryPath);

            public string[] Pdfs()
            {
                string sitting = AppDomain.CurrentDomain.BaseDirectory + "sitting";
                return Directory.Exists(sitting) ? Directory.GetFiles(sitting, "*.pdf") : new string[0];
            }

            private void Open()
            {
                _data = LocalExamTests.Store();
                _encryptionConstants = new EncryptionConstants(_data);
                _localExam = LocalExamTests.LocalExam(_data, WindowKeycode, 4716, _encryptionConstants);
                _service = new AdminConsoleExamsService(LocalAdmin(_data), new CAdminCommunications(null, null, null, null), null, null, _localExam, null);
            }
        }

        // the slip's score line, grade and result as 019's style sheets read them
        private static string Result(XmlNode candidate)
        {
            return candidate.SelectSingleNode("score").InnerText + " / " + candidate.SelectSingleNode("outof").InnerText + " (" +
                candidate.SelectSingleNode("percentage").InnerText + "%) " + candidate.SelectSingleNode("grade").InnerText + " " + candidate.SelectSingleNode("passed").InnerText;
        }
    }
}
