// Stand-in for the central update web service, written from the updater's SOAP client proxy
// (ZALNOLIA.Updater.centralservice.UpdateService): answers its document/literal SOAP calls
//   GetAvailableUpdateVersions(token, programName, currentVersion) -> <Versions><Version>..</Version></Versions>
//   GetUpdate(token, programName, currentVersion, requiredVersion) -> the update zip (base64)
// from a packages folder: <folder>\<programName>\<version>.zip is served as it is, and a folder
// <folder>\<programName>\<version>\ is zipped with the version folder at the root of the zip.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace UpdateService
{
    public sealed class UpdateServiceHost : IDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Service = "http://tempuri.org/";

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _packagesFolder;
        private readonly string _token;
        private Thread _thread;

        public UpdateServiceHost(string prefix, string packagesFolder, string token)
        {
            _listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
            _packagesFolder = packagesFolder;
            _token = token ?? string.Empty;
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "UpdateServiceHost" };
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
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            if (context.Request.HttpMethod != "POST")
            {
                // A plain request (a connection check) gets a page saying what answers here.
                byte[] page = Encoding.UTF8.GetBytes("Update service stand-in");
                context.Response.ContentType = "text/plain";
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.Close();
                return;
            }

            XElement call;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                call = XDocument.Parse(reader.ReadToEnd()).Root.Element(Soap + "Body").Elements().First();
            }

            string method = call.Name.LocalName;
            Console.WriteLine("{0} {1}", method, string.Join(", ", call.Elements().Where(e => e.Name.LocalName != "token").Select(e => e.Name.LocalName + "=" + e.Value)));

            try
            {
                if (_token.Length > 0 && Value(call, "token") != _token)
                {
                    throw new InvalidOperationException("Invalid update token");
                }

                string programName = Value(call, "programName");
                decimal currentVersion = Number(call, "currentVersion");
                string result;
                switch (method)
                {
                    case "GetAvailableUpdateVersions":
                        result = new XElement("Versions", AvailableVersions(programName)
                            .Where(v => v > currentVersion)
                            .Select(v => new XElement("Version", v.ToString(CultureInfo.InvariantCulture)))).ToString(SaveOptions.DisableFormatting);
                        break;
                    case "GetUpdate":
                        result = Convert.ToBase64String(Package(programName, Number(call, "requiredVersion")));
                        break;
                    default:
                        throw new NotSupportedException("Unknown method " + method);
                }

                Reply(context, 200, new XElement(Service + (method + "Response"), new XElement(Service + (method + "Result"), result)));
            }
            catch (Exception e)
            {
                Console.WriteLine("Fault: " + e.Message);
                Reply(context, 500, new XElement(Soap + "Fault",
                    new XElement("faultcode", "soap:Server"),
                    new XElement("faultstring", e.Message)));
            }
        }

        private IEnumerable<decimal> AvailableVersions(string programName)
        {
            var programFolder = new DirectoryInfo(Path.Combine(_packagesFolder, programName));
            if (!programFolder.Exists)
            {
                return new decimal[0];
            }

            return programFolder.GetFileSystemInfos()
                .Select(entry => entry is FileInfo && entry.Extension == ".zip" ? Path.GetFileNameWithoutExtension(entry.Name) : entry.Name)
                .Select(name => decimal.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal version) ? (decimal?)version : null)
                .Where(version => version.HasValue)
                .Select(version => version.Value)
                .Distinct()
                .OrderBy(version => version);
        }

        private byte[] Package(string programName, decimal version)
        {
            string versionName = AvailableVersions(programName).FirstOrDefault(v => v == version).ToString(CultureInfo.InvariantCulture);
            string basePath = Path.Combine(_packagesFolder, programName, versionName);

            if (File.Exists(basePath + ".zip"))
            {
                return File.ReadAllBytes(basePath + ".zip");
            }

            if (!Directory.Exists(basePath))
            {
                throw new FileNotFoundException("No update " + version.ToString(CultureInfo.InvariantCulture) + " for " + programName);
            }

            string zipPath = Path.GetTempFileName();
            try
            {
                File.Delete(zipPath);
                ZipFile.CreateFromDirectory(basePath, zipPath, CompressionLevel.Optimal, true);
                return File.ReadAllBytes(zipPath);
            }
            finally
            {
                File.Delete(zipPath);
            }
        }

        private static string Value(XElement call, string name)
        {
            XElement element = call.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            return element == null ? null : element.Value;
        }

        private static decimal Number(XElement call, string name)
        {
            string value = Value(call, name);
            return value == null ? 0m : decimal.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static void Reply(HttpListenerContext context, int statusCode, XElement body)
        {
            var envelope = new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement(Soap + "Envelope",
                    new XAttribute(XNamespace.Xmlns + "soap", Soap.NamespaceName),
                    new XElement(Soap + "Body", body)));

            byte[] bytes;
            using (var stream = new MemoryStream())
            {
                using (var writer = new StreamWriter(stream, new UTF8Encoding(false)))
                {
                    envelope.Save(writer, SaveOptions.DisableFormatting);
                }

                bytes = stream.ToArray();
            }

            context.Response.StatusCode = statusCode;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
