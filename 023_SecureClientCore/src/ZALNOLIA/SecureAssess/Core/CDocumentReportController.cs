/*
 * Wraps a single CDocumentReport to produce a PDF report and show it. GeneratePDFDocuments checks
 * that the report exists, points the generator at the sitting folder under the application
 * directory and keeps the generated result in PdfInstance. ShowPdf then fills an HTML template
 * with that value and opens it through the shell, so it should run after a successful generation,
 * or it inserts an empty string.
 */
using System;
using System.Diagnostics;
using System.IO;
using ZALNOLIA.SecureAssess.Core.DocumentReport;
using SecureClientCore;
using SecureClientCore.Logging;

namespace ZALNOLIA.SecureAssess.Core
{
    /// <summary>
    /// Created for interface and data abstraction
    /// </summary>
    public class CDocumentReportController
    {
        private readonly CDocumentReport m_DocumentReportManager = new CDocumentReport();

        private string m_PdfInstance = "";
        private readonly string m_AliasingXml;
        public string PdfInstance
        {
            get { return m_PdfInstance; }
        }

        /// <summary>
        /// CDocumentReport Controller
        /// </summary>
        public CDocumentReportController()
        {

        }

        public string GeneratePDFDocuments(string dataXml, string controllerXml, string reportName, string languageCode, string AliasingXml, string clientName)
        {
            if (m_DocumentReportManager.IsAvailable(reportName, DocumentTypeConstants.Report))
            {
                string documentStoreFolder = AppDomain.CurrentDomain.BaseDirectory + SyncFilePaths.SITTING_FOLDER;

                // These settings are written onto the shared generator on every call, so each
                // generation uses the current aliasing XML and the same path for both store folder
                // and URL.
                m_DocumentReportManager.DocumentStoreFolder = documentStoreFolder;
                m_DocumentReportManager.AliasingXml = AliasingXml;
                m_DocumentReportManager.DocumentStoreUrl = m_DocumentReportManager.DocumentStoreFolder;
                m_PdfInstance = m_DocumentReportManager.GenerateDocumentReport(reportName, DocumentTypeConstants.Report, languageCode, dataXml, controllerXml, clientName);
                return m_PdfInstance;
            }

            // Reached when the named report is not available; PdfInstance keeps its previous
            // value.
            throw new CCoreException(EErrorCodes.NO_PDF_FILE_FOUND);
        }


        public string BuildReturn()
        {
            return m_DocumentReportManager.BuildReturn();
        }


        public void ShowPdf()
        {
            try
            {
                string reportControllerText = File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + @"htmlcode\reportcontroller.html");
                // The template's {0} and {1} both receive the instance; any literal braces in the
                // template must be doubled, or string.Format throws.
                reportControllerText = string.Format(reportControllerText, m_PdfInstance, m_PdfInstance);
                // A new GUID folder per call keeps earlier pages from being overwritten.
                string reportPath = AppDomain.CurrentDomain.BaseDirectory + @"\tempfiles\" + Guid.NewGuid() + @"\reportcontroller.html";
                Directory.CreateDirectory(Path.GetDirectoryName(reportPath));
                File.WriteAllText(reportPath, reportControllerText);
                ProcessStartInfo startInfo = new ProcessStartInfo(reportPath);
                startInfo.CreateNoWindow = false;
                // Shell execution opens the HTML file with its associated program.
                startInfo.UseShellExecute = true;
                startInfo.WindowStyle = ProcessWindowStyle.Normal;
                Process helpProcess = new Process();
                helpProcess.StartInfo = startInfo;
                helpProcess.Start();
            }
            catch (Exception ex)
            {
                // Any failure is logged, then rethrown as CCoreException carrying only the
                // original message.
                Logger.GetInstance().LogException(ex, Log.CLIENT_CATEGORY, ErrorCodes.APPLICATION_INTERNAL_APPLICATION_ERROR, (int)EErrorCodes.ERROR_APPLICATION_EXCEPTION);
                throw new CCoreException(ex.Message, EErrorCodes.ERROR_APPLICATION_EXCEPTION);
            }
        }
    }
}
