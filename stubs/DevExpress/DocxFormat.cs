// Part of the DevExpress RichEdit stand-in: reads and writes .docx through DocumentFormat.OpenXml.
// Paragraphs (with alignment) and runs (bold, italic, underline, size, font, colour) go into the
// text box; on save the body is rebuilt from the text box inside a copy of the loaded package, so
// styles, settings and section properties stay, and deleted character styles leave the styles part.
// Tables are read as their cells' paragraphs; pictures and text boxes are not shown.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;
using WordDocument = DocumentFormat.OpenXml.Packaging.WordprocessingDocument;
using WordDocumentType = DocumentFormat.OpenXml.WordprocessingDocumentType;
using SpaceMode = DocumentFormat.OpenXml.SpaceProcessingModeValues;

namespace DevExpress.XtraRichEdit
{
    using DevExpress.XtraRichEdit.API.Native;

    internal static class DocxFormat
    {
        private const string HyperlinkStyleName = "Hyperlink";

        public static void Load(RichEditControl control, byte[] content)
        {
            var box = control.TextBox;
            var styles = new List<CharacterStyle>();
            using (var stream = new MemoryStream(content, false))
            using (var document = WordDocument.Open(stream, false))
            {
                var main = document.MainDocumentPart;
                var body = main?.Document?.Body ?? throw new InvalidDataException("The file holds no document body.");
                box.Clear();
                box.SelectionFont = control.DefaultFont;
                var first = true;
                foreach (var paragraph in body.Descendants<W.Paragraph>().Where(p => !p.Ancestors<W.TextBoxContent>().Any()))
                {
                    if (!first)
                        box.AppendText("\n");
                    first = false;
                    var paragraphStart = box.TextLength;
                    foreach (var run in paragraph.Descendants<W.Run>().Where(r => r.Ancestors<W.Paragraph>().First() == paragraph))
                        AppendRun(control, run);
                    box.Select(paragraphStart, box.TextLength - paragraphStart);
                    box.SelectionAlignment = GetAlignment(paragraph.ParagraphProperties?.Justification?.Val?.Value);
                }
                box.Select(0, 0);

                var language = main.StyleDefinitionsPart?.Styles?.DocDefaults?.RunPropertiesDefault?.RunPropertiesBaseStyle?.Languages?.Val?.Value;
                control.DocumentCulture = TryGetCulture(language);

                var definedStyles = main.StyleDefinitionsPart?.Styles?.Elements<W.Style>()
                    .Where(s => s.Type?.Value == W.StyleValues.Character)
                    .Select(s => new CharacterStyle(s.StyleName?.Val?.Value ?? s.StyleId?.Value, s.StyleId?.Value))
                    .ToList() ?? new List<CharacterStyle>();
                styles.AddRange(definedStyles);
                // Like a word processor, every document has the built-in Hyperlink character style,
                // even when the file does not define it.
                if (definedStyles.All(s => s.Name != HyperlinkStyleName))
                    styles.Add(new CharacterStyle(HyperlinkStyleName, null));
            }
            control.Document.CharacterStyles.Reset(styles);
            control.LoadedPackage = content;
        }

        public static void Save(RichEditControl control, Stream output)
        {
            var original = control.LoadedPackage;

            using (var package = new MemoryStream())
            {
                WordDocument document;
                if (original != null)
                {
                    package.Write(original, 0, original.Length);
                    package.Position = 0;
                    document = WordDocument.Open(package, true);
                }
                else
                {
                    document = WordDocument.Create(package, WordDocumentType.Document);
                    document.AddMainDocumentPart().Document = new W.Document(new W.Body());
                }

                using (document)
                {
                    var main = document.MainDocumentPart;
                    var body = main.Document.Body;
                    var section = body.Elements<W.SectionProperties>().LastOrDefault()?.CloneNode(true);
                    body.RemoveAllChildren();
                    foreach (var paragraph in BuildParagraphs(control))
                        body.AppendChild(paragraph);
                    if (section != null)
                        body.AppendChild(section);

                    var styles = main.StyleDefinitionsPart?.Styles;
                    if (styles != null)
                    {
                        var deletedIds = new HashSet<string>(control.Document.CharacterStyles.Deleted.Where(s => s.StyleId != null).Select(s => s.StyleId));
                        foreach (var style in styles.Elements<W.Style>().Where(s => s.Type?.Value == W.StyleValues.Character && deletedIds.Contains(s.StyleId?.Value)).ToList())
                            style.Remove();
                    }
                }

                package.WriteTo(output);
            }
        }

