// A stand-in for the DevExpress spreadsheet (DevExpress.Spreadsheet, DevExpress.XtraSpreadsheet,
// its commands and command factory service), written from the callers in 027 and the
// SpreadsheetEditorForm written for it: the workbook is a ClosedXML workbook (which loads and saves
// .xlsx), shown one worksheet at a time in a DataGridView whose edits go to the workbook's cells,
// with an undo list of cell edits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using DevExpress.Utils.Menu;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraSpreadsheet.Services;

namespace DevExpress.Spreadsheet
{
    public enum DocumentFormat
    {
        Xlsx,
        Xls
    }

    public enum BuiltInStyleId
    {
        Hyperlink,
        FollowedHyperlink
    }

    public class Style
    {
        internal Style(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public bool Hidden { get; internal set; }
    }

    /// <summary>The built-in cell styles; a hidden style is left out of the style choices.</summary>
    public class StyleCollection
    {
        private readonly Dictionary<BuiltInStyleId, Style> _styles = new Dictionary<BuiltInStyleId, Style>
        {
            { BuiltInStyleId.Hyperlink, new Style("Hyperlink") },
            { BuiltInStyleId.FollowedHyperlink, new Style("Followed Hyperlink") }
        };

        public Style this[BuiltInStyleId id] => _styles[id];

        public void Hide(Style style)
        {
            if (style == null)
                throw new ArgumentNullException(nameof(style));
            style.Hidden = true;
        }
    }

    /// <summary>While IsEnabled is false, cell changes are not added to the undo list.</summary>
    public class WorkbookHistory
    {
        public bool IsEnabled { get; set; } = true;
    }

    public interface IWorkbook
    {
        StyleCollection Styles { get; }
        WorkbookHistory History { get; }
    }

    internal class Workbook : IWorkbook, IDisposable
    {
        private readonly Stream _source;

        public Workbook(XLWorkbook book, Stream source)
        {
            Book = book;
            _source = source;
        }

        public void Dispose()
        {
            Book.Dispose();
            _source?.Dispose();
        }

        public XLWorkbook Book { get; }
        public StyleCollection Styles { get; } = new StyleCollection();
        public WorkbookHistory History { get; } = new WorkbookHistory();
    }
}

namespace DevExpress.XtraSpreadsheet
{
    using DevExpress.Spreadsheet;

    public enum DocumentCapability
    {
        Default,
        Hidden
    }

    public class WorksheetBehaviorOptions
    {
        internal Action Changed;
        private DocumentCapability _insert;

        public DocumentCapability Insert { get { return _insert; } set { _insert = value; Changed?.Invoke(); } }
    }

    public class SpreadsheetBehaviorOptions
    {
        internal Action Changed;
        private DocumentCapability _save;

        public DocumentCapability SaveAs { get; set; }
        public DocumentCapability Save { get { return _save; } set { _save = value; Changed?.Invoke(); } }
        public DocumentCapability CreateNew { get; set; }
        public DocumentCapability Open { get; set; }
        public DocumentCapability Print { get; set; }
        public DocumentCapability Encrypt { get; set; }
        public DocumentCapability FreezePanes { get; set; }
        public WorksheetBehaviorOptions Worksheet { get; } = new WorksheetBehaviorOptions();
    }

    public class SpreadsheetControlOptions
    {
        public SpreadsheetBehaviorOptions Behavior { get; } = new SpreadsheetBehaviorOptions();
    }

    public class HyperlinkClickEventArgs : EventArgs
    {
        public HyperlinkClickEventArgs(string link)
        {
            Link = link;
        }

        public string Link { get; }
        public bool Handled { get; set; }
    }

    public delegate void HyperlinkClickEventHandler(object sender, HyperlinkClickEventArgs e);

    public class SpreadsheetPopupMenu : DXPopupMenu
    {
        public void RemoveMenuItem(SpreadsheetCommandId id)
        {
            RemoveItemsWithTag(id);
        }
    }

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(SpreadsheetPopupMenu menu)
        {
            Menu = menu;
        }

        public SpreadsheetPopupMenu Menu { get; }
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public interface ISpreadsheetControl
    {
        IWorkbook Document { get; }
    }

    public class SpreadsheetControl : Control, ISpreadsheetControl
    {
        private const int MinimumRows = 100;
        private const int MinimumColumns = 26;

