// A stand-in for the DevExpress RichEdit options, events, views, popup menu, commands and command
// factory service, written from the callers in 001 (and the designer half written for it).
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Utils.Menu;
using DevExpress.XtraRichEdit.Commands;

namespace DevExpress.XtraRichEdit
{
    public enum DocumentFormat
    {
        Doc,
        OpenXml
    }

    public enum DocumentCapability
    {
        Default,
        Hidden
    }

    public abstract class RichEditOptionsBase
    {
        internal event Action Changed;

        protected void OnChanged()
        {
            Changed?.Invoke();
        }
    }

    public class AutoCorrectOptions : RichEditOptionsBase
    {
        private bool _detectUrls = true;

        public bool CorrectTwoInitialCapitals { get; set; }

        public bool DetectUrls
        {
            get { return _detectUrls; }
            set { _detectUrls = value; OnChanged(); }
        }
    }

    public class SpellCheckerOptions : RichEditOptionsBase
    {
        public bool AutoDetectDocumentCulture { get; set; } = true;
    }

    public class RichEditBehaviorOptions : RichEditOptionsBase
    {
        private DocumentCapability _createNew, _open, _printing, _saveAs, _save;

        public DocumentCapability CreateNew { get { return _createNew; } set { _createNew = value; OnChanged(); } }
        public DocumentCapability Open { get { return _open; } set { _open = value; OnChanged(); } }
        public DocumentCapability Printing { get { return _printing; } set { _printing = value; OnChanged(); } }
        public DocumentCapability SaveAs { get { return _saveAs; } set { _saveAs = value; OnChanged(); } }
        public DocumentCapability Save { get { return _save; } set { _save = value; OnChanged(); } }
    }

    /// <summary>Changes made between BeginUpdate and EndUpdate are announced once, at EndUpdate.</summary>
    public class DocumentCapabilitiesOptions : RichEditOptionsBase
    {
        private DocumentCapability _hyperlinks;
        private int _updateCount;
        private bool _changedDuringUpdate;

        public DocumentCapability Hyperlinks
        {
            get { return _hyperlinks; }
            set { _hyperlinks = value; Announce(); }
        }

        public void BeginUpdate()
        {
            _updateCount++;
        }

        public void EndUpdate()
        {
            if (_updateCount > 0 && --_updateCount == 0 && _changedDuringUpdate)
            {
                _changedDuringUpdate = false;
                OnChanged();
            }
        }

        private void Announce()
        {
            if (_updateCount > 0)
                _changedDuringUpdate = true;
            else
                OnChanged();
        }
    }

    public class RichEditControlOptions
    {
        internal RichEditControlOptions(Action changed)
        {
            AutoCorrect.Changed += changed;
            SpellChecker.Changed += changed;
            Behavior.Changed += changed;
            DocumentCapabilities.Changed += changed;
        }

        public AutoCorrectOptions AutoCorrect { get; } = new AutoCorrectOptions();
        public SpellCheckerOptions SpellChecker { get; } = new SpellCheckerOptions();
        public RichEditBehaviorOptions Behavior { get; } = new RichEditBehaviorOptions();
        public DocumentCapabilitiesOptions DocumentCapabilities { get; } = new DocumentCapabilitiesOptions();
    }

    public class RichEditUnhandledExceptionEventArgs : EventArgs
    {
        public RichEditUnhandledExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public delegate void RichEditUnhandledExceptionEventHandler(object sender, RichEditUnhandledExceptionEventArgs e);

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

    public class RichEditPopupMenu : DXPopupMenu
    {
        public void RemoveMenuItem(RichEditCommandId id)
        {
            RemoveItemsWithTag(id);
        }
    }

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(RichEditPopupMenu menu)
        {
            Menu = menu;
        }

        public RichEditPopupMenu Menu { get; }
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public class PageLayoutInfo
    {
        internal PageLayoutInfo(int pageIndex)
        {
            PageIndex = pageIndex;
        }

        public int PageIndex { get; }
    }

    public abstract class RichEditView
    {
        internal RichEditView(RichEditControl control)
        {
            Control = control;
        }

        protected RichEditControl Control { get; }

        public float ZoomFactor
        {
            get { return Control.Zoom; }
            set { Control.Zoom = value; }
        }

        public virtual IList<PageLayoutInfo> GetVisiblePageLayoutInfos()
        {
            return new List<PageLayoutInfo> { new PageLayoutInfo(0) };
        }
    }

    /// <summary>
    /// Pages here are runs of LinesPerPage lines of the text box: about an A4 page of 11 pt text
    /// between 2.5 cm margins.
    /// </summary>
    public abstract class PageBasedRichEditView : RichEditView
    {
        internal const int LinesPerPage = 46;

