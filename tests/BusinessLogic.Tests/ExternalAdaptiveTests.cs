using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Request;
using Surpass.BusinessLogic.QuestionPicker.Framework;
using Surpass.BusinessLogic.QuestionPicker.Framework.Models;
using Surpass.Common.Model.UserResponses;
using Surpass.ExternalAdaptive.ApiSdk;
using Surpass.ExternalAdaptive.ApiSdk.DataContracts;
using Surpass.ExternalAdaptive.ApiSdk.Exceptions;
using Xunit;

namespace BusinessLogic.Tests
{
    /// <summary>
    /// A one-request adaptive engine on 127.0.0.1: it records the request and sends the given
    /// reply.
    /// </summary>
    internal sealed class LocalEngine : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly Task m_serving;

        public LocalEngine(HttpStatusCode status, string reply)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Url = $"http://127.0.0.1:{port}/";
            m_listener.Prefixes.Add(Url);
            m_listener.Start();
            m_serving = Task.Run(() =>
            {
                var context = m_listener.GetContext();
                Method = context.Request.HttpMethod;
                Path = context.Request.Url.AbsolutePath;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    Body = reader.ReadToEnd();
                }
                var bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.StatusCode = (int)status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            });
        }

        public string Url { get; }
        public string Method { get; private set; }
        public string Path { get; private set; }
        public string Body { get; private set; }

        public void WaitForRequest() => Assert.True(m_serving.Wait(TimeSpan.FromSeconds(10)));

        public void Dispose() => m_listener.Close();
    }

    public class ExternalAdaptiveTests
    {
        private const string EngineReply =
            "{\"response\":{\"nextitem\":[{\"id\":\"3P200\",\"name\":\"Fractions\",\"itemtype\":1,\"markingtype\":0," +
            "\"questiontype\":10,\"totalmark\":2,\"version\":4,\"language\":\"en\"}]," +
            "\"algorithmresponse\":{\"abilityestimate\":0.75,\"standarderror\":0.25,\"statuscode\":0}," +
            "\"stoptestdelivery\":false,\"criticalerror\":false},\"errors\":null}";

        [Fact]
        public void NextItemCalculationPostSendsTheResponsesAndReadsTheNextItem()
        {
            using (var engine = new LocalEngine(HttpStatusCode.OK, EngineReply))
            {
                var input = new NextItemCalculationInputResource
                {
                    TestFormID = 12,
                    SectionID = 3,
                    Language = "en",
                    ItemResponses = new[] { new ItemResponseInputResourse { ID = "3P100", AwardedMarks = 1.5m } }
                };

                var result = new ExternalAdaptiveApiClient(engine.Url).NextItemCalculation
                    .Post<NextItemCalculationInputResource, AdaptiveResultResource>(input);
                engine.WaitForRequest();

                Assert.Equal("POST", engine.Method);
                Assert.Equal("/api/NextItemCalculation/Post", engine.Path);
                var sent = JObject.Parse(engine.Body);
                Assert.Equal(12, (int)sent["testformid"]);
                Assert.Equal(3, (int)sent["sectionid"]);
                Assert.Equal("3P100", (string)sent["itemresponses"][0]["id"]);
                Assert.Equal(1.5m, (decimal)sent["itemresponses"][0]["awardedmarks"]);

                var nextItem = result.Response.NextItem.Single();
                Assert.Equal("3P200", nextItem.ID);
                Assert.Equal(4, nextItem.Version);
                var algorithm = Assert.IsType<PRINOFENResponseResource>(result.Response.AlgorithmResponse);
                Assert.Equal(0.75m, algorithm.AbilityEstimate);
                Assert.False(result.Response.StopTestDelivery);
                Assert.Null(result.Errors);
            }
        }

        [Fact]
        public void NextItemCalculationPostReadsTheErrorsTheEngineReports()
        {
            using (var engine = new LocalEngine(HttpStatusCode.BadRequest,
                "{\"response\":null,\"errors\":[{\"errorCode\":42,\"message\":\"Unknown test form\"}]}"))
            {
                var result = new ExternalAdaptiveApiClient(engine.Url).NextItemCalculation
                    .Post<NextItemCalculationInputResource, AdaptiveResultResource>(new NextItemCalculationInputResource());

                Assert.Null(result.Response);
                var error = result.Errors.Single();
                Assert.Equal(42, error.ErrorCode);
                Assert.Equal("Unknown test form", error.Message);
            }
        }

        [Theory]
        [InlineData("[\"engine down\"]")]
        [InlineData("<html><body>Bad Gateway</body></html>")]
        public void NextItemCalculationPostReportsAReplyOfAnotherShapeWithItsStatus(string reply)
        {
            using (var engine = new LocalEngine(HttpStatusCode.BadGateway, reply))
            {
                var error = Assert.Throws<HttpException>(() => new ExternalAdaptiveApiClient(engine.Url).NextItemCalculation
                    .Post<NextItemCalculationInputResource, AdaptiveResultResource>(new NextItemCalculationInputResource()));

                Assert.Equal(HttpStatusCode.BadGateway, error.StatusCode);
            }
        }

        private static ExternalAdaptiveRequest Request(string url) => new ExternalAdaptiveRequest
        {
            Source = url,
            RequestModel = new ExternalAdaptiveRequestModel
            {
                TestFormID = 12,
                SectionID = 3,
                ItemResponses = new[] { new ExternalAdaptiveUserResponses { ID = "3P100", AwardedMarks = 1 } }
            }
        };

        [Fact]
        public void GetNextItemOfAnAdaptiveSectionAsksTheEngine()
        {
            var reply = EngineReply.Replace("\"stoptestdelivery\":false,\"criticalerror\":false",
                                            "\"stoptestdelivery\":true,\"criticalerror\":true");
            using (var engine = new LocalEngine(HttpStatusCode.OK, reply))
            {
                var section = new ExamSection { SectionId = 3, IsAdaptive = true };

                var response = new QuestionPicker().GetNextItem(section, new UserResponseModel(), Request(engine.Url));
                engine.WaitForRequest();

                Assert.Equal("3P200", response.NextItems.Single().ItemId);
                Assert.Equal(2, response.NextItems.Single().TotalMark);
                Assert.Equal(0.75m, response.AlgorithmResponse.AbilityEstimate);
                Assert.True(response.IsEndOfSection);
                Assert.Equal(0, response.Errors.Single().ErrorCode);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void GetNextItemOfAnAdaptiveSectionNeedsAnEngineRequest(bool passItemIdAsTheClientDoes)
        {
            var section = new ExamSection { SectionId = 3, IsAdaptive = true };
            object additionalData = passItemIdAsTheClientDoes ? (object)"3P100" : Request("not a url");

            Assert.Throws<ArgumentException>(() => new QuestionPicker().GetNextItem(section, new UserResponseModel(), additionalData));
        }
    }
}
