// Stand-in for TallComponents.PDF.Layout (TallPDF.NET), written from the callers in
// ZALNOLIA.SecureAssess.Core.DocumentReport. Document.Read takes the layout XML the report style sheets
// write (document > section > paragraph > fragment, matched by local name); Document.Write hands the
// layout on to PDFsharp.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using TallComponents.PDF.Layout.Paragraphs;
using TallComponents.PDF.Layout.Shapes;

namespace TallComponents.PDF.Layout
{
    public class Document
    {
        static Document()
        {
            SystemFontResolver.Install();
        }

        public List<Section> Sections { get; } = new List<Section>();

        /// <summary>
        /// Adds the sections of a layout document: &lt;document&gt;&lt;section width= height=&gt;
        /// &lt;paragraph spacingafter=&gt;&lt;fragment font= fontsize= bold=&gt;text&lt;/fragment&gt;...
        /// </summary>
        public void Read(XmlElement documentElement)
        {
            foreach (XmlElement sectionElement in ChildElements(documentElement, "section"))
            {
                Section section = new Section();
                if (sectionElement.HasAttribute("width") && sectionElement.HasAttribute("height"))
                {
                    section.PageSize = new PageSize(Number(sectionElement, "width"), Number(sectionElement, "height"));
                }
                foreach (XmlElement paragraphElement in ChildElements(sectionElement, "paragraph"))
                {
                    TextParagraph paragraph = new TextParagraph();
                    if (paragraphElement.HasAttribute("spacingafter"))
                    {
                        paragraph.SpacingAfter = Number(paragraphElement, "spacingafter");
                    }
                    foreach (XmlElement fragmentElement in ChildElements(paragraphElement, "fragment"))
                    {
                        Fragment fragment = new Fragment { Text = fragmentElement.InnerText };
                        if (fragmentElement.HasAttribute("font"))
                        {
                            fragment.Font = fragmentElement.GetAttribute("font");
                        }
                        if (fragmentElement.HasAttribute("fontsize"))
                        {
                            fragment.FontSize = Number(fragmentElement, "fontsize");
                        }
                        fragment.Bold = fragmentElement.GetAttribute("bold") == "true";
                        paragraph.Fragments.Add(fragment);
                    }
                    section.Paragraphs.Add(paragraph);
                }
                Sections.Add(section);
            }
        }

        public void Write(Stream stream)
        {
            using (PdfDocument pdf = new PdfDocument())
            {
                PdfPage page = null;
                XGraphics graphics = null;
                foreach (Section section in Sections)
                {
                    if (page == null || section.StartOnNewPage)
                    {
                        graphics?.Dispose();
                        page = NewPage(pdf, section, out graphics);
                    }
                    double y = Section.Margin;
                    foreach (Paragraph paragraph in section.Paragraphs)
                    {
                        if (paragraph is TextParagraph text)
                        {
                            y = WriteText(pdf, section, text, y, ref page, ref graphics);
                        }
                    }
                }
                graphics?.Dispose();
                pdf.Save(stream, false);
            }
        }

        private static PdfPage NewPage(PdfDocument pdf, Section section, out XGraphics graphics)
        {
            PdfPage page = pdf.AddPage();
            page.Width = XUnit.FromPoint(section.PageSize.Width);
            page.Height = XUnit.FromPoint(section.PageSize.Height);
            graphics = XGraphics.FromPdfPage(page);
            foreach (Area area in section.BackgroundAreas)
            {
                area.Draw(graphics, section.PageSize.Height);
            }
            return page;
        }

        private static double WriteText(PdfDocument pdf, Section section, TextParagraph paragraph, double y, ref PdfPage page, ref XGraphics graphics)
        {
            double right = section.PageSize.Width - Section.Margin;
            double bottom = section.PageSize.Height - Section.Margin;
            double x = Section.Margin;
            double lineHeight = 0;
            bool spaceBefore = false;
            foreach (Fragment fragment in paragraph.Fragments)
            {
                XFont font = new XFont(fragment.Font, fragment.FontSize, fragment.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular);
                double height = font.GetHeight();
                // Words within a fragment are one space apart; between fragments only where either side has white space.
                spaceBefore |= fragment.Text.Length > 0 && char.IsWhiteSpace(fragment.Text[0]);
                foreach (string word in fragment.Text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string run = x > Section.Margin && spaceBefore ? " " + word : word;
                    spaceBefore = true;
                    double width = graphics.MeasureString(run, font).Width;
                    if (x + width > right && x > Section.Margin)
                    {
                        y += lineHeight;
                        x = Section.Margin;
                        run = word;
                        width = graphics.MeasureString(run, font).Width;
                    }
                    lineHeight = Math.Max(lineHeight, height);
                    if (y + lineHeight > bottom)
                    {
                        graphics.Dispose();
                        page = NewPage(pdf, section, out graphics);
                        y = Section.Margin;
                    }
                    graphics.DrawString(run, font, XBrushes.Black, x, y, XStringFormats.TopLeft);
                    x += width;
                }
                spaceBefore = fragment.Text.Length > 0 && char.IsWhiteSpace(fragment.Text[fragment.Text.Length - 1]);
            }
            return y + lineHeight + paragraph.SpacingAfter;
        }

