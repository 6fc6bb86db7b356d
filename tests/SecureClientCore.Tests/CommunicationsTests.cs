using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml.Linq;
using SecureClientCore.Data;
using SecureClientCore.Utility;
using Surpass.Common.Encryption;
using Xunit;

namespace SecureClientCore.Tests
{
    /// <summary>
    /// The JavaScript bridge (CCommunications): the delivery page's calls, as the client's request handler passes them
    /// on (the *Sync calls), answered to the page and handed back through the ReturnData event.
    /// Offline (the connection stand-in below reports no network); the local database is the configured one.
    /// The answers are handed back unencrypted: StandardEncryption's character table is made of hidden values
    /// (EncryptionLookup), so with encryption on it finds no entry for the text's bits.
    /// </summary>
    public class CommunicationsTests
    {
        /// <summary>
        /// A connection that is never up (the client's connection checks are not started).
        /// </summary>
        internal sealed class OfflineConnection : IConnection
        {
            public bool IsConnected => false;
            public bool IsConnectedWithoutMasterConnection => false;
            public void CheckConnectionStatusThread() { }
            public void RunConnectionCheck() { }
            public bool QuicklyCheckForServerConnectionOnce() => false;
            public bool CheckForServerConnection() => false;
            public bool IsInternetConnected() => false;
            public WebProxy BuildProxy(string serverUrl) => null;
            public void Dispose() { }
        }

        private static CCommunications Communications(StandardEncryption encryption, bool loadInBrowser = false, bool flashMode = false)
        {
            var commandLineArgs = new CommandLineArgs.CommandLineArgs { LoadInBrowser = loadInBrowser, IsFlashMode = flashMode };

            return new CCommunications(new CConstantsFactory().GetConstants(), false, null, null, null, encryption, new ExamMarkerController(),
                null, null, commandLineArgs, null, new OfflineConnection(), null, null, null, null, null, null, null);
        }

        [Fact]
        public void PageCallIsAnsweredAndHandedBackThroughReturnData()
        {
            var handedBack = new List<string>();
            using (var communications = Communications(new StandardEncryption(false)))
            {
                communications.ReturnData += handedBack.Add;

                string answer = communications.DestroyTokenSync("candidate-token");

                Assert.Contains("The token was destroyed.", answer);
                var logEvent = XDocument.Parse(Assert.Single(handedBack)).Root;
                Assert.Equal("DestroyToken", logEvent.Element("Name").Value);
                Assert.Equal(XElement.Parse(answer).ToString(), Assert.Single(logEvent.Element("LogData").Elements()).ToString());
            }
        }

        [Theory]
        [InlineData(false, false, true)]  // the Flash/installed page: every answer is also raised
        [InlineData(true, false, false)]  // the HTML resilience page reads the returned answer only
        [InlineData(true, true, true)]    // in a browser, but in Flash mode: raised
        public void AnswerIsRaisedOnlyForPagesThatListenToReturnData(bool loadInBrowser, bool flashMode, bool raised)
        {
            var handedBack = new List<string>();
            using (var communications = Communications(new StandardEncryption(false), loadInBrowser, flashMode))
            {
                communications.ReturnData += handedBack.Add;

                communications.DestroyTokenSync("candidate-token");

                Assert.Equal(raised ? 1 : 0, handedBack.Count);
            }
        }

        [Fact]
        public void InteractionLogsThePageSendsAreStoredForTheLogSync()
        {
            var data = DataBaseQueries.GetInstance();
            data.ChangeToPointAtSuffix(string.Empty);
            int examSessionId = new Random().Next(100000, int.MaxValue);
            string logs = "<logsData>"
                          + $"<log id=\"1\"><examSessionID>{examSessionId}</examSessionID><itemID>3001P1</itemID><eventType>10</eventType><data><click x=\"4\"/></data><timeStamp>2026-01-01T10:00:00Z</timeStamp></log>"
                          + $"<log id=\"2\"><examSessionID>{examSessionId}</examSessionID><itemID>3001P2</itemID><eventType>11</eventType><data><gap>a</gap></data><timeStamp>2026-01-01T10:00:05Z</timeStamp></log>"
                          + "</logsData>";

            using (var communications = Communications(new StandardEncryption(false)))
            {
                string answer = communications.SyncSecureLocalLogsintoSecureAsessCentralserverSync(logs);

                Assert.False(string.IsNullOrEmpty(answer));
            }

            var stored = data.GetAllEntriesDirty().Rows.Cast<DataRow>()
                .Where(row => row["EXAM_SESSION_ID"].ToString() == examSessionId.ToString())
                .Select(row => row["ITEM_ID"].ToString() + "/" + row["EVENT_TYPE"])
                .ToList();
            Assert.Equal(new[] { "3001P1/10", "3001P2/11" }, stored);
        }

        [Theory]
        [InlineData(new[] { "pdf" }, "Files (*.pdf)|*.pdf|PDF (*.pdf)|*.pdf")]
        [InlineData(new[] { "pdf", "docx" }, "Files (*.pdf;*.docx)|*.pdf;*.docx|PDF (*.pdf)|*.pdf|DOCX (*.docx)|*.docx")]
        public void UploadDialogOffersAllSupportedTypesThenEachType(string[] types, string filter)
        {
            using (var communications = Communications(new StandardEncryption(false)))
            using (var dialog = new OpenFileDialog())
            {
                string built = communications.BuildFileFilter(types);

                Assert.Equal(filter, built);
                dialog.Filter = built; // a filter the dialog refuses throws here
            }
        }
    }
}
