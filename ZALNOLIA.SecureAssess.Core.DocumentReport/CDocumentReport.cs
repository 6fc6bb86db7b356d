/*
 * Generates report documents by running report and controller XML through XSLT stylesheets,
 * rewriting the result with alias terms, rendering it to PDF in a document store folder and
 * handing back a URL. CDocumentReport scans the shared stylesheet folders when constructed to
 * learn which report name and format pairs exist. Each GenerateDocumentReport call then creates a
 * CReportBuilder, which purges old store files, loads alias terms and the stylesheet, and builds
 * one file. Every generated or concatenated document is recorded in a ServiceReturn, whose
 * BuildReturn serializes the accumulated list as XML. The store folder, store URL and aliasing
 * settings must be set through the properties before generating.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml.Serialization;
using TallComponents.PDF;
using TallComponents.PDF.Layout;
using TallComponents.PDF.Layout.Shapes;
using TallComponents.PDF.Layout.Paragraphs;
using Aliasing.LIB;

namespace ZALNOLIA.SecureAssess.Core.DocumentReport
{
	public class CDocumentReportName
	{
			
		public const string None = "None";
		public const string Candidate = "Candidate";
		public const string CandidateBreakdown = "CandidateBreakdown";
		public const string CandidateBreakdownByWizard = "CandidateBreakdownByWizard";
		public const string ExamBreakdown = "ExamBreakdown";
        public const string ExamBreakdownByWizard = "ExamBreakdownByWizard";
		public const string ExamSummary = "ExamSummary";
		public const string ExamSummaryByWizard = "ExamSummaryByWizard";
		public const string InvigilatorAttendanceRegister = "InvigilatorAttendanceRegister";
        public const string InvigilatorSupervision = "InvigilatorSupervision";
        public const string InvigilatorAssessmentKeycode1PerPage = "InvigilatorAssessmentKeycode1PerPage";
        public const string InvigilatorAssessmentMultipleKeycodesPerPage = "InvigilatorAssessmentMultipleKeycodesPerPage";
        public const string ResultsSlips = "ResultsSlips";
        public const string ResultsSlipsByWizard = "ResultsSlipsByWizard";
	}
    
	public class CDocumentFormatType
	{

		public const string PDF = "pdf";
		
	}
	
	public class CDocumentReport
	{
		private string m_DocumentStoreUrl;
		private string m_DocumentStoreFolder;
        private string m_AliasingLanguageXml;
        private string m_AliasingSharedFilePath;
        private string m_AliasingClientFilePath;

		public string DocumentStoreUrl
		{
			get { return m_DocumentStoreUrl; }
			set { m_DocumentStoreUrl = value; }
		}
		public string DocumentStoreFolder
		{
			get { return m_DocumentStoreFolder; }
			set { m_DocumentStoreFolder = value; }
		}
        public string AliasingLanguageXml
        {
            get { return m_AliasingLanguageXml; }
            set { m_AliasingLanguageXml = value; }
        }
        public string AliasingSharedFilePath
        {
            get { return m_AliasingSharedFilePath; }
            set { m_AliasingSharedFilePath = value; }
        }
        public string AliasingClientFilePath
        {
            get { return m_AliasingClientFilePath; }
            set { m_AliasingClientFilePath = value; }
        }
        public string AliasingXml
        {
            get { return m_AliasingXml; }
            set { m_AliasingXml = value; }
        }

        private string m_AliasingXml = string.Empty;
		private ServiceReturn m_ServiceReturn = new ServiceReturn();
		/// <summary>
		/// Maps a lowercased report name to the lowercased format folder names holding a stylesheet
		/// of that name, so lookups ignore case.
		/// </summary>
		private Dictionary<string, List<string >> m_AvailableReports = new Dictionary<string, List<string>>();

		public CDocumentReport()
		{
			TallComponents.Licensing.LicenseCollection.Add("TallPDF.NET 3.0 Web Redistribution Key", "YOUR_TALLPDF_LICENSE_KEY");
			// Directory.GetDirectories throws if the stylesheet root folder is missing, so
			// construction fails without it.
			loadAllAvailableReportFormats();
		}
		
		/// <summary>
		/// Each subfolder name is a format and each file name without extension is a report name;
		/// for example XmlStyleSheets\pdf\ExamSummary.xslt adds "pdf" to the "examsummary" entry.
		/// Any file counts, not only .xslt, and the same format is added again for files sharing a
		/// name.
		/// </summary>
		private void loadAllAvailableReportFormats()
		{
			string StyleSheetRootPath = AppDomain.CurrentDomain.BaseDirectory + "\\assets\\shared\\DocumentReport\\XmlStyleSheets";
			string[] AvailableDirectories = Directory.GetDirectories(StyleSheetRootPath);
			
			foreach (string Directory in AvailableDirectories)
			{
				string Format = Path.GetFileName(Directory).ToLower();
				string[] XslStyleSheets = System.IO.Directory.GetFiles(Directory);
				foreach (string StyleSheet in XslStyleSheets)
				{
					string Name = Path.GetFileNameWithoutExtension(StyleSheet).ToLower();
					if (m_AvailableReports.ContainsKey(Name) == true)
					{
						List<string> Temp = m_AvailableReports[Name];
						Temp.Add(Format);
						m_AvailableReports[Name] = Temp;
					}
					else m_AvailableReports.Add(Name,new List<string> { Format });
				}
			}
		}
		/// <summary>
		/// Returns an empty array, not null, for unknown reports; a null ReportName throws from
		/// ToLower.
		/// </summary>
		public string[] GetAvailableFormats(string ReportName)
		{
            string[] availableReports = new string[0];
            if (m_AvailableReports.ContainsKey(ReportName.ToLower())) return m_AvailableReports[ReportName.ToLower()].ToArray();
		    else return availableReports;


		}
		/// <summary>
		/// Only the shared stylesheet folders feed this check, so a client-specific stylesheet is
		/// used only when a shared one with the same name and format exists.
		/// </summary>
		public bool IsAvailable(string ReportName, string Format)
		{
			if (m_AvailableReports.ContainsKey(ReportName.ToLower()) == true)
			{
				List<string> FormatList = m_AvailableReports[ReportName.ToLower()];
				if (FormatList.Contains(Format.ToLower()) == true)
					return true;
				else return false;
			}
			else return false;
		}
		
		/// <summary>
		/// Returns null when the pair is unavailable. Format reaches the builder with its original
		/// casing, and Build matches it exactly against "pdf", so "PDF" passes this check but
		/// yields a null URL.
		/// </summary>
		public string GenerateDocumentReport(string ReportName, string Format, string LanguageCode, string ReportXml, string Controller, string clientName)
		{
			if (IsAvailable(ReportName, Format) == true)
			{
                CReportBuilder reportBuilder;
                // A non-empty AliasingXml is parsed directly; otherwise the builder asks the
                // aliasing manager for terms using the language XML and the shared and client
                // paths.
                if (string.IsNullOrEmpty(m_AliasingXml))
                {
                    reportBuilder = new CReportBuilder(ReportName, Format, LanguageCode, m_DocumentStoreFolder, m_DocumentStoreUrl,m_AliasingLanguageXml,m_AliasingSharedFilePath,m_AliasingClientFilePath,clientName);
                }
                else
                {
                    reportBuilder = new CReportBuilder(ReportName, Format, LanguageCode, m_DocumentStoreFolder, m_DocumentStoreUrl, m_AliasingXml,clientName);
                }

                documentReport doc = reportBuilder.Build(ReportXml, Controller, clientName);
				// Recorded even when the URL is null, so BuildReturn lists every build that passed
				// the availability check.
				m_ServiceReturn.Add(doc);
				return doc.urlToDocument;
			}
			else return null;
		}
		
		/// <summary>
		/// Files missing from the store folder are skipped without error; the output is written
		/// even when no pages were added.
		/// </summary>
		public string ConcatenateReports(string[] ReportFileNames)
		{
			Document concatenatedReports = new Document();
			foreach (string reportFile in ReportFileNames)
			{
                string file = Path.Combine(m_DocumentStoreFolder, reportFile);
                if (File.Exists(file))
                {
                    // Opened once only to read the page count and size; the width and height of
                    // page 0 are reused for every copied page.
                    PageShape pageShape = new PageShape(file, 0, "");
                    for (int i = 0; i < pageShape.PageCount; ++i)
                    {
                        PageShape pageToAdd = new PageShape(file, i, "");
                        Drawing drawing = new Drawing(pageShape.Width, pageShape.Height);
                        drawing.Shapes.Add(pageToAdd);
                        Area area = new Area(0, pageShape.Height, pageShape.Width, pageShape.Height);
                        area.Paragraphs.Add(drawing);
                        // Each source page becomes its own section on a new page, with the page
                        // drawn as a background area.
                        Section section = new Section();
                        section.PageSize = new PageSize(pageShape.Width, pageShape.Height);
                        section.StartOnNewPage = true;
                        section.BackgroundAreas.Add(area);
                        concatenatedReports.Sections.Add(section);
                    } 
                    
                }
			}

            string concatFileName = Guid.NewGuid().ToString() + ".pdf";
            string fullPath = Path.Combine(m_DocumentStoreFolder,concatFileName);
            // The trailing slash is trimmed so the join has exactly one: "/reports/" and "a.pdf"
            // give "/reports/a.pdf".
            string url = m_DocumentStoreUrl.TrimEnd('/') + "/" + concatFileName;
            using (FileStream outputStream = new FileStream(fullPath, FileMode.Create))
            {
                concatenatedReports.Write(outputStream);
                outputStream.Flush();
                outputStream.Close();
            }

            documentReport report = new documentReport
            {
                reportInstanceName = concatFileName,
                reportName = "Concatenated",
                urlToDocument = url
            };

            m_ServiceReturn.Add(report);

			return url;
		}
		
		public string BuildReturn()
		{
			return m_ServiceReturn.BuildReturn();
		}
	}

	/// <summary>
	/// Collects document records across calls on one CDocumentReport and serializes them as a
	/// documentReports list.
	/// </summary>
	public class ServiceReturn
	{
		List<documentReport> m_DocumentReturns = new List<documentReport>();

        public void Add(documentReport document)
		{
			m_DocumentReturns.Add(document);
		}
		
		public string BuildReturn()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(List<documentReport>), new XmlRootAttribute { ElementName = "documentReports" });
			TextWriter textWriter = new StringWriter();
			serializer.Serialize(textWriter, m_DocumentReturns);
			
            // we don't want ?xml version="1.0" encoding="utf-16"? at the start of the xml
            string before = textWriter.ToString();
            // XmlSerializer also writes namespace attributes on the root, so the root is rebuilt
            // from the text between the first opening and the last closing documentReport tags.
            int i = before.IndexOf("<documentReport>");
            int j = before.LastIndexOf("</documentReport>");
            // An empty list produces no documentReport element, so i is -1 and an empty root is
            // returned.
            if (i < 0 || j < i) return "<documentReports></documentReports>";
			
			// Substring stops just before the last closing tag, which is why that tag is appended
			// again here.
			string completeObject = "<documentReports>" + before.Substring(i,j-i) + "</documentReport></documentReports>";
			return completeObject; 
		}
	}
	
	class HouseKeeper
	{
		/// <summary>
		/// Runs each time a CReportBuilder is constructed and deletes every file in the store,
		/// concatenated outputs included, whose creation time is more than 12 hours before now; at
		/// 18:00 the cutoff is 06:00 that day.
		/// </summary>
		public static void Run(string DocumentStore)
		{
			// we only need to housekeep when the document store is a directory
			// this folder should only ever contain printed reports
			if (Directory.Exists(DocumentStore))
			{
				string[] files = Directory.GetFiles(DocumentStore, "*.*");
				
				DateTime Today = DateTime.Now;
							
				Today = Today.AddHours(-12);
				
				for (int i=0; i < files.Length; i++)
				{
					DateTime Created = new FileInfo(files[i]).CreationTime;
					
					if (Created < Today) File.Delete(files[i]);
				}
			}
		}
	}

	/// <summary>
	/// Holds the settings for one build; the constructor purges the store and loads alias terms and
	/// the stylesheet, then Build produces the file.
	/// </summary>
	class CReportBuilder
	{
		private string m_ReportName;
		private string m_Format;
		private string m_Language;
		private XslCompiledTransform m_TransformationStyleSheet;
		private string m_DocumentStoreFolder;
		private string m_DocumentStoreUrl;
		private XPathDocument m_AliasingXml;
        private string m_AliasingLanguageXml;
        private string m_AliasingSharedFilePath;
        private string m_AliasingClientFilePath;


		public CReportBuilder(string ReportName, string Format, string Language, string DocumentStoreFolder, string DocumentStoreUrl,string AliasingLanguageXml,string AliasingSharedFilePath,string AliasingClientFilePath,string clientName)
		{
			m_ReportName = ReportName;
			m_Format = Format;
			m_Language = Language;
			m_DocumentStoreFolder = DocumentStoreFolder;
			m_DocumentStoreUrl = DocumentStoreUrl;
            m_AliasingLanguageXml = AliasingLanguageXml;
            m_AliasingSharedFilePath = AliasingSharedFilePath;
            m_AliasingClientFilePath = AliasingClientFilePath;
			HouseKeeper.Run(m_DocumentStoreFolder);
			getAliasingXml();
            getTransformationStyleSheet(clientName);
		}

        public CReportBuilder(string ReportName, string Format, string Language, string DocumentStoreFolder, string DocumentStoreUrl, string AliasingXml,string clientName)
        {
            m_ReportName = ReportName;
            m_Format = Format;
            m_Language = Language;
            m_DocumentStoreFolder = DocumentStoreFolder;
            m_DocumentStoreUrl = DocumentStoreUrl;
            HouseKeeper.Run(m_DocumentStoreFolder);
            // The supplied alias XML is parsed as is, so the aliasing manager is not consulted on
            // this path.
            StringReader aliasingText = new StringReader(AliasingXml);
            m_AliasingXml = new XPathDocument(aliasingText);
            getTransformationStyleSheet(clientName);
        }

		private void getAliasingXml()
		{
			// The manager is a shared instance, so its paths and language XML are set on every
			// call before terms are requested, overwriting values left by earlier builds.
			IAliasingManager aliasManager = CAliasingManager.Instance;
            aliasManager.ClientPath = m_AliasingClientFilePath;
            aliasManager.SharedPath = m_AliasingSharedFilePath;
            aliasManager.LanguageXml = m_AliasingLanguageXml;
            string test = aliasManager.GetAliasTermsAsXmlString(m_Language, false);
			m_AliasingXml = new XPathDocument(new StringReader(aliasManager.GetAliasTermsAsXmlString(m_Language, false)));
		}

		private void getTransformationStyleSheet(string clientName)
		{
			m_TransformationStyleSheet = new XslCompiledTransform();
            // The client-specific stylesheet folder is tried first; the shared folder is the
            // fallback, and Load throws if neither file exists.
            string xslPath = AppDomain.CurrentDomain.BaseDirectory + "\\assets\\clientSpecific\\" + clientName + "\\DocumentReport\\XmlStyleSheets\\" + m_Format + "\\" + m_ReportName + ".xslt";
            if (!File.Exists(xslPath))
            {
                xslPath = AppDomain.CurrentDomain.BaseDirectory + "\\assets\\shared\\DocumentReport\\XmlStyleSheets\\" + m_Format + "\\" + m_ReportName + ".xslt";
            }
		    m_TransformationStyleSheet.Load(xslPath);
		}
		
		public documentReport Build(string ReportDataXml, string ControllerXml, string clientName)
		{
			XPathDocument reportData=null;
            // Empty input is replaced by a bare root element so the stylesheet always receives a
            // document to transform.
            if (string.IsNullOrEmpty(ReportDataXml)) reportData = new XPathDocument(new StringReader("<reportdata></reportdata>"));
			else reportData = new XPathDocument(new StringReader(ReportDataXml));
			
			XPathDocument controller=null;
            if (string.IsNullOrEmpty(ControllerXml)) controller = new XPathDocument(new StringReader("<controller></controller>"));
			else controller = new XPathDocument(new StringReader(ControllerXml));
			
			XmlDocument PdfPreTransform = transformFromTemplateXml(reportData, controller);
            XmlDocument aliasedXml = postTransformProcessing(PdfPreTransform,clientName);
			
            string fileName = GenerateNewReportName();
            string FullPath = Path.Combine(m_DocumentStoreFolder, fileName);
            string Url = m_DocumentStoreUrl.TrimEnd('/') + "/" + fileName;
			
			// Only the PDF format writes a file; for any other format no file is created and the
			// URL is null, although the file name is still returned.
			switch (m_Format)
			{
				case CDocumentFormatType.PDF:
                    createPdfToFile(FullPath, aliasedXml);
					break;
				default:
					Url = null;
					break;
			}

            return new documentReport
            {
                reportInstanceName = fileName,
                reportName = this.m_ReportName,
                urlToDocument = Url
            };
		}

        private XmlDocument postTransformProcessing(XmlDocument transformedXml,string clientName)
        {
            // CXmlTagChanger receives the transformed document, the alias terms and the client
            // name, and its Process result is what gets rendered.
            CXmlTagChanger tagChanger = new CXmlTagChanger(transformedXml,m_AliasingXml,clientName);
            return tagChanger.Process();
            
        }

        private string GenerateNewReportName()
        {

            // Creates the store folder when absent, so the FileStream that writes the report can
            // create the file; it does nothing if the folder exists.
            Directory.CreateDirectory(m_DocumentStoreFolder);
            return Guid.NewGuid().ToString() + "." + m_Format; 

        }

		private XmlDocument transformFromTemplateXml(XPathDocument ReportDataXml, XPathDocument ControllerXml)
		{
			/*
			 * pass the basePath parameter so that we know where all the required resources are!
			 */
			XsltArgumentList parameters = new XsltArgumentList();
			// Both parameters use the empty namespace; the controller is passed as a document so
			// the stylesheet can navigate it as a node-set.
			parameters.AddParam("basePath","", AppDomain.CurrentDomain.BaseDirectory);
			parameters.AddParam("controller","", ControllerXml);
			
			MemoryStream transformBuffer = new MemoryStream();
            XmlTextWriter xmlTextWriter = new XmlTextWriter(transformBuffer, null);
			
			m_TransformationStyleSheet.Transform(ReportDataXml, parameters, xmlTextWriter);
			// Flushing pushes buffered output into the stream, and resetting Position to 0 lets
			// Load read from the start rather than from the end.
			xmlTextWriter.Flush();
			
			transformBuffer.Position = 0;
			XmlDocument pdfXml = new XmlDocument();
			pdfXml.Load(transformBuffer);

			return pdfXml;
		}
		
		private static void createPdfToFile(string FileName, XmlDocument PdfXml)
		{
			FileStream outputStream = new FileStream(FileName, FileMode.Create);

			Document newPdf = new Document();
			// The PDF library builds the layout from the transformed XML's root element, so the
			// stylesheet output must be in the markup that library reads.
			newPdf.Read(PdfXml.DocumentElement);
			
			// FileMode.Create overwrites any file already at this path; names are new GUIDs, so
			// one build does not replace another.
			newPdf.Write(outputStream);
			outputStream.Flush();
			outputStream.Close();
		}
	}
}
