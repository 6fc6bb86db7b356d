// A stand-in for DevExpress.XtraRichEdit.RichEditControl, written from the callers in 001: a
// Windows Forms RichTextBox that loads and saves .docx through DocumentFormat.OpenXml (see
// DocxFormat.cs), runs its Save and editing commands through a replaceable command factory
// service, and offers spelling suggestions from the attached SpellChecker on right click.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Office.History;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraRichEdit.Model;
using DevExpress.XtraRichEdit.Services;

namespace DevExpress.XtraRichEdit
{
    public class RichEditControl : Control
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
        private readonly Dictionary<Keys, RichEditCommandId> _shortcuts = new Dictionary<Keys, RichEditCommandId>
        {
            { Keys.Control | Keys.S, RichEditCommandId.FileSave },
            { Keys.Control | Keys.B, RichEditCommandId.ToggleFontBold },
            { Keys.Control | Keys.I, RichEditCommandId.ToggleFontItalic },
            { Keys.Control | Keys.U, RichEditCommandId.ToggleFontUnderline }
        };
        private bool _loading;
        private bool _modified;
        private float _zoom = 1f;
        private string _documentPath;
        private int _pageCount = 1;

        public RichEditControl()
        {
            TextBox = new RichTextBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None, HideSelection = false, AcceptsTab = true };
            DefaultFont = TextBox.Font;
            Controls.Add(TextBox);

            Options = new RichEditControlOptions(OnOptionsChanged);
            ActiveView = new PrintLayoutView(this);
            Document = new Document(() => TextBox.Text);
            Model = new DocumentModel(new DocumentHistory(TextBox.ClearUndo));
            _services[typeof(IRichEditCommandFactoryService)] = new RichEditCommandFactoryService(this);