        private static IEnumerable<XmlElement> ChildElements(XmlElement parent, string expectedName)
        {
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child is XmlElement element)
                {
                    if (element.LocalName != expectedName)
                    {
                        throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Unexpected <{0}> in <{1}>; expected <{2}>.", element.LocalName, parent.LocalName, expectedName));
                    }
                    yield return element;
                }
            }
        }

        private static double Number(XmlElement element, string attribute)
        {
            return double.Parse(element.GetAttribute(attribute), CultureInfo.InvariantCulture);
        }
    }

    public class Section
    {
        internal const double Margin = 50;

        /// <summary>A4 unless set.</summary>
        public PageSize PageSize { get; set; } = new PageSize(595, 842);
        public bool StartOnNewPage { get; set; } = true;
        /// <summary>Drawn on every page of the section.</summary>
        public List<Area> BackgroundAreas { get; } = new List<Area>();
        internal List<Paragraph> Paragraphs { get; } = new List<Paragraph>();
    }

    /// <summary>
    /// A box on the page; left and top are measured in points from the page's bottom-left corner,
    /// so top is the height of the box's upper edge above the bottom of the page.
    /// </summary>
    public class Area
    {
        public Area(double left, double top, double width, double height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        public double Left { get; }
        public double Top { get; }
        public double Width { get; }
        public double Height { get; }
        public List<Paragraph> Paragraphs { get; } = new List<Paragraph>();

        internal void Draw(XGraphics graphics, double pageHeight)
        {
            double y = pageHeight - Top;
            foreach (Paragraph paragraph in Paragraphs)
            {
                if (paragraph is Drawing drawing)
                {
                    foreach (Shape shape in drawing.Shapes)
                    {
                        shape.Draw(graphics, Left, y);
                    }
                    y += drawing.Height;
                }
            }
        }
    }

    /// <summary>
    /// Off Windows PDFsharp finds no fonts by itself: this hands it the TrueType files installed on
    /// the machine, matched by family name, falling back to DejaVu Sans or the first one found.
    /// </summary>
    internal class SystemFontResolver : IFontResolver
    {
        private static readonly string[] FontFolders = { "/usr/share/fonts", "/usr/local/share/fonts", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts") };
        private readonly Dictionary<string, string> m_Files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal static void Install()
        {
            if (GlobalFontSettings.FontResolver != null)
            {
                return;
            }
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                GlobalFontSettings.UseWindowsFontsUnderWindows = true;
                return;
            }
            GlobalFontSettings.FontResolver = new SystemFontResolver();
        }

        private SystemFontResolver()
        {
            foreach (string folder in FontFolders)
            {
                if (Directory.Exists(folder))
                {
                    foreach (string file in Directory.GetFiles(folder, "*.ttf", SearchOption.AllDirectories))
                    {
                        string key = Path.GetFileNameWithoutExtension(file);
                        if (!m_Files.ContainsKey(key))
                        {
                            m_Files.Add(key, file);
                        }
                    }
                }
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            string family = familyName.Replace(" ", string.Empty);
            if (!m_Files.ContainsKey(family))
            {
                family = m_Files.ContainsKey("DejaVuSans") ? "DejaVuSans" : null;
            }
            if (family == null)
            {
                foreach (string name in m_Files.Keys)
                {
                    family = name;
                    break;
                }
            }
            if (family == null)
            {
                return null;
            }
            if (bold && m_Files.TryGetValue(family + "-Bold", out string boldFile))
            {
                return new FontResolverInfo(boldFile, false, italic);
            }
            return new FontResolverInfo(m_Files[family], bold, italic);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(faceName);
        }
    }
}
