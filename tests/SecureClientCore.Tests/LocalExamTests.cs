using System;
using System.Data;
using System.Linq;
using System.Xml;
using SecureClientCore.Attachments;
using SecureClientCore.Data;
using SecureClientCore.Local;
using SecureClientCore.Local.Storages;
using SecureClientCore.Sync.JobRunner.Jobs;
using SecureClientCore.Utility;
using SecureClientCore.Utility.ExecutionWithRetries;
using Surpass.Common.DesktopManagement;
using Surpass.Common.DesktopManagement.ProcessStarter;
using Surpass.Common.Encryption.FenreLia;
using Surpass.Common.Windows.UnmanagedDlls;
using Xunit;

namespace SecureClientCore.Tests
{
    /// <summary>
    /// The local exam store as the local exam classes use it: an exam downloaded into the local database (its structure
    /// encrypted with the local data password) is listed by the admin, takes the candidate's responses, and once the
    /// candidate finishes it is held for the upload job. Uses the configured local database.
    /// </summary>
    [Collection(LocalStoreCollection.Name)]
    public class LocalExamTests
    {
        private const string Structure =
            "<Exam><Itemsxml>" +
            "<Section ID=\"1\" />" +
            "<Item ID=\"3001P1\" Version=\"2\" Section=\"1\" ItemAttempted=\"0\" UserMark=\"0\" />" +
            "<Item ID=\"3001P2\" Version=\"1\" Section=\"1\" ItemAttempted=\"0\" UserMark=\"0\" />" +
            "</Itemsxml></Exam>";

        internal static IData Store()
        {
            var data = DataBaseQueries.GetInstance();
            data.ChangeToPointAtSuffix(string.Empty);
            return data;
        }

        private static string NewKeycode() => "LE" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();

        /// <summary>
        /// An exam as the download leaves it: its row and its structure, encrypted with the local data password.
        /// </summary>
        internal static string StoreDownloadedExam(IData data, int examInstanceId, string structure = Structure)
        {
            string keycode = NewKeycode();
            string password = new CConstantsFactory().GetConstants().Sync_Local_Data_EncryptionKey;
            data.InsertExam(keycode, "<STUDENT><Candidates_Forenames>Ann</Candidates_Forenames><Candidates_Surname>Lee</Candidates_Surname></STUDENT>", 0, "<Exam/>", "<Centre/>");
            data.InsertStructureXml(keycode, new Encryption().Encrypt(structure, password, true), string.Empty, examInstanceId, DateTime.Today.AddDays(10));
            return keycode;
        }

        /// <summary>
        /// The HTML delivery's local exam, joined as the client joins it, with no server: the candidate's token and
        /// exam instance are the ones the keycode validation left.
        /// </summary>
        internal static CLocalExamHTML LocalExam(IData data, string keycode, int examInstanceId, IEncryptionConstants encryptionConstants = null)
        {
            IConstants constants = new CConstantsFactory().GetConstants();
            var helperMethods = new CHelperMethods(new UnmanagedDllFactory());
            var commandLineArgs = new CommandLineArgs.CommandLineArgs();
            var desktopProcessManager = new DesktopProcessManager((IProcessStarterBase)null, new ProcessHelper(), new RunnerTypeDetector(), 5);
            var attachments = new AttachmentController(constants, helperMethods, desktopProcessManager, commandLineArgs, null, null, null);

            var exam = new CLocalExamHTML(constants, null, null, data, null, null, new ExamMarkerController(), helperMethods, null,
                desktopProcessManager, commandLineArgs, null, null, null, attachments, null, null,
                new CandidateTokenStorage { Token = "candidate-token" }, ExecutionWithRetriesService.Instance, null, encryptionConstants);
            exam.Keycode = keycode;
            exam.ExamInstanceId = examInstanceId;
            return exam;
        }