            TextBox.TextChanged += OnTextChanged;
            TextBox.SelectionChanged += (s, e) => SelectionChanged?.Invoke(this, EventArgs.Empty);
            TextBox.VScroll += (s, e) => VisiblePagesChanged?.Invoke(this, EventArgs.Empty);
            TextBox.Resize += (s, e) => VisiblePagesChanged?.Invoke(this, EventArgs.Empty);
            TextBox.LinkClicked += OnLinkClicked;
            TextBox.KeyDown += OnKeyDown;
            TextBox.KeyPress += OnKeyPress;
            TextBox.MouseUp += OnMouseUp;
        }

        public event EventHandler ZoomChanged;
        public event EventHandler VisiblePagesChanged;
        public event EventHandler SelectionChanged;
        public event EventHandler DocumentLoaded;
        public event EventHandler ContentChanged;
        public event RichEditUnhandledExceptionEventHandler UnhandledException;
        public event HyperlinkClickEventHandler HyperlinkClick;
        public event PopupMenuShowingEventHandler PopupMenuShowing;
        internal event Action OptionsChanged;

        public RichEditControlOptions Options { get; }
        public RichEditView ActiveView { get; }
        public Document Document { get; }
        public DocumentModel Model { get; }
        public DevExpress.XtraSpellChecker.SpellChecker SpellChecker { get; set; }

        public bool Modified
        {
            get { return _modified; }
            set { _modified = value; }
        }

        internal RichTextBox TextBox { get; }
        internal Font DefaultFont { get; }
        internal CultureInfo DocumentCulture { get; set; }
        internal byte[] LoadedPackage { get; set; }

        public T GetService<T>() where T : class
        {
            object service;
            return _services.TryGetValue(typeof(T), out service) ? (T)service : null;
        }

        public void ReplaceService<T>(T service) where T : class
        {
            _services[typeof(T)] = service;
        }

        public RichEditCommand CreateCommand(RichEditCommandId id)
        {
            return GetService<IRichEditCommandFactoryService>()?.CreateCommand(id);
        }

        public void RemoveShortcutKey(Keys key, Keys modifier)
        {
            _shortcuts.Remove(key | modifier);
        }

        public void LoadDocument(string path)
        {
            var format = GetFormat(Path.GetExtension(path));
            var content = File.ReadAllBytes(path);
            _loading = true;
            try
            {
                DocxFormat.Load(this, content);
            }
            finally
            {
                _loading = false;
            }
            _documentPath = path;
            TextBox.ClearUndo();
            Modified = false;
            DocumentLoaded?.Invoke(this, EventArgs.Empty);
            VisiblePagesChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SaveDocument(Stream stream, DocumentFormat format)
        {
            if (format != DocumentFormat.OpenXml)
                throw new NotSupportedException($"The stand-in editor cannot write {format} documents.");
            DocxFormat.Save(this, stream);
        }

        /// <summary>Saves to the file the document was loaded from.</summary>
        public void SaveDocument()
        {
            if (_documentPath == null)
                return;
            using (var stream = new MemoryStream())
            {
                SaveDocument(stream, GetFormat(Path.GetExtension(_documentPath)));
                File.WriteAllBytes(_documentPath, stream.ToArray());
            }
            Modified = false;
        }

        internal float Zoom
        {
            get { return _zoom; }
            set
            {
                if (Math.Abs(_zoom - value) < 0.0001f)
                    return;
                _zoom = value;
                TextBox.ZoomFactor = value;
                ZoomChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        // Lines are counted as text lines, not as the text box wraps them, so pages do not change
        // with the window's width.
        internal int LineCount => LineOf(TextBox.TextLength) + 1;
        internal int CaretLine => LineOf(TextBox.SelectionStart);
        internal int FirstVisibleLine => LineOf(TextBox.GetCharIndexFromPosition(new Point(1, 1)));
        internal int LastVisibleLine => LineOf(TextBox.GetCharIndexFromPosition(new Point(1, Math.Max(1, TextBox.ClientSize.Height - 1))));

        private int LineOf(int charIndex)
        {
            var text = TextBox.Text;
            var end = Math.Min(Math.Max(charIndex, 0), text.Length);
            var line = 0;
            for (var i = 0; i < end; i++)
            {
                if (text[i] == '\n')
                    line++;
            }
            return line;
        }

        internal void ToggleFontStyle(FontStyle style)
        {
            var font = TextBox.SelectionFont ?? TextBox.Font;
            TextBox.SelectionFont = new Font(font, font.Style ^ style);
        }

        private static DocumentFormat GetFormat(string extension)
        {
            switch ((extension ?? string.Empty).ToLowerInvariant())
            {
                case ".docx":
                    return DocumentFormat.OpenXml;
                case ".doc":
                    throw new NotSupportedException("The stand-in editor cannot read binary .doc documents.");
                default:
                    throw new NotSupportedException($"The stand-in editor cannot open '{extension}' files.");
            }
        }

        private void OnOptionsChanged()
        {
            TextBox.DetectUrls = Options.AutoCorrect.DetectUrls && Options.DocumentCapabilities.Hyperlinks != DocumentCapability.Hidden;
            OptionsChanged?.Invoke();
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            if (_loading)
                return;
            Modified = true;
            Model.History.OnChanged();
            ContentChanged?.Invoke(this, EventArgs.Empty);
            var pageCount = ((PageBasedRichEditView)ActiveView).PageCount;
            if (pageCount != _pageCount)
            {
                _pageCount = pageCount;
                VisiblePagesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnLinkClicked(object sender, LinkClickedEventArgs e)
        {
            var args = new HyperlinkClickEventArgs(e.LinkText);
            HyperlinkClick?.Invoke(this, args);
            if (!args.Handled)
                RunGuarded(() => System.Diagnostics.Process.Start(e.LinkText));
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            RichEditCommandId id;
            if (!_shortcuts.TryGetValue(e.KeyData, out id))
                return;
            e.Handled = true;
            e.SuppressKeyPress = true;
            RunGuarded(() => CreateCommand(id)?.Execute());
        }

        /// <summary>
        /// With CorrectTwoInitialCapitals, a word typed with two leading capitals ("THis") gets its
        /// second letter lowered when the word ends.
        /// </summary>
        private void OnKeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Options.AutoCorrect.CorrectTwoInitialCapitals || char.IsLetterOrDigit(e.KeyChar))
                return;
            var end = TextBox.SelectionStart;
            var text = TextBox.Text;
            var start = end;
            while (start > 0 && char.IsLetter(text[start - 1]))
                start--;
            var word = text.Substring(start, end - start);
            if (word.Length < 3 || !char.IsUpper(word[0]) || !char.IsUpper(word[1]) || !word.Skip(2).All(char.IsLower))
                return;
            TextBox.Select(start + 1, 1);
            TextBox.SelectedText = char.ToLower(word[1]).ToString();
            TextBox.Select(end, 0);
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            var menu = new RichEditPopupMenu();
            AddSpellingSuggestions(menu);
            menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Cut", RichEditCommandId.CutSelection, () => CreateCommand(RichEditCommandId.CutSelection)?.Execute()));
            menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Copy", RichEditCommandId.CopySelection, () => CreateCommand(RichEditCommandId.CopySelection)?.Execute()));
            menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Paste", RichEditCommandId.PasteSelection, () => CreateCommand(RichEditCommandId.PasteSelection)?.Execute()));
            PopupMenuShowing?.Invoke(this, new PopupMenuShowingEventArgs(menu));
            menu.ToContextMenuStrip().Show(TextBox, e.Location);
        }

        private void AddSpellingSuggestions(RichEditPopupMenu menu)
        {
            if (SpellChecker == null)
                return;
            var text = TextBox.Text;
            var caret = Math.Min(TextBox.SelectionStart, text.Length);
            var start = caret;
            while (start > 0 && char.IsLetter(text[start - 1]))
                start--;
            var end = caret;
            while (end < text.Length && char.IsLetter(text[end]))
                end++;
            if (end == start)
                return;
            var word = text.Substring(start, end - start);
            var culture = Options.SpellChecker.AutoDetectDocumentCulture && DocumentCulture != null ? DocumentCulture : SpellChecker.Culture;
            foreach (var suggestion in SpellChecker.GetSuggestions(word, culture).Take(5))
            {
                var replacement = suggestion;
                menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem(replacement, null, () =>
                {
                    TextBox.Select(start, end - start);
                    TextBox.SelectedText = replacement;
                }));
            }
        }

        private void RunGuarded(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                var args = new RichEditUnhandledExceptionEventArgs(exception);
                UnhandledException?.Invoke(this, args);
                if (!args.Handled)
                    throw;
            }
        }
    }
}

namespace DevExpress.XtraRichEdit.UI
{
    using DevExpress.XtraBars;

    /// <summary>A ribbon button that runs a RichEdit command; it hides when the command is hidden.</summary>
    public class RichEditCommandBarButtonItem : BarButtonItem
    {
        private RichEditControl _control;

        public RichEditCommandId CommandId { get; set; }

        public RichEditControl RichEditControl
        {
            get { return _control; }
            set
            {
                _control = value;
                _control.OptionsChanged += UpdateControl;
            }
        }

        public RichEditCommandBarButtonItem()
        {
            ItemClick += (s, e) => _control?.CreateCommand(CommandId)?.Execute();
        }

        protected internal override bool IsShown => base.IsShown && (_control?.CreateCommand(CommandId)?.Visible ?? false);
    }
}