        private readonly DataGridView _grid;
        private readonly TabControl _sheetTabs;
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
        private readonly Dictionary<Keys, SpreadsheetCommandId> _shortcuts = new Dictionary<Keys, SpreadsheetCommandId>
        {
            { Keys.Control | Keys.S, SpreadsheetCommandId.FileSave },
            { Keys.Control | Keys.D, SpreadsheetCommandId.EditingFillDown },
            { Keys.Control | Keys.Z, SpreadsheetCommandId.Undo }
        };
        private readonly Stack<Action> _undo = new Stack<Action>();
        private Workbook _workbook;
        private string _documentPath;
        private bool _showingSheet;
        private bool _filling;

        public SpreadsheetControl()
        {
            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersWidth = 56,
                SelectionMode = DataGridViewSelectionMode.CellSelect
            };
            _sheetTabs = new TabControl { Dock = DockStyle.Bottom, Height = 24, Alignment = TabAlignment.Bottom };
            Controls.Add(_grid);
            Controls.Add(_sheetTabs);

            Options.Behavior.Changed = () => OptionsChanged?.Invoke();
            Options.Behavior.Worksheet.Changed = () => OptionsChanged?.Invoke();
            _services[typeof(ISpreadsheetCommandFactoryService)] = new SpreadsheetCommandFactoryService(this);

            _grid.CellValueChanged += OnCellValueChanged;
            _grid.CellBeginEdit += OnCellBeginEdit;
            _grid.CellEndEdit += (s, e) => ShowValues();
            _grid.CellClick += OnCellClick;
            _grid.KeyDown += OnKeyDown;
            _grid.MouseUp += (s, e) => { if (e.Button == MouseButtons.Right) ShowPopupMenu(_grid, e.Location, false); };
            _sheetTabs.MouseUp += (s, e) => { if (e.Button == MouseButtons.Right) ShowPopupMenu(_sheetTabs, e.Location, true); };
            _sheetTabs.SelectedIndexChanged += (s, e) => { if (!_showingSheet) ShowSheet(); };

            SetWorkbook(new XLWorkbook());
        }

        public event HyperlinkClickEventHandler HyperlinkClick;
        public event PopupMenuShowingEventHandler PopupMenuShowing;
        public event EventHandler DocumentLoaded;
        public event EventHandler ContentChanged;
        internal event Action OptionsChanged;

        public SpreadsheetControlOptions Options { get; } = new SpreadsheetControlOptions();
        public IWorkbook Document => _workbook;
        public bool Modified { get; set; }

        internal IXLWorksheet ActiveWorksheet => _workbook.Book.Worksheets.ElementAt(Math.Max(0, _sheetTabs.SelectedIndex));

        public T GetService<T>() where T : class
        {
            object service;
            return _services.TryGetValue(typeof(T), out service) ? (T)service : null;
        }

        public void ReplaceService<T>(T service) where T : class
        {
            _services[typeof(T)] = service;
        }

        public SpreadsheetCommand CreateCommand(SpreadsheetCommandId id)
        {
            return GetService<ISpreadsheetCommandFactoryService>()?.CreateCommand(id);
        }

        public void RemoveShortcutKey(Keys key, Keys modifier)
        {
            _shortcuts.Remove(key | modifier);
        }