        [Fact]
        public void DownloadedExamIsListedAndOnceTheCandidateFinishesItIsHeldForTheUploadJob()
        {
            IData data = Store();
            int examInstanceId = new Random().Next(1000, int.MaxValue);
            string keycode = StoreDownloadedExam(data, examInstanceId);
            try
            {
                var admin = new CLocalAdmin(new ExamMarkerController(), new CHelperMethods(new UnmanagedDllFactory()), data);
                var listed = new XmlDocument();
                listed.LoadXml(admin.GetExams());
                Assert.NotNull(listed.SelectSingleNode("//Exam[Keycode='" + keycode + "']"));

                var exam = LocalExam(data, keycode, examInstanceId);
                Assert.DoesNotContain(new CJobsCalculator(null, data, null).GetUploadJobs(), job => job.KeyCode == keycode);

                var submitted = new XmlDocument();
                submitted.LoadXml(exam.SubmitExam());

                // finished locally: 41, with the day it was finished, and reported so to the page
                Assert.Equal("41", submitted.SelectSingleNode("//ExamState").InnerText);
                Assert.Equal(ExamState.INVIGILATION_ARCHIVED, data.GetExamState(keycode));
                Assert.Equal(DateTime.Today, data.GetCompletionDate(keycode).Date);
                Assert.Contains(new CJobsCalculator(null, data, null).GetUploadJobs(), job => job.KeyCode == keycode);
            }
            finally
            {
                data.DeleteExam(keycode);
            }
        }

        // a multiple choice page: A is the answer
        private const string McqPage = "<P ID=\"{0}\" ver=\"1\"><S ID=\"1\"><C ID=\"1\" typ=\"10\" wei=\"1\"><I ID=\"1\" ac=\"A\" cor=\"1\"/><I ID=\"2\" ac=\"B\" cor=\"0\"/></C></S></P>";

        /// <summary>
        /// An item as the download stores it: a zip of its page, encrypted with the standard key.
        /// </summary>
        internal static void StoreItemPackage(IData data, IEncryptionConstants encryptionConstants, string keycode, string itemId)
        {
            byte[] encryptedPage = new Encryption().Encrypt(System.Text.Encoding.UTF8.GetBytes(string.Format(McqPage, itemId)), encryptionConstants.GetStandardEncryptionKey());
            var package = new System.IO.MemoryStream();
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(package) { IsStreamOwner = false })
            {
                zip.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry("P1.xml"));
                zip.Write(encryptedPage, 0, encryptedPage.Length);
            }

