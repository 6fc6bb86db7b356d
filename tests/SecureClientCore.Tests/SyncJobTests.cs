using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using SecureClientCore.Data;
using SecureClientCore.Logging;
using SecureClientCore.Sync.ConfigObjects;
using SecureClientCore.Sync.InfoObjects;
using SecureClientCore.Sync.JobRunner;
using SecureClientCore.Sync.JobRunner.Jobs;
using SecureClientCore.Utility;
using SecureClientCore.Web;
using Xunit;

namespace SecureClientCore.Tests
{
    /// <summary>
    /// The background sync: the job queue's order, and the job runner working out and running its jobs over the local
    /// store against a SOAP listener on 127.0.0.1 that stands for the exam server.
    /// </summary>
    [Collection(LocalStoreCollection.Name)]
    public class SyncJobTests
    {
        /// <summary>
        /// Answers every SOAP call with a document/literal envelope in the request's namespace; the result text is chosen
        /// by operation name. Serves until disposed and keeps each operation's request.
        /// </summary>
        internal sealed class SoapServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            private readonly Func<string, XmlElement, string> _result;
            private readonly Task _serving;

            public readonly ConcurrentQueue<KeyValuePair<string, XmlElement>> Requests = new ConcurrentQueue<KeyValuePair<string, XmlElement>>();

            public SoapServer(Func<string, XmlElement, string> result)
            {
                _result = result;
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = "http://127.0.0.1:" + port + "/service.asmx";
                _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                _listener.Start();
                _serving = Task.Run(Serve);
            }

            public string Url { get; }

            private void Serve()
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = _listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    var request = new XmlDocument();
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        request.LoadXml(reader.ReadToEnd());
                    }

