// Stand-in for TallComponents.PDF (TallPDF.NET), written from the callers in
// ZALNOLIA.SecureAssess.Core.DocumentReport; reading, writing and concatenating hand on to PDFsharp.
namespace TallComponents.PDF
{
    /// <summary>Page width and height in points.</summary>
    public class PageSize
    {
        public PageSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }
    }
}
