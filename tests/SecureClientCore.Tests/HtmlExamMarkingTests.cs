using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SecureClientCore.AssessmentService;
using SecureClientCore.Data;
using SecureClientCore.Data.FileStorage;
using SecureClientCore.Local;
using SecureClientCore.StyleProfile;
using SecureClientCore.Utility;
using SecureClientCore.Web;
using Surpass.Common.Encryption;
using Surpass.Common.Encryption.FenreLia;
using Xunit;

namespace SecureClientCore.Tests
{
    /// <summary>
    /// A taken HTML exam as the page reaches the client through CCommunications: the answers the page saves are the
    /// ones marked, a branching section hands on the item the rules pick, sections submitted in turn keep what the store
    /// holds, and a downloaded style profile is what the page's style-profile request reads. Uses the configured local
    /// database.
    /// </summary>
    [Collection(LocalStoreCollection.Name)]
    public class HtmlExamMarkingTests
    {
        private static CCommunications Communications(CLocalExamHTML exam, IAssessmentServiceResolver resolver = null,
            IQuestionPickerAdapterFactory questionPicker = null) =>
            new CCommunications(new CConstantsFactory().GetConstants(), false, null, exam, null, new StandardEncryption(false), new ExamMarkerController(),
                questionPicker, null, new CommandLineArgs.CommandLineArgs(), null, new CommunicationsTests.OfflineConnection(), null, null, resolver,
                null, null, null, null);

        // the page's save of one item: its responses, and its attempted flag in the navigation
        private static string Saved(string itemId, string response) =>
            "<Exam><Response><Section ID=\"1\" currentTimer=\"80\"><Item ID=\"" + itemId + "\"><Responses><Response/></Responses>" +
            "<ResponseXml>" + response + "</ResponseXml></Item></Section><ExamFeedBack />" +
            "<Exam><ResponseXml><Response><Item ID=\"" + itemId + "\" Version=\"1\" ItemAttempted=\"1\" ViewingTime=\"30\" UserMark=\"0\" Flagged=\"0\" Complete=\"1\" />" +
            "</Response></ResponseXml></Exam></Response></Exam>";

        [Fact]
        public void TheAnswersThePageSavedAreMarkedAndAnItemNeverAttemptedIsSkipped()
        {
            IData data = LocalExamTests.Store();
            var encryptionConstants = new EncryptionConstants(data);
            string keycode = "HM" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();
            int project = new Random().Next(100000, 999999);
            string right = project + "P1", wrong = project + "P2", never = project + "P3";
            LocalExamTests.StoreItemPackage(data, encryptionConstants, keycode, right);
            LocalExamTests.StoreItemPackage(data, encryptionConstants, keycode, wrong);
            string structure = "<Exam><Itemsxml><Section ID=\"1\" />" + string.Concat(new[] { right, wrong, never }.Select(id =>
                "<Item ID=\"" + id + "\" Version=\"1\" Section=\"1\" UserMark=\"0\" />")) + "</Itemsxml></Exam>";
            data.InsertExam(keycode, "<STUDENT/>", 0, "<Exam/>", "<Centre/>");
            data.InsertStructureXml(keycode, new Encryption().Encrypt(structure, new CConstantsFactory().GetConstants().Sync_Local_Data_EncryptionKey, true), string.Empty, 4714, DateTime.Today.AddDays(1));
            Func<string, int, string> chose = (id, option) =>
                "<Response id=\"" + id + "\"><s id=\"1\"><c id=\"1\"><i id=\"1\" sl=\"" + (option == 1 ? 1 : 0) + "\"/><i id=\"2\" sl=\"" + (option == 2 ? 1 : 0) + "\"/></c></s></Response>";
            try
            {
                using (var communications = Communications(LocalExamTests.LocalExam(data, keycode, 4714, encryptionConstants)))
                {
                    Assert.Contains("Set successful", communications.SetExamUserNavigationAndItemResponsesSync(Saved(right, chose(right, 1))));
                    Assert.Contains("Set successful", communications.SetExamUserNavigationAndItemResponsesSync(Saved(wrong, chose(wrong, 2))));

                    // the page's result request marks the exam first
                    communications.GetExamSummaryFeedbackResultForExamInstanceSync();
                }

                var items = XDocument.Parse(data.GetDecryptedStructureXml(keycode)).Descendants("Item").ToDictionary(item => (string)item.Attribute("ID"), item => (decimal)item.Attribute("UserMark"));
                Assert.Equal(1m, items[right]);
                Assert.Equal(0m, items[wrong]);
                Assert.Equal(0m, items[never]);
            }
            finally
            {
                data.DeleteExam(keycode);
            }
        }

        [Fact]
        public void NextItemRequestOfABranchingSectionNamesThePickedItemAndThenTheSectionsEnd()
        {
            IData data = LocalExamTests.Store();
            string keycode = LocalExamTests.StoreDownloadedExam(data, 4715, string.Format(QuestionPickerFromCoreTests.BranchingStructure, 1, 0));
            try
            {
                using (var communications = Communications(LocalExamTests.LocalExam(data, keycode, 4715), questionPicker: new CQuestionPickerAdapterFactory()))
                {
                    // Q1 answered A: Q2 follows
                    var next = XElement.Parse(communications.GetNextQuestionSync(1, "Q1")).Descendants("questionItems").Single();
                    Assert.Equal("0", (string)next.Attribute("returnCode"));
                    Assert.Equal(new[] { "Q2" }, next.Elements("questionItem").Select(item => (string)item.Attribute("path")));

                    // after the last item: no next item
                    var end = XElement.Parse(communications.GetNextQuestionSync(1, "Q3")).Descendants("questionItems").Single();
                    Assert.Equal("1", (string)end.Attribute("returnCode"));
                    Assert.Empty(end.Elements("questionItem"));
                }
            }
            finally
            {
                data.DeleteExam(keycode);
            }
        }