            data.StoreItem(itemId, 1, keycode.GetLastTwoChars(), package.ToArray(), false, null);
        }

        [Fact]
        public void StoredItemPackageIsUnpackedIntoTheExamsFolderAndItsPageReadBack()
        {
            IData data = Store();
            IConstants constants = new CConstantsFactory().GetConstants();
            var encryptionConstants = new EncryptionConstants(data);
            // the HTML delivery's keycodes are longer than 11 characters (the client code follows them)
            string keycode = "LE" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();
            string itemId = "3P" + new Random().Next(100000, 999999);
            StoreItemPackage(data, encryptionConstants, keycode, itemId);
            string structure = "<Exam><Itemsxml><Item ID=\"" + itemId + "\" Version=\"1\" ItemViewed=\"1\" UserMark=\"0\">" +
                               "<SavedResponses><ResponseXml><Response id=\"" + itemId + "\" /></ResponseXml></SavedResponses></Item></Itemsxml></Exam>";
            data.InsertExam(keycode, "<STUDENT/>", 0, "<Exam/>", "<Centre/>");
            data.InsertStructureXml(keycode, new Encryption().Encrypt(structure, constants.Sync_Local_Data_EncryptionKey, true), string.Empty, 4711, DateTime.Today.AddDays(1));
            try
            {
                CLocalExamHTML exam = LocalExam(data, keycode, 4711, encryptionConstants);

                // marking reads every attempted item's page from the exam's item folder
                exam.MarkHtmlExam(keycode);
                var read = System.Xml.Linq.XElement.Parse(exam.GetDecryptedPageXML(itemId, "1"));

                // the page itself, as 007's PageMarker takes it
                Assert.Equal("P", read.Name.LocalName);
                Assert.Equal(itemId, (string)read.Attribute("ID"));
                Assert.Equal(new[] { "A", "B" }, read.Descendants("I").Select(option => (string)option.Attribute("ac")));
                Assert.StartsWith(new CHelperMethods(new UnmanagedDllFactory()).GetLocalStoragePath() + keycode, exam.GetItemContentPath(itemId, "1"));
            }
            finally
            {
                data.DeleteExam(keycode);
            }
        }

        [Fact]
        public void MarkingAStoredExamThrough007ScoresTheRightAnswerAndNotTheWrongOne()
        {
            IData data = Store();
            IConstants constants = new CConstantsFactory().GetConstants();
            var encryptionConstants = new EncryptionConstants(data);
            string keycode = "LE" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();
            int project = new Random().Next(100000, 999999);
            string right = project + "P1", wrong = project + "P2";
            StoreItemPackage(data, encryptionConstants, keycode, right);
            StoreItemPackage(data, encryptionConstants, keycode, wrong);

            // the candidate's responses as the page's save stores them: A (right) on the first item, B (wrong) on the second
            Func<string, int, string> answered = (itemId, option) =>
                "<Item ID=\"" + itemId + "\" Version=\"1\" ItemViewed=\"1\" UserMark=\"0\"><SavedResponses><ResponseXml>" +
                "<Response id=\"" + itemId + "\"><s id=\"1\"><c id=\"1\"><i id=\"1\" sl=\"" + (option == 1 ? 1 : 0) + "\"/><i id=\"2\" sl=\"" + (option == 2 ? 1 : 0) + "\"/></c></s></Response>" +
                "</ResponseXml></SavedResponses></Item>";
            string structure = "<Exam><Itemsxml>" + answered(right, 1) + answered(wrong, 2) + "</Itemsxml></Exam>";
            data.InsertExam(keycode, "<STUDENT/>", 0, "<Exam/>", "<Centre/>");
            data.InsertStructureXml(keycode, new Encryption().Encrypt(structure, constants.Sync_Local_Data_EncryptionKey, true), string.Empty, 4712, DateTime.Today.AddDays(1));
            try
            {
                LocalExam(data, keycode, 4712, encryptionConstants).MarkHtmlExam(keycode);

                var marked = new XmlDocument();
                marked.LoadXml(data.GetDecryptedStructureXml(keycode));
                Assert.Equal(1m, decimal.Parse(((XmlElement)marked.SelectSingleNode("/Exam/Itemsxml/Item[@ID='" + right + "']")).GetAttribute("UserMark"), System.Globalization.CultureInfo.InvariantCulture));
                Assert.Equal(0m, decimal.Parse(((XmlElement)marked.SelectSingleNode("/Exam/Itemsxml/Item[@ID='" + wrong + "']")).GetAttribute("UserMark"), System.Globalization.CultureInfo.InvariantCulture));
            }
            finally
            {
                data.DeleteExam(keycode);
            }
        }

        [Fact]
        public void ResponsesThePageSavesAreKeptInTheStoredStructure()
        {
            IData data = Store();
            int examInstanceId = new Random().Next(1000, int.MaxValue);
            string keycode = StoreDownloadedExam(data, examInstanceId);
            try
            {
                var exam = LocalExam(data, keycode, examInstanceId);
                const string saved =
                    "<Exam><Response>" +
                    "<Section ID=\"1\" currentTimer=\"95\">" +
                    "<Item ID=\"3001P1\"><Responses><Response><Option id=\"2\" selected=\"1\" /></Response></Responses></Item>" +
                    "</Section>" +
                    "<ExamFeedBack />" +
                    "<Exam><ResponseXml><Response>" +
                    "<Item ID=\"3001P1\" Version=\"2\" ItemAttempted=\"1\" ViewingTime=\"40\" UserMark=\"1\" Flagged=\"0\" Complete=\"1\" />" +
                    "</Response></ResponseXml></Exam>" +
                    "</Response></Exam>";

                exam.SetExamUserNavigationAndItemResponses(saved, string.Empty);
                exam.SetExamUserNavigationAndItemResponses(saved, string.Empty);

                var structure = new XmlDocument();
                structure.LoadXml(data.GetDecryptedStructureXml(keycode));
                var answered = (XmlElement)structure.SelectSingleNode("/Exam/Itemsxml/Item[@ID='3001P1']");
                Assert.Equal("1", answered.GetAttribute("ItemViewed"));
                Assert.Equal("1", answered.GetAttribute("Complete"));
                Assert.Equal("40", answered.GetAttribute("TimeSpent"));
                Assert.Equal("1", answered.GetAttribute("ItemRevision"));
                Assert.Equal("2", answered.SelectSingleNode("SavedResponses/Responses/Response/Option/@id").Value);
                Assert.Equal("95", ((XmlElement)structure.SelectSingleNode("/Exam/Itemsxml/Section[@ID='1']")).GetAttribute("currentTimer"));

                // the item the page did not send is left as it was
                var other = (XmlElement)structure.SelectSingleNode("/Exam/Itemsxml/Item[@ID='3001P2']");
                Assert.False(other.HasAttribute("ItemViewed"));
                Assert.Null(other.SelectSingleNode("SavedResponses"));
            }
            finally
            {
                data.DeleteExam(keycode);
            }
        }

        [Fact]
        public void CandidateReplacingTheirSavedAnswerFileIsToldItWasSaved()
        {
            IData data = Store();
            int examInstanceId = new Random().Next(1000, int.MaxValue);
            string keycode = StoreDownloadedExam(data, examInstanceId);
            try
            {
                var exam = LocalExam(data, keycode, examInstanceId);
                int examSessionId = new Random().Next(100000, 999999);

                string first = exam.InsertAsset(0, "3001P1", examSessionId, "Candidate", new byte[] { 1, 2 }, 0);
                Assert.DoesNotContain("errorCode", first);
                int docId = int.Parse(first.Split('|')[1]);

                // the second save of the same answer replaces the stored document
                string replaced = exam.InsertAsset(docId, "3001P1", examSessionId, "Candidate", new byte[] { 3, 4 }, 0);
                Assert.DoesNotContain("errorCode", replaced);
                Assert.Contains("doc_id|" + docId + "|", replaced);
                data.DeleteDocument("3001P1", examSessionId, docId);
            }
            finally
            {
                data.DeleteExam(keycode);
            }
        }

        [Fact]
        public void ItemAttributesOfTheFlashStructureTakeTheCallIndexFromItsOwnNode()
        {
            IConstants constants = new CConstantsFactory().GetConstants();
            var helperMethods = new CHelperMethods(new UnmanagedDllFactory());
            var desktopProcessManager = new DesktopProcessManager((IProcessStarterBase)null, new ProcessHelper(), new RunnerTypeDetector(), 5);
            var commandLineArgs = new CommandLineArgs.CommandLineArgs();
            var exam = new CLocalExam(constants, null, null, Store(), null, null, new ExamMarkerController(), helperMethods, null, desktopProcessManager, commandLineArgs, null, null,
                new AttachmentController(constants, helperMethods, desktopProcessManager, commandLineArgs, null, null, null), null, new CandidateTokenStorage(), ExecutionWithRetriesService.Instance, null, null);
            var item = new XmlDocument();
            item.LoadXml("<item id=\"3001P1\"><UserAttempted>1</UserAttempted><AccruedFormViewingTime>9</AccruedFormViewingTime>" +
                         "<Review><Score>0</Score><Flagged>0</Flagged></Review><SessionIndex>2</SessionIndex><CallIndex>5</CallIndex></item>");

            exam.GetItemAttributeData(item.DocumentElement, out _, out _, out _, out _, out _, out _, out _, out _, out string sessionIndex, out string callIndex);

            Assert.Equal(("2", "5"), (sessionIndex, callIndex));
        }

        [Fact]
        public void RequestLoggedAgainAfterItsEndIsNotTakenForARepeat()
        {
            Func<string, string, Local.Enums.EExamLogEventTypeArgs, Local.Models.CandidateInteractionLogs> log = (itemId, logData, type) =>
                new Local.Models.CandidateInteractionLogs(4711, itemId, logData, type, Local.Enums.EFlashCommunicationTypes.FromJavascript);
            Local.Models.CandidateInteractionLogsHandler.ClearDuplicatePuvLogs();
            Local.Models.CandidateInteractionLogsHandler.IsLastSubmittedXMLSameAsPrevious(log("3001P1", "page", (Local.Enums.EExamLogEventTypeArgs)10));

            const Local.Enums.EExamLogEventTypeArgs puv = Local.Enums.EExamLogEventTypeArgs.AllItemsAndToolsDownloaded;
            Assert.False(Local.Models.CandidateInteractionLogsHandler.IsLastSubmittedXMLSameAsPrevious(log("3001P2", "Request=video1", puv)));
            Assert.False(Local.Models.CandidateInteractionLogsHandler.IsLastSubmittedXMLSameAsPrevious(log("3001P2", "End=video1", puv)));
            // the candidate plays the video again: a new request, to be logged
            Assert.False(Local.Models.CandidateInteractionLogsHandler.IsLastSubmittedXMLSameAsPrevious(log("3001P2", "Request=video1", puv)));
        }
    }
}
