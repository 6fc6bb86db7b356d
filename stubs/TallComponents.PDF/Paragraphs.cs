// Stand-in for TallComponents.PDF.Layout.Paragraphs (TallPDF.NET), written from the callers in
// ZALNOLIA.SecureAssess.Core.DocumentReport; drawn with PDFsharp.
using System.Collections.Generic;
using TallComponents.PDF.Layout.Shapes;

namespace TallComponents.PDF.Layout.Paragraphs
{
    public abstract class Paragraph
    {
    }

    /// <summary>A fixed-size box of shapes.</summary>
    public class Drawing : Paragraph
    {
        public Drawing(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }
        public List<Shape> Shapes { get; } = new List<Shape>();
    }

    /// <summary>Text runs laid out one after another and wrapped at the page margins.</summary>
    internal class TextParagraph : Paragraph
    {
        public List<Fragment> Fragments { get; } = new List<Fragment>();
        public double SpacingAfter { get; set; } = 6;
    }

    internal class Fragment
    {
        public string Text { get; set; } = string.Empty;
        public string Font { get; set; } = "Arial";
        public double FontSize { get; set; } = 10;
        public bool Bold { get; set; }
    }
}