        [Fact]
        public void SectionsSubmittedInTurnKeepBothOutcomesInTheStore()
        {
            // cut-off 60 %: section 1 scores 2 of 2, section 2 scores 1 of 2
            Func<int, string, string, string> section = (id, first, second) =>
                "<section id=\"" + id + "\" upperValue=\"60\" lowerValue=\"60\" valueType=\"1\">" +
                string.Concat(new[] { first, second }.Select((mark, i) => "<item id=\"" + id + "00P" + i + "\" name=\"n\" type=\"1\" version=\"1\" totalMark=\"1\" userMark=\"" + mark +
                    "\" markingType=\"0\" markingState=\"0\" userAttempted=\"1\" userCompleted=\"1\" />")) + "</section>";
            string structure = "<Exam><Itemsxml><Section ID=\"1\" /><Section ID=\"2\" />" +
                "<Item ID=\"100P0\" Version=\"1\" Section=\"1\" /><Item ID=\"100P1\" Version=\"1\" Section=\"1\" />" +
                "<Item ID=\"200P0\" Version=\"1\" Section=\"2\" /><Item ID=\"200P1\" Version=\"1\" Section=\"2\" /></Itemsxml>" +
                "<assessmentDetails><assessment>" + section(1, "1", "1") + section(2, "0", "1") + "</assessment></assessmentDetails></Exam>";
            IData data = LocalExamTests.Store();
            string keycode = LocalExamTests.StoreDownloadedExam(data, 4716, structure);
            var server = new InterfaceFake<IAssessmentService>().On("SubmitSectionOutcome", args => "<Result>ok</Result>");
            var resolver = new InterfaceFake<IAssessmentServiceResolver>().On("GetDefault", args => server.Object);
            try
            {
                var exam = LocalExamTests.LocalExam(data, keycode, 4716);
                Assert.True(exam.SetUpTokenAndExamInstanceForThisExam(keycode, "candidate-token"));
                using (var communications = Communications(exam, resolver.Object))
                {
                    Assert.EndsWith("Pass", communications.SubmitSectionSync("candidate-token", 4716, 1, "h"));
                    Assert.EndsWith("Fail", communications.SubmitSectionSync("candidate-token", 4716, 2, "h"));
                }

                var stored = XDocument.Parse(data.GetDecryptedStructureXml(keycode));
                Assert.Equal(new[] { "2", "0" }, stored.Descendants("Section").Select(s => (string)s.Attribute("sectionOutcome")));
            }
            finally
            {
                data.DeleteExam(keycode);
            }
        }

        [Fact]
        public void StyleProfileTheDownloadStoredIsWhatThePagesRequestReads()
        {
            IData data = LocalExamTests.Store();
            IConstants constants = new CConstantsFactory().GetConstants();
            string keycode = LocalExamTests.StoreDownloadedExam(data, 4717);
            var package = new MemoryStream();
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(package) { IsStreamOwner = false })
            {
                foreach (var file in new[]
                         {
                             Tuple.Create("contentmanifest.xml", "<stylemanifest><contentmanifest file=\"contentmanifest_ib.xml\" /></stylemanifest>"),
                             Tuple.Create("contentmanifest_ib.xml", "<cnt><fontsize>14</fontsize></cnt>"),
                             Tuple.Create("Manifest_StyleProfile.xml", "<cnt_mnft><c_itm_src_expln><sfl_stg flag=\"true\" /></c_itm_src_expln></cnt_mnft>")
                         })
                {
                    zip.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry(file.Item1));
                    var bytes = System.Text.Encoding.UTF8.GetBytes(file.Item2);
                    zip.Write(bytes, 0, bytes.Length);
                }
            }

            var server = new InterfaceFake<IAssessmentService>().On("DownloadStyleProfile", args =>
                new CWebServiceReturnOfStyleProfileDownload { Return = new StyleProfileDownload { ZipFileData = package.ToArray() } });
            var services = new InterfaceFake<IServiceFactory>().On("GetAssessmentService", args => server.Object);
            string stored = null;
            try
            {
                stored = new CStyleProfileController(services.Object, new Storage(), constants, Logging.Logger.GetInstance()).DownloadStyleProfile("candidate-token", keycode, 7, 1, 1);
                var exam = LocalExamTests.LocalExam(data, keycode, 4717);
                exam.SecureClientUISettings = new SecureClientUISettings(constants, new Analytics.MachineInformation());
                using (var communications = Communications(exam))
                {
                    string answer = null;
                    communications.ReturnData += returned => answer = returned;

                    communications.DownloadStyleProfileManifestXML(keycode, "h", 7);
                    Assert.Contains("<StyleProfileManifestSetting><![CDATA[<cnt_mnft><c_itm_src_expln><sfl_stg flag=\"true\">", answer);

                    // a profile never downloaded is refused
                    communications.DownloadStyleProfileManifestXML(keycode, "h", 99);
                    Assert.Contains("<Error><![CDATA[", answer);
                    Assert.Contains(((int)EErrorCodes.NoExamSpecifiedForLaunchException).ToString(), answer);
                }
            }
            finally
            {
                data.DeleteExam(keycode);
                if (stored != null)
                {
                    Directory.Delete(AppDomain.CurrentDomain.BaseDirectory + stored, true);
                }
            }
        }
    }
}
