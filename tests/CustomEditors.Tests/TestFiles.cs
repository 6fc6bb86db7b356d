using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace CustomEditors.Tests
{
    /// <summary>Makes and reads the .docx and .xlsx files the tests open.</summary>
    internal static class TestFiles
    {
        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "hed-editors-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string CreateDocx(string folder, params string[] paragraphs)
        {
            var path = Path.Combine(folder, "answer.docx");
            using (var document = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                var main = document.AddMainDocumentPart();
                main.Document = new W.Document(new W.Body(paragraphs.Select(text =>
                    new W.Paragraph(new W.Run(new W.Text(text) { Space = SpaceProcessingModeValues.Preserve })))));
            }
            return path;
        }

        public static string ReadDocxText(string path)
        {
            using (var document = WordprocessingDocument.Open(path, false))
                return string.Join("\n", document.MainDocumentPart.Document.Body.Elements<W.Paragraph>().Select(p => p.InnerText));
        }

        public static string CreateXlsx(string folder)
        {
            var path = Path.Combine(folder, "answer.xlsx");
            using (var book = new XLWorkbook())
            {
                var sheet = book.Worksheets.Add("Data");
                sheet.Cell(1, 1).Value = "Item";
                sheet.Cell(1, 2).Value = "Cost";
                sheet.Cell(2, 1).Value = "Paper";
                sheet.Cell(2, 2).Value = 4.5;
                book.SaveAs(path);
            }
            return path;
        }
    }
}
