// Stand-in for the exam server, written from the secure client's admin console log in and the calls right
// after it: an HTTP listener answering, from its own centres and users,
//   GET  <CMS_PORTAL>api/keycode?keycode=K...        -> <Client><ClientName/><Url/></Client> of K's centre
//   GET  .../delivery/getdeliveryurl?testKeyCode=K   -> {"deliveryUrl": the centre's server}
//   POST <url><suffix>/api/v2/SecureClientPermission/       (Basic) -> {"Value":{"HasAccess":..}} or 401
//   GET  <url><suffix>/api/v2/SecureClientPermission/Token/ (Basic) -> {"Response":[{"Token":..}]}, 401 or 403
//   SOAP Ping, and GetOfflineDistributionSettingForToken(token) -> the offline distribution setting of the
//        token's centre as <response errorCode="0"><result><return>true|false</return></result></response>.
// A keycode is six characters and the centre's suffix (as the client reads it). A centre's server is
// <url><suffix>/secureassess/. Other SOAP operations get a fault.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using System.Xml.Linq;

namespace ExamServer
{
    public sealed class ExamServerHost : IDisposable
    {
        private const string PermissionPath = "api/v2/SecureClientPermission/";
        private const string TokenPath = PermissionPath + "Token/";
        private const int KeycodePrefixLength = 6;

        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _prefix;
        private readonly List<Centre> _centres;
        private readonly Dictionary<string, Centre> _tokens = new Dictionary<string, Centre>();
        private readonly JavaScriptSerializer _json = new JavaScriptSerializer();
        private Thread _thread;

        public ExamServerHost(string prefix, IEnumerable<Centre> centres)
        {
            _prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
            _listener.Prefixes.Add(_prefix);
            _centres = centres.ToList();
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "ExamServerHost" };
            _thread.Start();
        }

