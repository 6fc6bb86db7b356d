using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IxviVex;
using ZALNOLIA.Utilities.Encryption;
using Xunit;

namespace SupportLibraries.Tests
{
    /// <summary>
    /// A small HTTP endpoint on 127.0.0.1 that records each request head and answers 200 "ok";
    /// given credentials it acts as a proxy that asks for them (407) until they come.
    /// </summary>
    internal sealed class LocalHttpEndpoint : IDisposable
    {
        private readonly TcpListener m_Listener;
        private readonly string m_ExpectedProxyAuthorization;
        public readonly List<string> RequestHeads = new List<string>();

        public LocalHttpEndpoint(string proxyUser = null, string proxyPassword = null, int port = 0)
        {
            m_Listener = new TcpListener(IPAddress.Loopback, port);
            if (proxyUser != null)
            {
                m_ExpectedProxyAuthorization = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(proxyUser + ":" + proxyPassword));
            }
            m_Listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)m_Listener.LocalEndpoint).Port;

        private void Serve()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = m_Listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        var head = new StringBuilder();
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        string line;
                        while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                        {
                            head.AppendLine(line);
                        }
                        string text = head.ToString();
                        lock (RequestHeads)
                        {
                            RequestHeads.Add(text);
                        }
                        bool authorised = m_ExpectedProxyAuthorization == null || text.Contains("Proxy-Authorization: " + m_ExpectedProxyAuthorization);
                        string response = authorised
                            ? "HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\nProxy-Connection: close\r\n\r\nok"
                            : "HTTP/1.1 407 Proxy Authentication Required\r\nProxy-Authenticate: Basic realm=\"proxy\"\r\nContent-Length: 0\r\nConnection: close\r\nProxy-Connection: close\r\n\r\n";
                        byte[] bytes = Encoding.ASCII.GetBytes(response);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch (Exception)
            {
                // listener stopped
            }
        }

        public string[] Heads()
        {
            lock (RequestHeads)
            {
                return RequestHeads.ToArray();
            }
        }

        public void Dispose()
        {
            m_Listener.Stop();
        }
    }

    public class ProxyProviderTests
    {
        private const string EncryptionPassword = "proxy-key";
        private const string ServerUrl = "http://exam-server.test/ping";

        private static string ProxyXml(string server, string port, string user, string password)
        {
            string encrypted = string.IsNullOrEmpty(password) ? "" : new CEncryption().Encrypt(password, EncryptionPassword, false);
            return "<proxy><useProxy>true</useProxy><server>" + server + "</server><port>" + port + "</port><validationRequired>false</validationRequired><user>" + user + "</user><password>" + encrypted + "</password></proxy>";
        }

        private static string Get(string url, IWebProxy proxy)
        {
            WebRequest request = WebRequest.Create(url);
            request.Proxy = proxy;
            using (WebResponse response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void ProxyXmlNamingALocalProxy_RequestsGoThroughIt()
        {
            using (var proxy = new LocalHttpEndpoint())
            {
                var provider = new CWebProxyProvider(ServerUrl, ProxyXml("127.0.0.1", proxy.Port.ToString(), "", ""), EncryptionPassword);

                Assert.Equal(new Uri("http://127.0.0.1:" + proxy.Port + "/"), provider.Proxy.Address);
                Assert.Equal("ok", Get(ServerUrl, provider.Proxy));
                Assert.All(proxy.Heads(), head => Assert.StartsWith("GET " + ServerUrl + " HTTP/1.1", head));
                Assert.Equal(2, proxy.Heads().Length);
            }
        }

        [Fact]
        public void WithoutProxySettings_TheServerIsReachedDirectly()
        {
            using (var server = new LocalHttpEndpoint())
            {
                string url = "http://127.0.0.1:" + server.Port + "/ping";
                var provider = new CWebProxyProvider(url, EncryptionPassword);

                Assert.Equal("Connection Success", provider.autoProxyResult);
                Assert.Null(provider.Proxy.Address);
                Assert.Equal("ok", Get(url, provider.Proxy));
                Assert.All(server.Heads(), head => Assert.StartsWith("GET /ping HTTP/1.1", head));
            }
        }

        [Fact]
        public void ProxyAskingForCredentials_GetsTheDecryptedPasswordAndProxyXmlKeepsItEncrypted()
        {
            using (var proxy = new LocalHttpEndpoint("alice", "s3cret"))
            {
                var provider = new CWebProxyProvider(ServerUrl, ProxyXml("127.0.0.1", proxy.Port.ToString(), "alice", "s3cret"), EncryptionPassword);

                Assert.StartsWith("Error", provider.manualProxyResult);
                Assert.Equal("Connection Success", provider.authenticationProxyResult);
                var credentials = (NetworkCredential)provider.Proxy.Credentials;
                Assert.Equal("alice", credentials.UserName);
                Assert.Equal("s3cret", credentials.Password);
                Assert.Contains("<validationRequired>true</validationRequired>", provider.ProxyXml);
                Assert.DoesNotContain("s3cret", provider.ProxyXml);

                // The saved settings work again as given.
                var again = new CWebProxyProvider(ServerUrl, provider.ProxyXml, EncryptionPassword);
                Assert.Equal("s3cret", again.proxyPassword);
                Assert.Equal("Connection Success", again.authenticationProxyResult);
            }
        }

        [Fact]
        public void ProxyRefusingTheCredentials_IsNotGiven()
        {
            using (var proxy = new LocalHttpEndpoint("alice", "right"))
            {
                var provider = new CWebProxyProvider(ServerUrl, ProxyXml("127.0.0.1", proxy.Port.ToString(), "alice", "wrong"), EncryptionPassword);

                Assert.StartsWith("Error", provider.manualProxyResult);
                Assert.StartsWith("Error", provider.authenticationProxyResult);
                var error = Assert.Throws<WebException>(() => provider.Proxy);
                Assert.Equal("There was an error generating a proxy object", error.Message);
            }
        }

        [Theory]
        [InlineData("<proxy><server></server><port>8080</port><user/><password/></proxy>")]
        [InlineData("<proxy><server>127.0.0.1</server><port></port><user/><password/></proxy>")]
        public void IncompleteProxyXml_IsRejected(string proxyXml)
        {
            var error = Assert.ThrowsAny<Exception>(() => new CWebProxyProvider(ServerUrl, proxyXml, EncryptionPassword));
            Assert.Equal("The proxyXmlData is supplied but is invalid", error.Message);
        }

        [Fact]
        public void SavedProxyThatWasDownAtStart_IsUsedOnceItIsUp()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var provider = new CWebProxyProvider(ServerUrl, ProxyXml("127.0.0.1", port.ToString(), "", ""), EncryptionPassword);
            Assert.StartsWith("Error", provider.manualProxyResult);

            using (new LocalHttpEndpoint(port: port))
            {
                Assert.Equal(new Uri("http://127.0.0.1:" + port + "/"), provider.Proxy.Address);
                Assert.Contains("<server>127.0.0.1</server><port>" + port + "</port>", provider.ProxyXml);
            }
        }
    }
}
