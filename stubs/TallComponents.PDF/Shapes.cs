// Stand-in for TallComponents.PDF.Layout.Shapes (TallPDF.NET), written from the callers in
// ZALNOLIA.SecureAssess.Core.DocumentReport; pages of existing PDFs are read with PDFsharp.
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace TallComponents.PDF.Layout.Shapes
{
    public abstract class Shape
    {
        internal abstract void Draw(XGraphics graphics, double left, double top);
    }

    /// <summary>One page of an existing PDF file, drawn as it is.</summary>
    public class PageShape : Shape
    {
        private readonly string m_Path;
        private readonly int m_PageIndex;

        public PageShape(string path, int pageIndex, string password)
        {
            m_Path = path;
            m_PageIndex = pageIndex;
            using (PdfDocument document = PdfReader.Open(path, password, PdfDocumentOpenMode.Import))
            {
                PageCount = document.PageCount;
                PdfPage page = document.Pages[pageIndex];
                Width = page.Width.Point;
                Height = page.Height.Point;
            }
        }

        /// <summary>Pages in the whole file.</summary>
        public int PageCount { get; }
        /// <summary>Width of this page in points.</summary>
        public double Width { get; }
        /// <summary>Height of this page in points.</summary>
        public double Height { get; }

        internal override void Draw(XGraphics graphics, double left, double top)
        {
            using (XPdfForm form = XPdfForm.FromFile(m_Path))
            {
                form.PageIndex = m_PageIndex;
                graphics.DrawImage(form, left, top, Width, Height);
            }
        }
    }
}