        public void Dispose()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }

            _listener.Close();
        }

        // The centre's server, as the CMS names it.
        private string ServerUrl(Centre centre)
        {
            return _prefix + centre.Suffix + "/secureassess/";
        }

        private void Listen()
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

                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Request failed: " + e.Message);
                    context.Response.Abort();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            Console.WriteLine("{0} {1}", request.HttpMethod, request.Url);
            Centre permissionCentre = CentreOfPath(path, PermissionPath), tokenCentre = CentreOfPath(path, TokenPath);

            if (request.HttpMethod == "GET" && path.EndsWith("/api/keycode", StringComparison.OrdinalIgnoreCase))
            {
                Centre centre = CentreOfKeycode(request.QueryString["keycode"]);
                if (centre == null)
                {
                    Reply(context, 404, "text/plain", "Unknown keycode");
                    return;
                }

                var client = new XElement("Client", new XElement("ClientName", centre.Name), new XElement("Url", ServerUrl(centre)));
                Reply(context, 200, "application/xml", client.ToString(SaveOptions.DisableFormatting));
            }
            else if (request.HttpMethod == "GET" && path.EndsWith("/delivery/getdeliveryurl", StringComparison.OrdinalIgnoreCase))
            {
                Centre centre = CentreOfKeycode(request.QueryString["testKeyCode"]);
                if (centre == null)
                {
                    Reply(context, 404, "text/plain", "Unknown keycode");
                    return;
                }

                Reply(context, 200, "application/json", _json.Serialize(new Dictionary<string, string> { { "deliveryUrl", ServerUrl(centre) } }));
            }
            else if (request.HttpMethod == "POST" && permissionCentre != null)
            {
                User user = Authorised(request, permissionCentre);
                if (user == null)
                {
                    Reply(context, 401, "text/plain", "Invalid user name or password");
                    return;
                }

                Reply(context, 200, "application/json", _json.Serialize(new { Value = new { HasAccess = user.HasAccess } }));
            }
            else if (request.HttpMethod == "GET" && tokenCentre != null)
            {
                User user = Authorised(request, tokenCentre);
                if (user == null || !user.HasAccess)
                {
                    Reply(context, user == null ? 401 : 403, "text/plain", user == null ? "Invalid user name or password" : "No access");
                    return;
                }

                string token = Guid.NewGuid().ToString("N");
                _tokens[token] = tokenCentre;
                Reply(context, 200, "application/json", _json.Serialize(new { Response = new[] { new { Token = token } } }));
            }
            else if (request.HttpMethod == "POST")
            {
                AnswerSoap(context);
            }
            else
            {
                Reply(context, 404, "text/plain", "Not served by the exam-server stand-in");
            }
        }

        private void AnswerSoap(HttpListenerContext context)
        {
            XElement call;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                call = XDocument.Parse(reader.ReadToEnd()).Root.Element(Soap + "Body").Elements().First();
            }

            string method = call.Name.LocalName;
            string result;
            switch (method)
            {
                case "Ping":
                    result = DateTime.UtcNow.ToString("o");
                    break;
                case "GetOfflineDistributionSettingForToken":
                    string token = call.Elements().Where(e => e.Name.LocalName == "token").Select(e => e.Value).FirstOrDefault() ?? string.Empty;
                    result = _tokens.TryGetValue(token, out Centre centre)
                        ? new XElement("response", new XAttribute("errorCode", 0),
                            new XElement("result", new XElement("return", centre.OfflineDistribution ? "true" : "false"))).ToString(SaveOptions.DisableFormatting)
                        : new XElement("response", new XAttribute("errorCode", 1)).ToString(SaveOptions.DisableFormatting);
                    break;
                default:
                    ReplySoap(context, 500, new XElement(Soap + "Fault",
                        new XElement("faultcode", "soap:Client"),
                        new XElement("faultstring", method + " is not served by the exam-server stand-in")));
                    return;
            }

            XNamespace service = call.Name.Namespace;
            ReplySoap(context, 200, new XElement(service + (method + "Response"), new XElement(service + (method + "Result"), result)));
        }

        private Centre CentreOfKeycode(string keycode)
        {
            if (keycode == null || keycode.Length <= KeycodePrefixLength)
            {
                return null;
            }

            string suffix = keycode.Substring(KeycodePrefixLength);
            return _centres.FirstOrDefault(c => string.Equals(c.Suffix, suffix, StringComparison.OrdinalIgnoreCase));
        }

        private Centre CentreOfPath(string path, string below)
        {
            string basePath = new Uri(_prefix).AbsolutePath;
            return _centres.FirstOrDefault(c => string.Equals(path, basePath + c.Suffix + "/" + below, StringComparison.OrdinalIgnoreCase));
        }

        // The user of the Basic authorisation whose password matches, or null.
        private static User Authorised(HttpListenerRequest request, Centre centre)
        {
            string header = request.Headers["Authorization"] ?? string.Empty;
            if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            string credentials;
            try
            {
                credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return null;
            }

            int colon = credentials.IndexOf(':');
            if (colon < 0)
            {
                return null;
            }

            string name = credentials.Substring(0, colon);
            string password = credentials.Substring(colon + 1);
            return centre.Users.FirstOrDefault(u => u.Name.Length > 0 && string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase) && u.Password == password);
        }

        private static void Reply(HttpListenerContext context, int statusCode, string contentType, string body)
        {
            byte[] bytes = new UTF8Encoding(false).GetBytes(body);
            context.Response.StatusCode = statusCode;
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static void ReplySoap(HttpListenerContext context, int statusCode, XElement body)
        {
            var envelope = new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", Soap.NamespaceName),
                new XElement(Soap + "Body", body));
            Reply(context, statusCode, "text/xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + envelope.ToString(SaveOptions.DisableFormatting));
        }

        public sealed class Centre
        {
            public Centre(string suffix, string name, bool offlineDistribution, IEnumerable<User> users)
            {
                Suffix = suffix;
                Name = name;
                OfflineDistribution = offlineDistribution;
                Users = users.ToList();
            }

            public string Suffix { get; }

            public string Name { get; }

            public bool OfflineDistribution { get; }

            public IList<User> Users { get; }
        }

        public sealed class User
        {
            public User(string name, string password, bool hasAccess)
            {
                Name = name;
                Password = password;
                HasAccess = hasAccess;
            }

            public string Name { get; }

            public string Password { get; }

            public bool HasAccess { get; }
        }
    }
}