        public void LoadDocument(string path)
        {
            GetFormat(Path.GetExtension(path));
            // ClosedXML reads the loaded package again when it saves, so the stream stays open
            // as long as the workbook.
            var stream = new MemoryStream(File.ReadAllBytes(path), false);
            SetWorkbook(new XLWorkbook(stream), stream);
            _documentPath = path;
            Modified = false;
            DocumentLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void SaveDocument(Stream stream, DocumentFormat format)
        {
            if (format != DocumentFormat.Xlsx)
                throw new NotSupportedException($"The stand-in spreadsheet cannot write {format} workbooks.");
            _grid.EndEdit();
            // ClosedXML reads the stream it last saved to again at its next save, so it saves to one
            // the caller can't close.
            var saved = new MemoryStream();
            _workbook.Book.SaveAs(saved);
            saved.WriteTo(stream);
        }

        /// <summary>Saves to the file the workbook was loaded from.</summary>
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

        /// <summary>Writes a cell as typed: "=..." is a formula, a number is a number, empty clears it.</summary>
        public void SetCellValue(IXLCell cell, string text)
        {
            var before = cell.HasFormula ? "=" + cell.FormulaA1 : cell.GetString();
            if (before == (text ?? string.Empty))
                return;
            if (_workbook.History.IsEnabled)
                _undo.Push(() => WriteCell(cell, before));
            WriteCell(cell, text);
            Modified = true;
            ShowValues();
            ContentChanged?.Invoke(this, EventArgs.Empty);
        }

        internal IEnumerable<(int Row, int Column)> SelectedCells =>
            _grid.SelectedCells.Cast<DataGridViewCell>().Select(c => (c.RowIndex + 1, c.ColumnIndex + 1));

        internal void Undo()
        {
            if (_undo.Count == 0)
                return;
            _undo.Pop()();
            Modified = true;
            ShowValues();
        }

        internal void InsertWorksheet()
        {
            var number = _workbook.Book.Worksheets.Count + 1;
            while (_workbook.Book.Worksheets.Contains("Sheet" + number))
                number++;
            _workbook.Book.Worksheets.Add("Sheet" + number);
            Modified = true;
            ShowSheets(_workbook.Book.Worksheets.Count - 1);
        }

        internal void RemoveWorksheet()
        {
            if (_workbook.Book.Worksheets.Count < 2)
                return;
            ActiveWorksheet.Delete();
            _undo.Clear();
            Modified = true;
            ShowSheets(0);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _workbook?.Dispose();
            base.Dispose(disposing);
        }

        private static DocumentFormat GetFormat(string extension)
        {
            switch ((extension ?? string.Empty).ToLowerInvariant())
            {
                case ".xlsx":
                case ".xlsm":
                    return DocumentFormat.Xlsx;
                case ".xls":
                    throw new NotSupportedException("The stand-in spreadsheet cannot read binary .xls workbooks.");
                default:
                    throw new NotSupportedException($"The stand-in spreadsheet cannot open '{extension}' files.");
            }
        }

        private static void WriteCell(IXLCell cell, string text)
        {
            if (string.IsNullOrEmpty(text))
                cell.Clear(XLClearOptions.Contents);
            else if (text.StartsWith("=", StringComparison.Ordinal) && text.Length > 1)
                cell.FormulaA1 = text.Substring(1);
            else if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out var number))
                cell.Value = number;
            else
                cell.Value = text;
        }

        private static string GetDisplayText(IXLCell cell)
        {
            try
            {
                return cell.GetFormattedString();
            }
            catch (Exception)
            {
                return cell.HasFormula ? "=" + cell.FormulaA1 : cell.GetString();
            }
        }

        private IXLCell Cell(int rowIndex, int columnIndex)
        {
            return ActiveWorksheet.Cell(rowIndex + 1, columnIndex + 1);
        }

        private void SetWorkbook(XLWorkbook book, Stream source = null)
        {
            if (book.Worksheets.Count == 0)
                book.Worksheets.Add("Sheet1");
            _workbook?.Dispose();
            _workbook = new Workbook(book, source);
            _undo.Clear();
            ShowSheets(0);
        }

        private void ShowSheets(int selected)
        {
            _showingSheet = true;
            _sheetTabs.TabPages.Clear();
            foreach (var sheet in _workbook.Book.Worksheets)
                _sheetTabs.TabPages.Add(sheet.Name);
            _sheetTabs.SelectedIndex = selected;
            _showingSheet = false;
            ShowSheet();
        }

        private void ShowSheet()
        {
            var sheet = ActiveWorksheet;
            var rows = Math.Max(MinimumRows, sheet.LastRowUsed()?.RowNumber() ?? 0);
            var columns = Math.Max(MinimumColumns, sheet.LastColumnUsed()?.ColumnNumber() ?? 0);
            _grid.Rows.Clear();
            _grid.Columns.Clear();
            for (var column = 1; column <= columns; column++)
                _grid.Columns.Add(XLHelper.GetColumnLetterFromNumber(column), XLHelper.GetColumnLetterFromNumber(column));
            _grid.RowCount = rows;
            for (var row = 0; row < rows; row++)
                _grid.Rows[row].HeaderCell.Value = (row + 1).ToString(CultureInfo.InvariantCulture);
            ShowValues();
        }

