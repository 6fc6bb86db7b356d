using System;
using System.Diagnostics;
using System.IO;
using Aliasing.LIB;
using Xunit;
using ZALNOLIA.SecureAssess.Core.DocumentReport;

namespace SupportLibraries.Tests
{
    /// <summary>
    /// The report code joins its folders straight onto the application's base directory
    /// (BaseDirectory + @"assets\..."), which for the client's exe ends with a separator; the test
    /// host's does not, so the reports are made in an application domain set up like the client's.
    /// </summary>
    public sealed class ClientReports : MarshalByRefObject
    {
        private readonly CDocumentReport m_Reports = new CDocumentReport();

        public static ClientReports Create(string folder)
        {
            var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + Path.DirectorySeparatorChar };
            AppDomain domain = AppDomain.CreateDomain("client", null, setup);
            var reports = (ClientReports)domain.CreateInstanceAndUnwrap(typeof(ClientReports).Assembly.FullName, typeof(ClientReports).FullName);
            reports.Configure(folder, "http://127.0.0.1/reports/");
            return reports;
        }

        private void Configure(string folder, string url)
        {
            m_Reports.DocumentStoreFolder = folder;
            m_Reports.DocumentStoreUrl = url;
        }

        public string AliasingXml { set { m_Reports.AliasingXml = value; } }
        public string AliasingSharedFilePath { set { m_Reports.AliasingSharedFilePath = value; } }
        public string AliasingClientFilePath { set { m_Reports.AliasingClientFilePath = value; } }

        public bool IsAvailable(string report, string format) => m_Reports.IsAvailable(report, format);
        public string GenerateDocumentReport(string report, string format, string language, string xml, string controller, string client) => m_Reports.GenerateDocumentReport(report, format, language, xml, controller, client);
        public string ConcatenateReports(string[] names) => m_Reports.ConcatenateReports(names);
        public string BuildReturn() => m_Reports.BuildReturn();
    }

    public class DocumentReportTests
    {
        private const string Aliasing = "<aliasing><messages><message><name>Candidate Report</name><script>Statement of Results</script></message></messages></aliasing>";

        private static string ReportData(string first, string last, string reference, string score)
        {
            return "<reportdata><boundaries><closeboundary>Close</closeboundary></boundaries><candidate>"
                + "<candidateref>" + reference + "</candidateref><firstname>" + first + "</firstname><lastname>" + last + "</lastname>"
                + "<dateofbirth>2001-02-03</dateofbirth><gender>F</gender><score>" + score + "</score><outof>50</outof><percentage>84</percentage>"
                + "<grade>Merit</grade><passmark>25</passmark><passed>true</passed><assessmentname>Food Safety Level 2</assessmentname>"
                + "<keycode>KC7H2Q</keycode><assessmentref>FS2</assessmentref><centrename>Northgate College</centrename><centreref>NG01</centreref>"
                + "<datecomplete>2024-05-06</datecomplete></candidate></reportdata>";
        }

        private static ClientReports NewReports(out string folder)
        {
            folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            return ClientReports.Create(folder);
        }

        private static string FileOf(string folder, string url)
        {
            Assert.StartsWith("http://127.0.0.1/reports/", url);
            return Path.Combine(folder, url.Substring(url.LastIndexOf('/') + 1));
        }

        private static string Run(string program, string arguments)
        {
            var start = new ProcessStartInfo(program, arguments) { RedirectStandardOutput = true, UseShellExecute = false };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        private static string PdfText(string file) => Run("pdftotext", "-layout \"" + file + "\" -");

        [Fact]
        public void CandidateReportXml_BecomesAPdfWithTheCandidatesData()
        {
            ClientReports reports = NewReports(out string folder);
            reports.AliasingXml = Aliasing;

            string url = reports.GenerateDocumentReport("Candidate", CDocumentFormatType.PDF, "en", ReportData("Ada", "Lovelace", "CR-1001", "42"), null, "client");

            string text = PdfText(FileOf(folder, url));
            Assert.Contains("Statement of Results", text);
            Assert.Contains("Candidate: Ada Lovelace", text);
            Assert.Contains("Candidate Reference: CR-1001", text);
            Assert.Contains("Score: 42 / 50 (84%)", text);
            Assert.Contains("Result: Pass", text);
            Assert.Contains("<reportName>Candidate</reportName>", reports.BuildReturn());
        }

        [Fact]
        public void TwoReports_ConcatenateIntoOnePdf()
        {
            ClientReports reports = NewReports(out string folder);
            reports.AliasingXml = Aliasing;
            string first = reports.GenerateDocumentReport("Candidate", "pdf", "en", ReportData("Ada", "Lovelace", "CR-1001", "42"), null, "client");
            string second = reports.GenerateDocumentReport("ResultsSlips", "pdf", "en", ReportData("Alan", "Turing", "CR-1002", "47"), null, "client");

            string[] names = { Path.GetFileName(FileOf(folder, first)), "missing.pdf", Path.GetFileName(FileOf(folder, second)) };
            string joined = FileOf(folder, reports.ConcatenateReports(names));

            Assert.Matches(@"Pages:\s+2\n", Run("pdfinfo", "\"" + joined + "\""));
            string text = PdfText(joined);
            Assert.True(text.IndexOf("Ada Lovelace", StringComparison.Ordinal) < text.IndexOf("Alan Turing", StringComparison.Ordinal), text);
            Assert.Contains("Results Slip", text);
            Assert.Contains("<reportName>Concatenated</reportName>", reports.BuildReturn());
        }

        [Fact]
        public void WithoutAliasingXml_TheTermsComeFromTheAliasingFiles()
        {
            ClientReports reports = NewReports(out string folder);
            File.WriteAllText(Path.Combine(folder, "shared.xml"), Aliasing.Replace("<messages>", "<keywords/><messages>"));
            reports.AliasingSharedFilePath = Path.Combine(folder, "shared");
            reports.AliasingClientFilePath = Path.Combine(folder, "client");

            string url = reports.GenerateDocumentReport("Candidate", "pdf", "", ReportData("Grace", "Hopper", "CR-1003", "30"), null, "client");

            string text = PdfText(FileOf(folder, url));
            Assert.Contains("Statement of Results", text);
            Assert.Contains("Candidate: Grace Hopper", text);
        }

        [Theory]
        [InlineData("Candidate", "pdf", true)]
        [InlineData("EXAMSUMMARY", "PDF", true)]
        [InlineData("Candidate", "rtf", false)]
        [InlineData("NoSuchReport", "pdf", false)]
        public void OnlyReportsWithAStyleSheetForTheFormatAreAvailable(string report, string format, bool available)
        {
            ClientReports reports = NewReports(out string folder);

            Assert.Equal(available, reports.IsAvailable(report, format));
            if (!available)
            {
                Assert.Null(reports.GenerateDocumentReport(report, format, "en", ReportData("A", "B", "C", "1"), null, "client"));
                Assert.Empty(Directory.GetFiles(folder));
            }
        }
    }
}
