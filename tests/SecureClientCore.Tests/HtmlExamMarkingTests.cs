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
    /// ones marked and the summary feedback grades, a branching section hands on the item the rules pick for the page's
    /// answer, sections submitted in turn are marked from the page's answers and keep their outcomes in the store, and a
    /// downloaded style profile is what the page's style-profile request reads. Uses the configured local database.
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
        internal static string Saved(string itemId, string response, int section = 1) =>
            "<Exam><Response><Section ID=\"" + section + "\" currentTimer=\"80\"><Item ID=\"" + itemId + "\"><Responses><Response/></Responses>" +
            "<ResponseXml>" + response + "</ResponseXml></Item></Section><ExamFeedBack />" +
            "<Exam><ResponseXml><Response><Item ID=\"" + itemId + "\" Version=\"1\" ItemAttempted=\"1\" ViewingTime=\"30\" UserMark=\"0\" Flagged=\"0\" Complete=\"1\" />" +
            "</Response></ResponseXml></Exam></Response></Exam>";

        // the page's answer to a multiple choice page (A is option 1, B option 2)
        internal static string Chose(string itemId, int option) =>
            "<Response id=\"" + itemId + "\"><s id=\"1\"><c id=\"1\" typ=\"10\"><i id=\"1\" ac=\"A\" sl=\"" + (option == 1 ? 1 : 0) + "\"/>" +
            "<i id=\"2\" ac=\"B\" sl=\"" + (option == 2 ? 1 : 0) + "\"/></c></s></Response>";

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
            try
            {
                using (var communications = Communications(LocalExamTests.LocalExam(data, keycode, 4714, encryptionConstants)))
                {
                    Assert.Contains("Set successful", communications.SetExamUserNavigationAndItemResponsesSync(Saved(right, Chose(right, 1))));
                    Assert.Contains("Set successful", communications.SetExamUserNavigationAndItemResponsesSync(Saved(wrong, Chose(wrong, 2))));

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

        [Theory]
        [InlineData(2, true, "0", "1", "50", "0", "Fail")]
        [InlineData(1, true, "0", "2", "100", "1", "Pass")]
        [InlineData(2, false, "9008", null, null, null, null)]
        public void SummaryFeedbackGradesTheAnswersThePageSaved(int secondOption, bool gradeBoundaries, string errorCode,
            string userMark, string userPercentage, string passValue, string grade)
        {
            IData data = LocalExamTests.Store();
            var encryptionConstants = new EncryptionConstants(data);
            string keycode = "HM" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();
            int project = new Random().Next(100000, 999999);
            string first = project + "P1", second = project + "P2";
            LocalExamTests.StoreItemPackage(data, encryptionConstants, keycode, first);
            LocalExamTests.StoreItemPackage(data, encryptionConstants, keycode, second);
            // the exam's marking as the server sends it: its items, pass mark 60 %, grade boundaries Fail below 60 %, Pass from 60 %
            string structure = "<Exam><Itemsxml><Section ID=\"1\" />" + string.Concat(new[] { first, second }.Select(id =>
                    "<Item ID=\"" + id + "\" Version=\"1\" Section=\"1\" UserMark=\"0\" />")) + "</Itemsxml>" +
                "<assessment name=\"Summary\" passMark=\"60\" passType=\"1\"><section id=\"1\" name=\"S1\" passLevelValue=\"0\" passLevelType=\"1\" itemsToMark=\"0\">" +
                string.Concat(new[] { first, second }.Select(id => "<item id=\"" + id + "\" name=\"n\" version=\"1\" type=\"1\" totalMark=\"1\" userMark=\"0\" markingType=\"0\"" +
                    " markingState=\"0\" userAttempted=\"0\" userCompleted=\"0\" viewingTime=\"0\" flagged=\"0\" />")) +
                "</section></assessment><passLevelValue>60</passLevelValue><passLevelType>1</passLevelType>" +
                (gradeBoundaries ? "<gradeBoundaryData><gradeBoundaries passLevelType=\"1\" adjustedGradeBoundaries=\"0\"><grade modifier=\"lt\" value=\"60\" description=\"Fail\" />" +
                    "<grade modifier=\"gt\" value=\"60\" description=\"Pass\" /></gradeBoundaries></gradeBoundaryData>" : "") + "</Exam>";
            data.InsertExam(keycode, "<STUDENT/>", 0, "<Exam/>", "<Centre/>");
            data.InsertStructureXml(keycode, new Encryption().Encrypt(structure, new CConstantsFactory().GetConstants().Sync_Local_Data_EncryptionKey, true), string.Empty, 4718, DateTime.Today.AddDays(1));
            try
            {
                using (var communications = Communications(LocalExamTests.LocalExam(data, keycode, 4718, encryptionConstants)))
                {
                    Assert.Contains("Set successful", communications.SetExamUserNavigationAndItemResponsesSync(Saved(first, Chose(first, 1))));
                    Assert.Contains("Set successful", communications.SetExamUserNavigationAndItemResponsesSync(Saved(second, Chose(second, secondOption))));

                    var full = XElement.Parse(communications.GetExamSummaryFeedbackResultForExamInstanceSync()).Element("full");

                    Assert.Equal(errorCode, (string)full.Attribute("errorCode"));
                    var exam = full.Element("exam");
                    Assert.Equal(new[] { userMark, userPercentage, passValue, grade },
                        new[] { "userMark", "userPercentage", "passValue", "grade" }.Select(name => (string)exam?.Attribute(name)));
                }
            }
            finally
            {
                data.DeleteExam(keycode);
            }
        }

        // section 1 is branching: Q1, then Q2 only if Q1 was answered A, then Q3; no answer is stored yet
        private const string BranchingExam =
            "<Exam><Itemsxml><Section ID=\"1\" /><Item ID=\"Q1\" Version=\"1\" Section=\"1\" /><Item ID=\"Q2\" Version=\"1\" Section=\"1\" />" +
            "<Item ID=\"Q3\" Version=\"1\" Section=\"1\" /></Itemsxml><assessmentDetails>" +
            "<AssessmentDetails><Section Id=\"1\" IsBranchingSection=\"true\" /><ExtendedXml><branching><xxl version=\"1.0\"><group name=\"S1\" sectionID=\"1\">" +
            "<presentation item=\"Q1\"/><presentation item=\"Q2\"><condition>getResponse(\"Q1\")=\"A\"</condition></presentation><presentation item=\"Q3\"/>" +
            "</group></xxl></branching></ExtendedXml></AssessmentDetails>" +
            "<assessment><section id=\"1\"><item id=\"Q1\" version=\"1\"/><item id=\"Q2\" version=\"1\"/><item id=\"Q3\" version=\"1\"/></section></assessment>" +
            "</assessmentDetails></Exam>";

        [Theory]
        [InlineData(1, "Q2")]
        [InlineData(2, "Q3")]
        public void NextItemRequestOfABranchingSectionNamesTheItemThePagesAnswerPicksAndThenTheSectionsEnd(int q1Option, string expectedItem)
        {
            IData data = LocalExamTests.Store();
            string keycode = LocalExamTests.StoreDownloadedExam(data, 4715, BranchingExam);
            try
            {
                using (var communications = Communications(LocalExamTests.LocalExam(data, keycode, 4715), questionPicker: new CQuestionPickerAdapterFactory()))
                {
                    Assert.Contains("Set successful", communications.SetExamUserNavigationAndItemResponsesSync(Saved("Q1", Chose("Q1", q1Option))));

                    // Q1 answered A: Q2 follows; answered B: Q3
                    var next = XElement.Parse(communications.GetNextQuestionSync(1, "Q1")).Descendants("questionItems").Single();
                    Assert.Equal("0", (string)next.Attribute("returnCode"));
                    Assert.Equal(new[] { expectedItem }, next.Elements("questionItem").Select(item => (string)item.Attribute("path")));

                    // after the last item, and in a section the exam doesn't have: no next item
                    foreach (var end in new[] { communications.GetNextQuestionSync(1, "Q3"), communications.GetNextQuestionSync(9, "Q1") })
                    {
                        var items = XElement.Parse(end).Descendants("questionItems").Single();
                        Assert.Equal("1", (string)items.Attribute("returnCode"));
                        Assert.Empty(items.Elements("questionItem"));
                    }
                }
            }
            finally
            {
                data.DeleteExam(keycode);
            }
        }

        [Fact]
        public void SectionsSubmittedInTurnAreMarkedFromThePagesAnswersAndKeepBothOutcomesInTheStore()
        {
            // cut-off 60 %: the page answers both items of section 1 right (2 of 2) and one of section 2 (1 of 2)
            int project = new Random().Next(100000, 999999);
            string[] first = { project + "P1", project + "P2" }, second = { project + "P3", project + "P4" };
            Func<int, string[], string> section = (id, items) =>
                "<section id=\"" + id + "\" upperValue=\"60\" lowerValue=\"60\" valueType=\"1\">" +
                string.Concat(items.Select(item => "<item id=\"" + item + "\" name=\"n\" type=\"1\" version=\"1\" totalMark=\"1\" userMark=\"0\"" +
                    " markingType=\"0\" markingState=\"0\" userAttempted=\"0\" userCompleted=\"0\" />")) + "</section>";
            string structure = "<Exam><Itemsxml><Section ID=\"1\" /><Section ID=\"2\" />" +
                string.Concat(first.Select(id => "<Item ID=\"" + id + "\" Version=\"1\" Section=\"1\" />")) +
                string.Concat(second.Select(id => "<Item ID=\"" + id + "\" Version=\"1\" Section=\"2\" />")) + "</Itemsxml>" +
                "<assessmentDetails><assessment>" + section(1, first) + section(2, second) + "</assessment></assessmentDetails></Exam>";
            IData data = LocalExamTests.Store();
            var encryptionConstants = new EncryptionConstants(data);
            string keycode = "HM" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();
            data.InsertExam(keycode, "<STUDENT/>", 0, "<Exam/>", "<Centre/>");
            data.InsertStructureXml(keycode, new Encryption().Encrypt(structure, new CConstantsFactory().GetConstants().Sync_Local_Data_EncryptionKey, true), string.Empty, 4716, DateTime.Today.AddDays(1));
            foreach (var id in first.Concat(second))
            {
                LocalExamTests.StoreItemPackage(data, encryptionConstants, keycode, id);
            }

            var server = new InterfaceFake<IAssessmentService>().On("SubmitSectionOutcome", args => "<Result>ok</Result>");
            var resolver = new InterfaceFake<IAssessmentServiceResolver>().On("GetDefault", args => server.Object);
            try
            {
                var exam = LocalExamTests.LocalExam(data, keycode, 4716, encryptionConstants);
                Assert.True(exam.SetUpTokenAndExamInstanceForThisExam(keycode, "candidate-token"));
                // the exam's item folder, which the exam's start sets (here MarkHtmlExam sets it, with nothing answered yet)
                exam.MarkHtmlExam(keycode);
                using (var communications = Communications(exam, resolver.Object))
                {
                    // A (right) to both items of section 1; B (wrong), then A to those of section 2
                    foreach (var answer in new[] { Tuple.Create(first[0], 1, 1), Tuple.Create(first[1], 1, 1), Tuple.Create(second[0], 2, 2), Tuple.Create(second[1], 2, 1) })
                    {
                        Assert.Contains("Set successful", communications.SetExamUserNavigationAndItemResponsesSync(Saved(answer.Item1, Chose(answer.Item1, answer.Item3), answer.Item2)));
                    }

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
                    // the key code's folder that holds the stored profile folder
                    Directory.Delete(AppDomain.CurrentDomain.BaseDirectory + constants.Style_Profiles_Path + @"\" + keycode.Substring(6), true);
                }
            }
        }

        [Fact]
        public void StyleProfileShortcutsOfTheStoredContentManifestAreRead()
        {
            LocalExamTests.Store();
            string folder = Path.Combine(Path.GetTempPath(), "sp" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "contentmanifest_ib.xml"),
                    "<xml><shortcuts><shortcut><key name=\"Alt\" /><key name=\"N\" /></shortcut></shortcuts></xml>");

                var manifest = new StyleProfileManifest("<manifest><profile><contentmanifest file=\"contentmanifest_ib.xml\" /></profile></manifest>", folder);

                Assert.Equal(new[] { (int)System.Windows.Forms.Keys.Menu, (int)System.Windows.Forms.Keys.N },
                    manifest.ContentManifest.ProfileShortcuts.Shortcuts.Single().Keys);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
