using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Services.Protocols;
using System.Xml;
using SecureClientCore.AssessmentService;
using SecureClientCore.InvigilateService;
using SecureClientCore.MembershipService;
using Xunit;

namespace SecureClientCore.Tests
{
    /// <summary>
    /// The SOAP proxies against a listener on 127.0.0.1 that answers each call with a
    /// document/literal envelope in the namespace of the request.
    /// </summary>
    public class SoapProxyTests
    {
        private sealed class SoapListener : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            private readonly Task _serving;

            public string SoapAction;
            public XmlDocument Request;

            public SoapListener(Func<XmlElement, string> resultXml, bool fault = false)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = "http://127.0.0.1:" + port + "/service.asmx";
                _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                _listener.Start();
                _serving = Task.Run(() =>
                {
                    var context = _listener.GetContext();
                    SoapAction = context.Request.Headers["SOAPAction"];
                    Request = new XmlDocument();
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        Request.LoadXml(reader.ReadToEnd());
                    }

                    var operation = (XmlElement)Request.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0].FirstChild;
                    string body;
                    if (fault)
                    {
                        context.Response.StatusCode = 500;
                        body = "<soap:Fault><faultcode>soap:Server</faultcode><faultstring>Exam session not found</faultstring></soap:Fault>";
                    }
                    else
                    {
                        body = "<" + operation.LocalName + "Response xmlns=\"" + operation.NamespaceURI + "\"><" + operation.LocalName + "Result>" +
                               resultXml(operation) + "</" + operation.LocalName + "Result></" + operation.LocalName + "Response>";
                    }

                    var bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + body + "</soap:Body></soap:Envelope>");
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                });
            }

            public string Url { get; }

            public string Arg(string name)
            {
                var nodes = Request.GetElementsByTagName(name);
                return nodes.Count == 0 ? null : nodes[0].InnerText;
            }

            public void Dispose()
            {
                _serving.Wait(TimeSpan.FromSeconds(10));
                _listener.Close();
            }
        }

        [Fact]
        public void MembershipValidateUserPostsTheCredentialsAndReturnsTheResult()
        {
            using (var server = new SoapListener(op => "&lt;token&gt;abc&lt;/token&gt;"))
            {
                var service = new MembershipService.MembershipService { Url = server.Url };

                var result = service.ValidateUser("invigilator", "secret");

                Assert.Equal("<token>abc</token>", result);
                Assert.EndsWith("/ValidateUser\"", server.SoapAction);
                Assert.Equal("invigilator", server.Arg("username"));
                Assert.Equal("secret", server.Arg("password"));
            }
        }

        [Fact]
        public void CheckExamsStateSendsEachKeycodeWithItsHash()
        {
            using (var server = new SoapListener(op => "ok"))
            {
                var service = new AssessmentService.AssessmentService { Url = server.Url };

                service.CheckExamsState(new[]
                {
                    new ExamKeyCodeWithHash { KeyCode = "ABCD1234", Hash = "h1" },
                    new ExamKeyCodeWithHash { KeyCode = "EFGH5678", Hash = "h2" }
                });

                var exams = server.Request.GetElementsByTagName("ExamKeyCodeWithHash");
                Assert.Equal(2, exams.Count);
                Assert.Equal("EFGH5678", exams[1]["KeyCode"].InnerText);
                Assert.Equal("h2", exams[1]["Hash"].InnerText);
            }
        }

        [Fact]
        public void StyleProfileDownloadReturnsTheZipBytes()
        {
            var zip = new byte[] { 0x50, 0x4B, 3, 4, 0, 255 };
            using (var server = new SoapListener(op => "<Return xmlns=\"" + op.NamespaceURI + "\"><ZipFileData>" + Convert.ToBase64String(zip) + "</ZipFileData></Return>"))
            {
                var service = new AssessmentService.AssessmentService { Url = server.Url };

                var download = service.GetStyleProfileByID("token", 42);

                Assert.Equal(zip, download.Return.ZipFileData);
                Assert.Equal("42", server.Arg("styleProfileId"));
            }
        }

        [Fact]
        public void ModifyDurationSendsTheDurationRequest()
        {
            using (var server = new SoapListener(op => "done"))
            {
                var service = new InvigilateService.InvigilateService { Url = server.Url };

                var result = service.ModifyDurationForExamInstance("token", new ModifyDurationRequest
                {
                    ExamInstanceId = 7, AssignedDuration = 95, DefaultDuration = 60, Reason = "extra time", ReasonId = -1
                });

                Assert.Equal("done", result);
                Assert.Equal("95", server.Arg("AssignedDuration"));
                Assert.Equal("extra time", server.Arg("Reason"));
                Assert.Equal("-1", server.Arg("ReasonId"));
            }
        }

        [Fact]
        public void ServerFaultIsRaisedAsSoapException()
        {
            using (var server = new SoapListener(op => null, fault: true))
            {
                var service = new AssessmentService.AssessmentService { Url = server.Url };

                var exception = Assert.ThrowsAny<SoapException>(() => service.GetFileAttachItemsData("token", 3));

                Assert.Contains("Exam session not found", exception.Message);
            }
        }

        /// <summary>
        /// The completion handlers reach the event through a field-like event (GetSystemTime),
        /// an explicit event over a backing field (SetExamStatusInProgressForSecureClientHTML) and a plain
        /// event (Ping).
        /// </summary>
        [Theory]
        [InlineData("GetSystemTime")]
        [InlineData("SetExamStatusInProgressForSecureClientHTML")]
        [InlineData("Ping")]
        public void AsyncCallRaisesItsCompletedEventWithTheResult(string operation)
        {
            using (var server = new SoapListener(op => "answer from " + op.LocalName))
            {
                var service = new AssessmentService.AssessmentService { Url = server.Url };
                var done = new ManualResetEventSlim();
                string result = null;
                Exception error = null;

                switch (operation)
                {
                    case "GetSystemTime":
                        service.GetSystemTimeCompleted += (s, e) => { error = e.Error; result = e.Error == null ? e.Result : null; done.Set(); };
                        service.GetSystemTimeAsync("token");
                        break;
                    case "SetExamStatusInProgressForSecureClientHTML":
                        service.SetExamStatusInProgressForSecureClientHTMLCompleted += (s, e) => { error = e.Error; result = e.Error == null ? e.Result : null; done.Set(); };
                        service.SetExamStatusInProgressForSecureClientHTMLAsync("token", 9, 2, "hash");
                        break;
                    default:
                        service.PingCompleted += (s, e) => { error = e.Error; result = e.Error == null ? e.Result : null; done.Set(); };
                        service.PingAsync();
                        break;
                }

                Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
                Assert.Null(error);
                Assert.Equal("answer from " + operation, result);
            }
        }
    }
}