        private static void AppendRun(RichEditControl control, W.Run run)
        {
            var box = control.TextBox;
            var text = string.Concat(run.ChildElements.Select(child =>
                child is W.Text t ? t.Text :
                child is W.TabChar ? "\t" :
                child is W.Break || child is W.CarriageReturn ? "\n" : string.Empty));
            if (text.Length == 0)
                return;

            var properties = run.RunProperties;
            var style = FontStyle.Regular;
            if (IsOn(properties?.Bold))
                style |= FontStyle.Bold;
            if (IsOn(properties?.Italic))
                style |= FontStyle.Italic;
            if (properties?.Underline?.Val != null && properties.Underline.Val.Value != W.UnderlineValues.None)
                style |= FontStyle.Underline;
            float size = control.DefaultFont.Size;
            if (properties?.FontSize?.Val?.Value != null && float.TryParse(properties.FontSize.Val.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var halfPoints))
                size = halfPoints / 2f;
            var family = properties?.RunFonts?.Ascii?.Value ?? control.DefaultFont.FontFamily.Name;

            var start = box.TextLength;
            box.AppendText(text);
            box.Select(start, text.Length);
            box.SelectionFont = new Font(family, size, style);
            box.SelectionColor = ParseColor(properties?.Color?.Val?.Value) ?? box.ForeColor;
        }

        private static IEnumerable<W.Paragraph> BuildParagraphs(RichEditControl control)
        {
            var box = control.TextBox;
            var text = box.Text;
            var selectionStart = box.SelectionStart;
            var selectionLength = box.SelectionLength;
            var paragraphs = new List<W.Paragraph>();
            var start = 0;
            foreach (var paragraphText in text.Split('\n'))
            {
                var paragraph = new W.Paragraph();
                if (paragraphText.Length > 0)
                {
                    box.Select(start, 0);
                    var alignment = box.SelectionAlignment;
                    if (alignment != HorizontalAlignment.Left)
                        paragraph.AppendChild(new W.ParagraphProperties(new W.Justification { Val = alignment == HorizontalAlignment.Center ? W.JustificationValues.Center : W.JustificationValues.Right }));
                }
                var runStart = 0;
                while (runStart < paragraphText.Length)
                {
                    box.Select(start + runStart, 1);
                    var font = box.SelectionFont ?? box.Font;
                    var color = box.SelectionColor;
                    var runEnd = runStart + 1;
                    while (runEnd < paragraphText.Length)
                    {
                        box.Select(start + runEnd, 1);
                        var nextFont = box.SelectionFont ?? box.Font;
                        if (!nextFont.Equals(font) || box.SelectionColor != color)
                            break;
                        runEnd++;
                    }
                    paragraph.AppendChild(BuildRun(control, paragraphText.Substring(runStart, runEnd - runStart), font, color));
                    runStart = runEnd;
                }
                paragraphs.Add(paragraph);
                start += paragraphText.Length + 1;
            }
            box.Select(selectionStart, selectionLength);
            return paragraphs;
        }

        private static W.Run BuildRun(RichEditControl control, string text, Font font, Color color)
        {
            var run = new W.Run();
            var properties = new W.RunProperties();
            if (font.FontFamily.Name != control.DefaultFont.FontFamily.Name)
                properties.AppendChild(new W.RunFonts { Ascii = font.FontFamily.Name, HighAnsi = font.FontFamily.Name });
            if (font.Bold)
                properties.AppendChild(new W.Bold());
            if (font.Italic)
                properties.AppendChild(new W.Italic());
            if (color.ToArgb() != control.TextBox.ForeColor.ToArgb() && color != Color.Empty)
                properties.AppendChild(new W.Color { Val = $"{color.R:X2}{color.G:X2}{color.B:X2}" });
            if (Math.Abs(font.Size - control.DefaultFont.Size) > 0.01f)
                properties.AppendChild(new W.FontSize { Val = ((int)Math.Round(font.Size * 2)).ToString(CultureInfo.InvariantCulture) });
            if (font.Underline)
                properties.AppendChild(new W.Underline { Val = W.UnderlineValues.Single });
            if (properties.HasChildren)
                run.AppendChild(properties);

            var parts = text.Split('\t');
            for (var i = 0; i < parts.Length; i++)
            {
                if (i > 0)
                    run.AppendChild(new W.TabChar());
                if (parts[i].Length > 0)
                    run.AppendChild(new W.Text(parts[i]) { Space = SpaceMode.Preserve });
            }
            return run;
        }

        private static bool IsOn(W.OnOffType value)
        {
            return value != null && (value.Val == null || value.Val.Value);
        }

        private static HorizontalAlignment GetAlignment(W.JustificationValues? value)
        {
            if (value == W.JustificationValues.Center)
                return HorizontalAlignment.Center;
            if (value == W.JustificationValues.Right || value == W.JustificationValues.End)
                return HorizontalAlignment.Right;
            return HorizontalAlignment.Left;
        }

        private static Color? ParseColor(string hex)
        {
            int rgb;
            if (hex == null || hex.Length != 6 || !int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
                return null;
            return Color.FromArgb(255, (rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF);
        }

        private static CultureInfo TryGetCulture(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            try
            {
                return CultureInfo.GetCultureInfo(name);
            }
            catch (CultureNotFoundException)
            {
                return null;
            }
        }
    }
}