        /// <summary>Shows each cell's value (a formula's result) in the grid.</summary>
        private void ShowValues()
        {
            _filling = true;
            try
            {
                foreach (DataGridViewRow row in _grid.Rows)
                {
                    foreach (DataGridViewCell gridCell in row.Cells)
                    {
                        if (!gridCell.IsInEditMode)
                            gridCell.Value = GetDisplayText(Cell(gridCell.RowIndex, gridCell.ColumnIndex));
                    }
                }
            }
            finally
            {
                _filling = false;
            }
        }

        /// <summary>An edit made in the grid goes to the workbook cell.</summary>
        private void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (_filling || e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            SetCellValue(Cell(e.RowIndex, e.ColumnIndex), _grid[e.ColumnIndex, e.RowIndex].Value as string);
        }

        /// <summary>A formula cell is edited as its formula, not its result.</summary>
        private void OnCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            var cell = Cell(e.RowIndex, e.ColumnIndex);
            if (!cell.HasFormula)
                return;
            _filling = true;
            _grid[e.ColumnIndex, e.RowIndex].Value = "=" + cell.FormulaA1;
            _filling = false;
        }

        private void OnCellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            var cell = Cell(e.RowIndex, e.ColumnIndex);
            if (!cell.HasHyperlink)
                return;
            var link = cell.GetHyperlink().ExternalAddress?.ToString() ?? cell.GetHyperlink().InternalAddress;
            var args = new HyperlinkClickEventArgs(link);
            HyperlinkClick?.Invoke(this, args);
            if (!args.Handled && cell.GetHyperlink().ExternalAddress != null)
                System.Diagnostics.Process.Start(link);
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            SpreadsheetCommandId id;
            if (!_shortcuts.TryGetValue(e.KeyData, out id))
                return;
            e.Handled = true;
            CreateCommand(id)?.Execute();
        }

        private void ShowPopupMenu(Control owner, System.Drawing.Point location, bool sheetTabs)
        {
            var menu = new SpreadsheetPopupMenu();
            if (sheetTabs)
            {
                menu.Items.Add(new DXMenuItem("Insert", SpreadsheetCommandId.InsertSheetContextMenuItem, () => CreateCommand(SpreadsheetCommandId.InsertSheetContextMenuItem)?.Execute()));
                menu.Items.Add(new DXMenuItem("Delete", SpreadsheetCommandId.RemoveSheetContextMenuItem, () => CreateCommand(SpreadsheetCommandId.RemoveSheetContextMenuItem)?.Execute()));
            }
            else
            {
                menu.Items.Add(new DXMenuItem("Fill Down", SpreadsheetCommandId.EditingFillDown, () => CreateCommand(SpreadsheetCommandId.EditingFillDown)?.Execute()));
            }
            PopupMenuShowing?.Invoke(this, new PopupMenuShowingEventArgs(menu));
            if (menu.Items.Count > 0)
                menu.ToContextMenuStrip().Show(owner, location);
        }
    }
}

namespace DevExpress.XtraSpreadsheet.Commands
{
    public enum SpreadsheetCommandId
    {
        FileSave,
        EditingFillDown,
        Undo,
        InsertHyperlinkContextMenuItem,
        EditHyperlinkContextMenuItem,
        OpenHyperlinkContextMenuItem,
        ReviewEditCommentContextMenuItem,
        ReviewDeleteCommentContextMenuItem,
        ReviewShowHideCommentContextMenuItem,
        ReviewInsertCommentContextMenuItem,
        MoveOrCopySheetContextMenuItem,
        InsertSheetContextMenuItem,
        ReviewProtectSheetContextMenuItem,
        ReviewUnprotectSheetContextMenuItem,
        InsertSheetWithChoiceContextMenuItem,
        RemoveSheetContextMenuItem,
        HideSheetContextMenuItem,
        UnhideSheetContextMenuItem
    }

    public abstract class SpreadsheetCommand
    {
        protected SpreadsheetCommand(ISpreadsheetControl control)
        {
            Control = control;
        }

        public ISpreadsheetControl Control { get; }

        internal SpreadsheetControl SpreadsheetControl => (SpreadsheetControl)Control;

        /// <summary>False when an option hides the command; a hidden command does nothing.</summary>
        public virtual bool Visible => true;

        public void Execute()
        {
            if (Visible)
                ExecuteCore();
        }

        protected abstract void ExecuteCore();
    }

