using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SecureClientCore.Handshake;
using SecureClientCore.Utility;
using SecureClientCore.Web;
using Xunit;

namespace SecureClientCore.Tests
{
    /// <summary>
    /// The keycode pre-check the assessment service client posts (REST, JSON) to the delivery site before it validates
    /// a keycode, answered by a listener on 127.0.0.1.
    /// </summary>
    public class WebClientTests
    {
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void PreCheckPostsTheKeycodeToTheDeliverySiteAndReturnsItsAnswer()
        {
            int port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            string path = null, body = null;
            Task serve = Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                path = context.Request.Url.AbsolutePath;
                using (var reader = new StreamReader(context.Request.InputStream))
                    body = reader.ReadToEnd();
                byte[] answer = System.Text.Encoding.UTF8.GetBytes(
                    JsonConvert.SerializeObject(new { ErrorCode = 0, RequiresSecureClient = true, Challenge = "c-123" }));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            });

            IConstants constants = new CConstantsFactory().GetConstants();
            string deliveryRoot = constants.DELIVERY_ROOT;
            try
            {
                constants.DELIVERY_ROOT = $"http://127.0.0.1:{port}/delivery";
                var service = CAssessmentServiceWeb.CreateInstance($"http://127.0.0.1:{port}/AssessmentService.asmx");

                var response = JsonConvert.DeserializeObject<PreCheckResponse>(service.PreCheck("KC-ABC123", "SecureClient", 2));

                Assert.True(serve.Wait(10000));
                Assert.Equal("/delivery/precheck/secureclient/clientapp", path);
                JObject sent = JObject.Parse(body);
                Assert.Equal("KC-ABC123", (string)sent["keycode"]);
                Assert.Equal("SecureClient", (string)sent["clientAppName"]);
                Assert.Equal(2, (int)sent["hashingConfigId"]);
                Assert.True(response.RequiresSecureClient);
                Assert.Equal("c-123", response.Challenge);
            }
            finally
            {
                constants.DELIVERY_ROOT = deliveryRoot;
                listener.Close();
            }
        }

        [Theory]
        [InlineData("", 1)]
        [InlineData(null, 1)]
        [InlineData("SecureClient", 0)]
        public void PreCheckRefusesAMissingClientNameOrHashingConfiguration(string clientAppName, int hashingConfigId)
        {
            var service = CAssessmentServiceWeb.CreateInstance("http://127.0.0.1:9/AssessmentService.asmx");

            Assert.Throws<ArgumentException>(() => service.PreCheck("KC-ABC123", clientAppName, hashingConfigId));
        }
    }
}