                    var operation = (XmlElement)request.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0].FirstChild;
                    Requests.Enqueue(new KeyValuePair<string, XmlElement>(operation.LocalName, operation));
                    string body = "<" + operation.LocalName + "Response xmlns=\"" + operation.NamespaceURI + "\"><" + operation.LocalName + "Result>" +
                                  SecurityElement.Escape(_result(operation.LocalName, operation)) +
                                  "</" + operation.LocalName + "Result></" + operation.LocalName + "Response>";
                    byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + body + "</soap:Body></soap:Envelope>");
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }

            public void Dispose()
            {
                _listener.Close();
                _serving.Wait(TimeSpan.FromSeconds(10));
            }
        }

        /// <summary>
        /// The services of every keycode at the listener's address (as the unified client maps each keycode to its own
        /// server).
        /// </summary>
        internal sealed class ServicesAt : IServiceFactory
        {
            private readonly string _url;

            public ServicesAt(string url)
            {
                _url = url;
            }

            public IAssessmentService GetAssessmentService(string keyCode) => CAssessmentServiceWeb.CreateInstance(_url);

            public IAssessmentService GetAssessmentServiceHTML(string keyCode) => CAssessmentServiceWebHTML.CreateInstance(_url, string.Empty);

            public IMembershipService GetMembershipService(string keyCode) => new CMembershipWebService(_url);

            public IInvigilateService GetInvigilateService(string keyCode) => new CInvigilateService(_url, string.Empty);
        }

        private static IData Store()
        {
            var data = DataBaseQueries.GetInstance();
            data.ChangeToPointAtSuffix(string.Empty);
            return data;
        }

        [Fact]
        public void JobsRunCleanUpFirstThenUploadsDownloadsExpiriesAndDeletionChecksAndARepeatIsQueuedOnce()
        {
            var queue = new CJobQueue();
            queue.Add(new CValidateExamDeletionJob(string.Empty, new List<string> { "AAAAAA01" }));
            queue.Add(new CExpiredExamJob { KeyCode = "AAAAAA02" });
            queue.Add(new CFailedUploadExamJob { KeyCode = "AAAAAA03" });
            queue.Add(new CDownloadExamJob(null) { KeyCode = "AAAAAA04" });
            queue.Add(new CUploadExamJob { KeyCode = "AAAAAA05" });
            queue.Add(new CUploadExamJob { KeyCode = "AAAAAA05" });
            queue.Add(new CCleanUpJob { KeyCode = "AAAAAA06" });

            var order = new List<string>();
            for (IJob job = queue.GetNextJob(); job != null; job = queue.GetNextJob())
            {
                order.Add(job.GetType().Name);
                queue.RemoveNextJob();
            }

            // the failed-upload job is queued but never runnable: it waits for the admin console
            Assert.Equal(new[] { "CCleanUpJob", "CUploadExamJob", "CDownloadExamJob", "CExpiredExamJob", "CValidateExamDeletionJob" }, order);
            Assert.IsType<CFailedUploadExamJob>(Assert.Single(queue.Jobs));
        }

        [Fact]
        public void RunnerAsksTheServerWhichLocalExamsItNoLongerHoldsAndMarksThemForDeletion()
        {
            IData data = Store();
            // keycodes that sort first, so they fall in the first batch of exams the runner checks
            string gone = "00" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
            string kept = "00" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
            data.InsertExam(gone, "<STUDENT/>", 0, "<Exam/>", "<Centre/>");
            data.InsertExam(kept, "<STUDENT/>", 0, "<Exam/>", "<Centre/>");

            using (var server = new SoapServer((operation, request) => operation == "CheckExamsState"
                       ? "<result value=\"0\"><string>" + gone + "</string></result>"
                       : "<result value=\"1\">not served here</result>"))
            {
                var services = new ServicesAt(server.Url);
                var runner = new CSyncJobRunner(RunnerConfig(services), new CJobsCalculator(services, data, null), data);
                try
                {
                    runner.SetJobsConfig(new CSyncJobsConfigObject { Enabled = true, CleanupEnabled = false });

                    Assert.True(SpinWait.SpinUntil(() => ForDeletion(data).Contains(gone), TimeSpan.FromSeconds(60)));
                }
                finally
                {
                    runner.Dispose();
                }

                XmlElement check = server.Requests.First(r => r.Key == "CheckExamsState").Value;
                List<string> asked = check.GetElementsByTagName("KeyCode").Cast<XmlNode>().Select(n => n.InnerText).ToList();
                Assert.Contains(gone, asked);
                Assert.Contains(kept, asked);
                Assert.DoesNotContain(kept, ForDeletion(data));
            }

            data.DeleteExam(gone);
            data.DeleteExam(kept);
        }

        [Fact]
        public void RunnerRunsTheUploadJobForAFinishedExamAndPutsItBackToReadyWhenTheUploadIsRefused()
        {
            IData data = Store();
            string keycode = "UP" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
            data.InsertExam(keycode, "<STUDENT/>", 0, "<Exam/>", "<Centre/>");
            data.SetExamState(keycode, ExamStateFinished);

            using (var server = new SoapServer((operation, request) => "<result value=\"10\">The exam session is closed</result>"))
            {
                var services = new ServicesAt(server.Url);
                var runner = new CSyncJobRunner(RunnerConfig(services), new CJobsCalculator(services, data, null), data);
                try
                {
                    runner.SetJobsConfig(new CSyncJobsConfigObject { Enabled = true, CleanupEnabled = false });

                    // a refusal is not a network failure: the exam goes back to Ready instead of waiting for the next
                    // upload, and the runner reports the job's error for the keycode
                    Assert.True(SpinWait.SpinUntil(
                        () => data.GetExamState(keycode) == (int)EExamStates.Exam_Ready &&
                              runner.GetJobRunnerInfoObject().Errors.Any(error => error.KeyCode == keycode),
                        TimeSpan.FromSeconds(60)));
                }
                finally
                {
                    runner.Dispose();
                }
            }

            Assert.DoesNotContain(new CJobsCalculator(null, data, null).GetUploadJobs(), job => job.KeyCode == keycode);
            data.DeleteExam(keycode);
        }

        [Theory]
        [InlineData("<result value=\"3\">Unknown user</result>")]
        [InlineData("not the service's answer")]
        public void DownloadJobSignsInWithTheSyncAccountAndStopsWhenTheServerRefusesIt(string answer)
        {
            IData data = Store();
            string keycode = "DL" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
            CDownloadExamJob job = DownloadJob(keycode);

            using (var server = new SoapServer((operation, request) => answer))
            {
                job.Run(data, new ServicesAt(server.Url));

                KeyValuePair<string, XmlElement> signIn = Assert.Single(server.Requests);
                Assert.Equal("ValidateUser", signIn.Key);
                Assert.Equal("sync-admin", signIn.Value["username", signIn.Value.NamespaceURI].InnerText);
                Assert.Equal("sync-secret", signIn.Value["password", signIn.Value.NamespaceURI].InnerText);
            }

            CSyncError error = Assert.Single(job.Errors);
            Assert.Equal(keycode, error.KeyCode);
            Assert.Equal((int)EErrorCodes.UserNotAuthorized, error.ErrorCode);
            Assert.Equal(0, data.ValidateKeyCode(keycode).Rows.Count);
        }

        private static CDownloadExamJob DownloadJob(string keycode)
        {
            var details = new XmlDocument();
            details.LoadXml("<exam><ItemFilterPass1/><ItemFilterPass2/><EnvironmentDetails/></exam>");
            var items = new XmlDocument();
            items.LoadXml("<items><itm ic=\"3001P1\" vn=\"1\"/></items>");
            return new CDownloadExamJob(null)
            {
                KeyCode = keycode,
                ExamInstanceId = 4711,
                PreCachedExamDetails = details,
                DownloadInfo = items,
                ConfigObject = new CSyncJobRunnerConfigSync { UserName = "sync-admin", Password = "sync-secret" },
                JobConfigObject = new CJobConfigObject()
            };
        }

        private const int ExamStateFinished = 41;

        private static CSyncJobRunnerConfigObject RunnerConfig(IServiceFactory services)
        {
            return new CSyncJobRunnerConfigObject
            {
                JobConfigObject = new CJobConfigObject { JobDelayInSecondsMin = 0, JobDelayInSecondsMax = 0 },
                Constants = new CConstantsFactory().GetConstants(),
                Logger = Logger.GetInstance(),
                ServiceFactory = services,
                RestartInterval = Timeout.Infinite
            };
        }

        private static List<string> ForDeletion(IData data)
        {
            return data.GetExamsForDeletion().Rows.Cast<DataRow>().Select(row => row["ExamPakKeycode"].ToString()).ToList();
        }

        [Fact]
        public void DownloadJobTakesASignInReplyThatStartsWithAnXmlDeclaration()
        {
            IData data = Store();
            string keycode = "DL" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
            CDownloadExamJob job = DownloadJob(keycode);

            using (var server = new SoapServer((operation, request) => operation == "ValidateUser"
                       ? "<?xml version=\"1.0\" encoding=\"utf-8\"?><result value=\"0\"><Token>sync-token</Token></result>"
                       : "<result value=\"0\"/>"))
            {
                job.Run(data, new ServicesAt(server.Url));

                Assert.Equal("ValidateUser", server.Requests.First().Key);
            }

            // signed in: the job went on past the sign-in, which it would report as refused
            Assert.DoesNotContain(job.Errors, error => error.ErrorCode == (int)EErrorCodes.UserNotAuthorized);

            data.DeleteExam(keycode);
        }
    }

    [CollectionDefinition(Name)]
    public class LocalStoreCollection
    {
        /// <summary>
        /// The local exam and sync tests share the local store and change exam states the runner reads: they run one
        /// after the other.
        /// </summary>
        public const string Name = "local exam store";
    }
}