    /// <summary>Saves the workbook to the file it was loaded from.</summary>
    public class SaveDocumentCommand : SpreadsheetCommand
    {
        public SaveDocumentCommand(ISpreadsheetControl control) : base(control)
        {
        }

        public override bool Visible => SpreadsheetControl.Options.Behavior.Save != DocumentCapability.Hidden;

        protected override void ExecuteCore()
        {
            SpreadsheetControl.SaveDocument();
        }
    }

    /// <summary>Copies the top selected cell of each selected column into the selected cells below it.</summary>
    public class EditingFillDownCommand : SpreadsheetCommand
    {
        public EditingFillDownCommand(ISpreadsheetControl control) : base(control)
        {
        }

        protected override void ExecuteCore()
        {
            var sheet = SpreadsheetControl.ActiveWorksheet;
            foreach (var column in SpreadsheetControl.SelectedCells.GroupBy(c => c.Column))
            {
                var rows = column.Select(c => c.Row).OrderBy(r => r).ToList();
                var source = sheet.Cell(rows[0], column.Key);
                var text = source.HasFormula ? "=" + source.FormulaA1 : source.GetString();
                foreach (var row in rows.Skip(1))
                {
                    var target = sheet.Cell(row, column.Key);
                    if (source.HasFormula)
                    {
                        SpreadsheetControl.SetCellValue(target, null);
                        target.CopyFrom(source);
                    }
                    else
                    {
                        SpreadsheetControl.SetCellValue(target, text);
                    }
                }
            }
        }
    }

    internal class ActionCommand : SpreadsheetCommand
    {
        private readonly Action _action;
        private readonly Func<bool> _visible;

        public ActionCommand(SpreadsheetControl control, Action action, Func<bool> visible = null) : base(control)
        {
            _action = action;
            _visible = visible;
        }

        public override bool Visible => _visible?.Invoke() ?? true;

        protected override void ExecuteCore()
        {
            _action();
        }
    }
}

namespace DevExpress.XtraSpreadsheet.Services
{
    using DevExpress.XtraSpreadsheet.Commands;

    public interface ISpreadsheetCommandFactoryService
    {
        SpreadsheetCommand CreateCommand(SpreadsheetCommandId id);
    }

    internal class SpreadsheetCommandFactoryService : ISpreadsheetCommandFactoryService
    {
        private readonly SpreadsheetControl _control;

        public SpreadsheetCommandFactoryService(SpreadsheetControl control)
        {
            _control = control;
        }

        /// <summary>Ids the stand-in has no command for (hyperlinks, comments, protection) give null.</summary>
        public SpreadsheetCommand CreateCommand(SpreadsheetCommandId id)
        {
            switch (id)
            {
                case SpreadsheetCommandId.FileSave:
                    return new SaveDocumentCommand(_control);
                case SpreadsheetCommandId.EditingFillDown:
                    return new EditingFillDownCommand(_control);
                case SpreadsheetCommandId.Undo:
                    return new ActionCommand(_control, _control.Undo);
                case SpreadsheetCommandId.InsertSheetContextMenuItem:
                    return new ActionCommand(_control, _control.InsertWorksheet, () => _control.Options.Behavior.Worksheet.Insert != DocumentCapability.Hidden);
                case SpreadsheetCommandId.RemoveSheetContextMenuItem:
                    return new ActionCommand(_control, _control.RemoveWorksheet);
                default:
                    return null;
            }
        }
    }
}

namespace DevExpress.XtraSpreadsheet.UI
{
    using DevExpress.XtraBars;
    using DevExpress.XtraSpreadsheet.Commands;

    /// <summary>A ribbon button that runs a spreadsheet command; it hides when the command is hidden.</summary>
    public class SpreadsheetCommandBarButtonItem : BarButtonItem
    {
        private SpreadsheetControl _control;

        public SpreadsheetCommandId CommandId { get; set; }

        public SpreadsheetControl SpreadsheetControl
        {
            get { return _control; }
            set
            {
                _control = value;
                _control.OptionsChanged += UpdateControl;
            }
        }

        public SpreadsheetCommandBarButtonItem()
        {
            ItemClick += (s, e) => _control?.CreateCommand(CommandId)?.Execute();
        }

        protected internal override bool IsShown => base.IsShown && (_control?.CreateCommand(CommandId)?.Visible ?? false);
    }
}
