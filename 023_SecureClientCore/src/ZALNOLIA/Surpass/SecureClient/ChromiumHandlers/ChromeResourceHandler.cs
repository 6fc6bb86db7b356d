/*
 * A base resource handler for helpers that build responses as strings. GenerateStreamFromString
 * turns text into a readable stream positioned at its start. The other two helpers build text made
 * of <op_path>, <op_response> and <op_success> or <op_fail> sections. Each section holds
 * JavaScript that sets properties on the object named by serviceName and then calls that object's
 * onreadystatechange. GetSoapErrorResponse fills its failure section with a fixed SOAP fault and
 * status 500, and wraps the text in a DataProcessResult.
 */
using System.IO;
using System.Text;
using System.Web;
using ZALNOLIA.Surpass.SecureClient.ChromiumHandlers.Results;
using CefSharp;
using SecureClientCore;

namespace ZALNOLIA.Surpass.SecureClient.ChromiumHandlers
{
    public class ChromeResourceHandler : ResourceHandler
    {
        internal ChromeResourceHandler()
        {
            // With this flag set, the base ResourceHandler disposes the assigned Stream once it
            // has been sent.
            this.AutoDisposeStream = true;
        }

        protected internal Stream GenerateStreamFromString(string s)
        {
            MemoryStream stream = new MemoryStream();
            // The writer is not disposed, because that would close the MemoryStream. Flush pushes
            // the text into the stream, which then gets the writer's default UTF-8 encoding.
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        protected internal string WrapTextToAsmxResponse(string serviceName, string text)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<op_path>" + serviceName + "</op_path>");
            sb.Append("<op_response>" + serviceName + ".onreadystatechange = function() { };</op_response>");
            sb.Append("<op_success>");
            sb.Append("var parser = new DOMParser();");
            // The text is HtmlEncoded, so quotes and angle brackets appear as entities inside the
            // single-quoted JavaScript literal.
            sb.Append("var xmlDoc = parser.parseFromString('" + HttpUtility.HtmlEncode(text) + "','text/xml');");
            sb.Append("</op_success>");
            // responseXML and readyState are assigned before onreadystatechange is invoked, so the
            // handler sees their final values.
            sb.Append("<op_success>" + serviceName + ".responseXML = xmlDoc;</op_success>");
            sb.Append("<op_success>" + serviceName + ".readyState = 4;</op_success>");
            sb.Append("<op_success>" + serviceName + ".onreadystatechange();</op_success>");
            return sb.ToString();
        }

        protected internal DataProcessResult GetSoapErrorResponse(string serviceName)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<op_path>" + serviceName + "</op_path>");
            sb.Append("<op_response>" + serviceName + ".onreadystatechange = function() { };</op_response>");
            sb.Append("<op_fail>");

            sb.Append("var parser = new DOMParser();");
            // The fault envelope is a fixed constant, so every call yields the same fault text,
            // and only serviceName varies.
            sb.Append("var xmlDoc = parser.parseFromString('" + HttpUtility.HtmlEncode("<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><soap:Fault><faultcode>soap:Server</faultcode><faultstring>Soap Error</faultstring></soap:Fault></soap:Body></soap:Envelope>") + "','text/xml');");
            sb.Append("var err_detail = xmlDoc.getElementsByTagName(\"soap:Body\")[0].getElementsByTagName(\"soap:Fault\")[0];");

            // Status, statusText and responseXML are set before onreadystatechange is invoked, so
            // the handler reads the error state.
            sb.Append(serviceName + ".status = 500;");
            sb.Append(serviceName + ".statusText = \"INTERNAL SERVER ERROR\";");
            sb.Append(serviceName + ".responseXML = xmlDoc;");

            sb.Append("var event;");
            sb.Append("if (typeof(Event) === 'function') {");
            sb.Append("    event = new Event(\"onreadystatechange\")");
            sb.Append("} else {");
            sb.Append("    event = document.createEvent(\"HTMLEvents\");");
            sb.Append("    event.initEvent(\"onreadystatechange\", true, true);");
            sb.Append("}");
            sb.Append(serviceName + ".onreadystatechange();");

            sb.Append("</op_fail>");

            return DataProcessResult.FromString(sb.ToString());
        }
    }
}