        internal PageBasedRichEditView(RichEditControl control) : base(control)
        {
        }

        public int PageCount => Math.Max(1, (Control.LineCount + LinesPerPage - 1) / LinesPerPage);

        public int CurrentPageIndex => Control.CaretLine / LinesPerPage;

        public override IList<PageLayoutInfo> GetVisiblePageLayoutInfos()
        {
            var first = Control.FirstVisibleLine / LinesPerPage;
            var last = Math.Max(first, Control.LastVisibleLine / LinesPerPage);
            return Enumerable.Range(first, last - first + 1).Select(index => new PageLayoutInfo(index)).ToList();
        }
    }

    public class PrintLayoutView : PageBasedRichEditView
    {
        internal PrintLayoutView(RichEditControl control) : base(control)
        {
        }
    }

    public class SimpleView : RichEditView
    {
        internal SimpleView(RichEditControl control) : base(control)
        {
        }
    }
}

namespace DevExpress.XtraRichEdit.Commands
{
    public enum RichEditCommandId
    {
        FileSave,
        CreateHyperlink,
        EditHyperlink,
        OpenHyperlink,
        CreateBookmark,
        NewCommentContentMenu,
        CutSelection,
        CopySelection,
        PasteSelection,
        Undo,
        Redo,
        ToggleFontBold,
        ToggleFontItalic,
        ToggleFontUnderline,
        ZoomIn,
        ZoomOut
    }

    public abstract class RichEditCommand
    {
        protected RichEditCommand(RichEditControl control)
        {
            Control = control;
        }

        public RichEditControl Control { get; }

        /// <summary>False when an option hides the command; a hidden command does nothing.</summary>
        public virtual bool Visible => true;

        public void Execute()
        {
            if (Visible)
                ExecuteCore();
        }

        protected abstract void ExecuteCore();
    }

    /// <summary>Saves the document to the file it was loaded from, in that file's format.</summary>
    public class SaveDocumentCommand : RichEditCommand
    {
        public SaveDocumentCommand(RichEditControl control) : base(control)
        {
        }

        public override bool Visible => Control.Options.Behavior.Save != DocumentCapability.Hidden;

        protected override void ExecuteCore()
        {
            Control.SaveDocument();
        }
    }

    internal class ActionCommand : RichEditCommand
    {
        private readonly Action _action;

        public ActionCommand(RichEditControl control, Action action) : base(control)
        {
            _action = action;
        }

        protected override void ExecuteCore()
        {
            _action();
        }
    }
}

namespace DevExpress.XtraRichEdit.Services
{
    using DevExpress.XtraRichEdit.Commands;

    public interface IRichEditCommandFactoryService
    {
        RichEditCommand CreateCommand(RichEditCommandId id);
    }

    internal class RichEditCommandFactoryService : IRichEditCommandFactoryService
    {
        private readonly RichEditControl _control;

        public RichEditCommandFactoryService(RichEditControl control)
        {
            _control = control;
        }

        /// <summary>Ids the stand-in has no command for (hyperlinks, bookmarks, comments) give null.</summary>
        public RichEditCommand CreateCommand(RichEditCommandId id)
        {
            switch (id)
            {
                case RichEditCommandId.FileSave:
                    return new SaveDocumentCommand(_control);
                case RichEditCommandId.CutSelection:
                    return new ActionCommand(_control, _control.TextBox.Cut);
                case RichEditCommandId.CopySelection:
                    return new ActionCommand(_control, _control.TextBox.Copy);
                case RichEditCommandId.PasteSelection:
                    return new ActionCommand(_control, _control.TextBox.Paste);
                case RichEditCommandId.Undo:
                    return new ActionCommand(_control, _control.TextBox.Undo);
                case RichEditCommandId.Redo:
                    return new ActionCommand(_control, _control.TextBox.Redo);
                case RichEditCommandId.ToggleFontBold:
                    return new ActionCommand(_control, () => _control.ToggleFontStyle(System.Drawing.FontStyle.Bold));
                case RichEditCommandId.ToggleFontItalic:
                    return new ActionCommand(_control, () => _control.ToggleFontStyle(System.Drawing.FontStyle.Italic));
                case RichEditCommandId.ToggleFontUnderline:
                    return new ActionCommand(_control, () => _control.ToggleFontStyle(System.Drawing.FontStyle.Underline));
                case RichEditCommandId.ZoomIn:
                    return new ActionCommand(_control, () => _control.Zoom = Math.Min(5f, _control.Zoom + 0.1f));
                case RichEditCommandId.ZoomOut:
                    return new ActionCommand(_control, () => _control.Zoom = Math.Max(0.1f, _control.Zoom - 0.1f));
                default:
                    return null;
            }
        }
    }
}
