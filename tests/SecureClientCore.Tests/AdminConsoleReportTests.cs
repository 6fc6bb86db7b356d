using System;
using System.Globalization;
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
    /// The admin console's exam list (018's AdminConsoleExamsService over CLocalAdmin) and the data of its candidate
    /// report (CLocalAdmin.GetReports, which CAdminCommunications.GetPDFReportForExams hands to 019's PDF reports), on
    /// exams stored the way the download writes them: the row with the candidate and centre, and the server's structure
    /// whose assessment items carry the marks 007 reads. Uses the configured local database.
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

        // the slip's score line, grade and result as 019's style sheets read them
        private static string Result(XmlNode candidate)
        {
            return candidate.SelectSingleNode("score").InnerText + " / " + candidate.SelectSingleNode("outof").InnerText + " (" +
                candidate.SelectSingleNode("percentage").InnerText + "%) " + candidate.SelectSingleNode("grade").InnerText + " " + candidate.SelectSingleNode("passed").InnerText;
        }
    }
}
