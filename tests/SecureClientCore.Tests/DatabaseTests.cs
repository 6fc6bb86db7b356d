using System;
using System.Data;
using System.Linq;
using SecureClientCore.Data;
using SecureClientCore.Utility;
using Surpass.Common.Encryption.FenreLia;
using Xunit;

namespace SecureClientCore.Tests
{
    /// <summary>
    /// The local exam store: the database is made from the schema the core ships (DataScripts) the first time
    /// DataBaseQueries opens it, and every query below runs the shipped SQL.
    /// Needs the configured LOCAL_DATABASE_PATH, DATABASE_RETRY_COUNT (at least 1) and a SQLite library that takes the
    /// database password.
    /// </summary>
    public class DatabaseTests
    {
        private static IData Data()
        {
            var data = DataBaseQueries.GetInstance();
            data.ChangeToPointAtSuffix(string.Empty);
            return data;
        }

        private static string NewKeycode() => "KC" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();

        [Fact]
        public void DownloadedExamIsStoredListedAndItsStructureReadBackDecrypted()
        {
            var data = Data();
            string keycode = NewKeycode();
            const string structure = "<STRUCTURE><ExamName>Maths</ExamName><QualificationName>GCSE</QualificationName></STRUCTURE>";
            string encrypted = new Encryption().Encrypt(structure, new CConstantsFactory().GetConstants().Sync_Local_Data_EncryptionKey, true);

            data.InsertExam(keycode, "<STUDENT><Candidates_Forenames>Ann</Candidates_Forenames><Candidates_Surname>Lee</Candidates_Surname></STUDENT>", 1, "<Exam/>", "<Centre/>");
            data.InsertStructureXml(keycode, encrypted, "salt", 4711, DateTime.Today.AddDays(10));

            Assert.Contains(keycode, data.GetAllExamKeycodes());
            Assert.Equal(structure, data.GetDecryptedStructureXml(keycode));
            Assert.Equal(encrypted, data.GetEncryptedStructureXml(keycode));
            Assert.Equal("4711", data.ValidateKeyCode(keycode).Rows[0]["EXAM_INSTANCE_ID"].ToString());

            data.GetCandidateInfo(keycode, out string examName, out string qualificationName, out string candidateName);
            Assert.Equal(("Maths", "GCSE", "Ann Lee"), (examName, qualificationName, candidateName));

            data.SetExamState(keycode, (int)EExamStates.Exam_Submitted);
            Assert.Equal((int)EExamStates.Exam_Submitted, data.GetExamState(keycode));
            Assert.Contains(keycode, data.GetSubmittedExamKeycodes());

            data.DeleteExam(keycode);
            Assert.DoesNotContain(keycode, data.GetAllExamKeycodes());
        }

        [Theory]
        [InlineData("1234", true)]
        [InlineData("4321", false)]
        [InlineData("", false)]
        public void PinIsValidOnlyForItsOwnExam(string pin, bool valid)
        {
            var data = Data();
            string keycode = NewKeycode();
            data.InsertExam(keycode, "<STUDENT/>", 0, "<Exam/>", "<Centre/>");
            data.SetPinForExam(keycode, "1234");

            Assert.Equal(valid, data.ValidatePin(keycode, pin));
            Assert.False(data.ValidatePin(NewKeycode(), "1234"));
        }

        [Fact]
        public void ItemStoredWithoutSuffixServesEverySuffixAndKeepsItsOtherExamsLink()
        {
            var data = Data();
            string itemId = "3001P" + new Random().Next(100000, 999999);
            byte[] content = { 1, 2, 3, 4 };
            string first = NewKeycode(), second = NewKeycode();

            data.StoreItem(itemId, 2, null, content, true, null);

            Assert.Equal(content, data.RetrieveItem(itemId, 2, "a"));
            Assert.Null(data.RetrieveItem(itemId, 3, "a"));
            Assert.True(data.GetItemContentAdvancedEncryption(itemId, 2, "a"));

            int itemContentId = data.GetItemContentId(itemId, 2, "a");
            data.InsertItemIdKeycodeLink(first, itemContentId);
            data.InsertItemIdKeycodeLink(second, itemContentId);
            data.InsertItemIdKeycodeLink(second, itemContentId);

            data.DeleteExamItems(first, new string[0]);

            Assert.Empty(data.GetItemContentIdsForKeycode(first).Rows);
            DataRow kept = data.GetItemContentIdsForKeycode(second).Rows.Cast<DataRow>().Single();
            Assert.Equal(itemId, kept["ContentID"].ToString());
            Assert.Equal(content, data.RetrieveItem(itemId, 2, null));
        }

        [Fact]
        public void CandidateDocumentIsListedRenamedAndDeleted()
        {
            var data = Data();
            int examSessionId = new Random().Next(100000, 999999);
            int docId = int.Parse(data.InsertDocument("I1", examSessionId, "essay.final.docx", new byte[] { 7 }));

            data.GetDocumentListForItem("I1", examSessionId, out DataSet documents);
            DataRow row = documents.Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(docId, Convert.ToInt32(row["Id"]));
            Assert.Equal("essay.final.docx", row["Title"]);
            Assert.Equal("docx", row["Extension"]);
            Assert.Equal(1, Convert.ToInt32(row["HasFile"]));

            Assert.Equal("1", data.RenameDocuments("I1", examSessionId, docId, "answer.docx"));
            data.GetDocumentListForItem("I1", examSessionId, out documents);
            Assert.Equal("answer.docx", documents.Tables[0].Rows[0]["Title"]);

            Assert.Equal("0", data.DeleteDocument("I2", examSessionId, docId));
            Assert.Equal("1", data.DeleteDocument("I1", examSessionId, docId));
            data.GetNumberofDocuments("I1", examSessionId, out int left);
            Assert.Equal(0, left);
        }

        [Fact]
        public void LogEntriesStayDirtyUntilMarkedUploaded()
        {
            var data = Data();
            int examSessionId = new Random().Next(100000, 999999);

            Assert.Equal(-1, data.InsertNewLogEntry(examSessionId, "I1", 0, "<d/>"));
            data.InsertNewLogEntry(examSessionId, "I1", 12, "<d/>");

            DataRow entry = data.GetAllEntriesDirty().Rows.Cast<DataRow>()
                .Single(r => r["EXAM_SESSION_ID"].ToString() == examSessionId.ToString());
            Assert.Equal("12", entry["EVENT_TYPE"].ToString());
            Assert.Equal("<d/>", entry["EVENT_DATA"].ToString());

            data.MarkEntriesAsNotDirty(entry["ID"].ToString());

            Assert.DoesNotContain(data.GetAllEntriesDirty().Rows.Cast<DataRow>(),
                r => r["EXAM_SESSION_ID"].ToString() == examSessionId.ToString());
        }

        [Fact]
        public void ItemTheStoreDoesNotHoldHasNoEncryptionKey()
        {
            var data = Data();
            string itemId = "3001P" + new Random().Next(100000, 999999);

            Assert.Null(data.GetEncryptedItemEncryptionKey(itemId, 1, "a"));
        }
    }
}
