/*
 * A document editing window built on the DevExpress rich text control and hosted by the
 * CustomEditorForm base. The constructor sets up the controls, skins and spell-check dictionaries.
 * It also picks a behaviour context from the parameters' mode and replaces the control's command
 * factory so commands can reach Save. Event handlers then keep the zoom track bar and the editor's
 * zoom factor in step and keep the page caption current. A timer recounts words after edits.
 * Errors from the spell checker, the editor and document loading go to OnUnhandledException, and
 * Dispose detaches handlers and releases the behaviour and timer once.
 */
namespace Surpass.Common.CustomEditors.DocumentEditorForm
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Resources;
    using System.Threading;
    using System.Windows.Forms;
    using CustomEditorForm;
    using CustomEditorForm.Exceptions;
    using CustomEditorForm.Parameters;
    using Behaviour;
    using DevExpress.Utils.Extensions;
    using DevExpress.XtraRichEdit;
    using DevExpress.XtraRichEdit.API.Native;
    using DevExpress.XtraRichEdit.Services;
    using DevExpress.XtraSpellChecker;
    using DevExpress.XtraBars.Helpers;
    using Infrastructure;
    
    public partial class DocumentEditorForm : CustomEditorForm
    {
        private const string DefaultSkinName = "Office 2019 Colorful";

        /// <summary>
        /// Registered with the designer's components container, so components.Dispose also releases
        /// it. Each content change calls Start and each Tick stops it, so one recount follows a
        /// burst of edits.
        /// </summary>
        private readonly System.Windows.Forms.Timer _documentStatisticsTimer;
        private readonly BehaviourContext _behaviourContext;
        private readonly ResourceManager _resourceManager;
        /// <summary>
        /// Guards the one-time cleanup in Dispose against repeated calls.
        /// </summary>
        private bool _disposed;

        public DocumentEditorForm(IEnumerable<HunspellDictionary> dictionaries, CustomEditorFormParameters parameters) : base(parameters)
        {
            // Must run first, because every later step uses designer-created fields, including the
            // components container passed to the timer.
            InitializeComponent();
            
            _documentStatisticsTimer = new System.Windows.Forms.Timer(components);

            InitSkinGallery();
            SubscribeEvents();

            // Uses the calling thread's culture as the spell checker's culture.
            // InitHunspellDictionaries turns off document culture detection so this setting stays
            // in force.
            InitHunspellDictionaries(dictionaries, Thread.CurrentThread.CurrentCulture);

            ribbonControl.SelectedPage = homeRibbonPage1;
            
            //Enables skins for SC
            SetEditorStyle();
            
            // An unknown mode throws NotImplementedException here, and the constructor fails.
            _behaviourContext = GetBehaviourContext(parameters);
            _behaviourContext.SetBehaviour(this);

            ribbonControl.ShowApplicationButton = DevExpress.Utils.DefaultBoolean.False;
            ribbonControl.ShowToolbarCustomizeItem = false;
            
            richEditControl.Options.AutoCorrect.CorrectTwoInitialCapitals = true;

            // Provides the "wordCount" and "pageNumeration" format strings used for the status bar
            // captions.
            _resourceManager = new ResourceManager("Surpass.Common.CustomEditors.DocumentEditorForm.Resources.Localization", typeof(DocumentEditorForm).Assembly);

            // Wraps the control's existing command factory and passes Save in as a delegate.
            // Registering the wrapper makes the rich edit control create its commands through it.
            var customRichEditCommandFactoryService = new CustomRichEditCommandFactoryService(richEditControl, richEditControl.GetService<IRichEditCommandFactoryService>(), Save);

            richEditControl.ReplaceService<IRichEditCommandFactoryService>(customRichEditCommandFactoryService);
        }

        /// <summary>
        /// Read by CalculateDocumentStatistics and passed to StatisticsVisitor, so a change takes
        /// effect on the next recount.
        /// </summary>
        public bool IsTextboxesIncluded { get; set; }
        
        #region EventHandlers

        private void RibbonStatusBar_Invalidated(Object sender, InvalidateEventArgs e)
        {
            SetCurrentCulture();
        }

        private void OnDocumentLoaded(Object sender, EventArgs e)
        {
            // Applies the track bar's current percentage to a newly loaded document, e.g. 150
            // becomes a zoom factor of 1.5.
            richEditControl.ActiveView.ZoomFactor = Convert.ToInt32(zoomTrackBarValue.EditValue) / 100f;
        }

        private void OnContentChanged(Object sender, EventArgs e)
        {
            _documentStatisticsTimer.Start();
        }

        private void OnDocumentStatisticsTimerTick(Object sender, EventArgs e)
        {
            // Stopping first makes the timer fire only once per started run.
            _documentStatisticsTimer.Stop();

            // BeginInvoke posts the recount to the message queue, so it runs after the current
            // tick handler returns instead of inside it.
            BeginInvoke(new Action(CalculateDocumentStatistics));
        }

        private void OnDocStatisticsButtonClicked(Object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The dialog copies TopMost and the form's look and feel, and it is disposed once
            // ShowDialog returns.
            using (var docStatisticsForm = new DocumentStatisticsForm(this, richEditControl.Document))
            {
                docStatisticsForm.TopMost = TopMost;
                docStatisticsForm.LookAndFeel.ParentLookAndFeel = LookAndFeel;

                docStatisticsForm.ShowDialog();
            }
        }

        private void OnFormClosing(Object sender, FormClosingEventArgs e)
        {
            IsClosing = true;
        }

        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            RaiseClosed(sender, e);
        }

        private void OnUnhandledExceptionSpellChecker(Object sender, SpellCheckerUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps the spell checker from processing it further; it
            // is then reported wrapped in UnhandledException.
            e.Handled = true;

            OnUnhandledException(this, new UnhandledException(e.Exception.Message, e.Exception));
        }

        private void OnUnhandledExceptionRichEditControl(Object sender, RichEditUnhandledExceptionEventArgs e)
        {
            e.Handled = true;

            // This is an exact type match, so a SavingException, such as the one SaveFileOnDisc
            // throws, is passed on unwrapped. A subclass of it is wrapped like any other error.
            if(e.Exception.GetType() == typeof(SavingException))
            {
                OnUnhandledException(this, e.Exception);

                return;
            }

            OnUnhandledException(this, new UnhandledException(e.Exception.Message, e.Exception));
        }

        private void OnLoaded(Object sender, EventArgs e)
        {
            OnFormLoad();

            ribbonStatusBar.Invalidate();
        }

        private void OnZoomViaControlChanged(Object sender, EventArgs e)
        {
            // The cast unboxes EditValue and needs it to hold an int. For example, 75 gives a
            // ratio of 0.75 and the caption "75%".
            int zoomTrackBarPercentageValue = (int)zoomTrackBarValue.EditValue;
            float zoomTrackbarRatio = zoomTrackBarPercentageValue / 100f;

            richEditControl.ActiveView.ZoomFactor = zoomTrackbarRatio;
            
            zoomTrackBarValue.Caption = $"{zoomTrackBarPercentageValue}%";
        }

        private void OnZoomViaCommandChanged(Object sender, EventArgs e)
        {
            float richEditZoomRatio = richEditControl.ActiveView.ZoomFactor;

            // Converts the editor's ratio to a whole percentage, e.g. 1.234 becomes 123. Setting
            // EditValue raises EditValueChanged, so OnZoomViaControlChanged then writes 1.23 back
            // to the editor.
            zoomTrackBarValue.EditValue = Convert.ToInt32(Math.Round(richEditZoomRatio * 100f));
            zoomTrackBarValue.Caption = $"{Math.Round(richEditZoomRatio * 100f)}%";
        }

        private void OnVisiblePagesChanged(Object sender, EventArgs e)
        {
            if (richEditControl.ActiveView is PageBasedRichEditView)
            {
                pageNumberingBarItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;

                // Takes the first visible page's zero-based index, so at least one visible page
                // must exist, since First throws otherwise. The +1 below turns it into a page
                // number for display.
                int currentPageIndex = richEditControl.ActiveView.GetVisiblePageLayoutInfos().First().PageIndex;
                PageBasedRichEditView simpleView = richEditControl.ActiveView as PageBasedRichEditView;

                ChangePageNumberingTextInStatusBar(currentPageIndex + 1, simpleView.PageCount);
            }

            // In the simple view there are no pages, so the page caption is hidden.
            if (richEditControl.ActiveView is SimpleView)
            {
                pageNumberingBarItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            }
        }

        private void OnSelectionChanged(Object sender, EventArgs e)
        {
            if (richEditControl.ActiveView is PageBasedRichEditView)
            {
                pageNumberingBarItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;

                PageBasedRichEditView simpleView = richEditControl.ActiveView as PageBasedRichEditView;

                // Uses the page holding the current selection rather than the first visible page,
                // e.g. index 2 of 10 pages shows as page 3 of 10.
                ChangePageNumberingTextInStatusBar(simpleView.CurrentPageIndex + 1, simpleView.PageCount);
            }

            if (richEditControl.ActiveView is SimpleView)
            {
                pageNumberingBarItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            }
        }

        #endregion

        #region PublicMethods 

        public void CalculateDocumentStatistics()
        {
            // Visits each non-null element the iterator yields, and the visitor accumulates the
            // word count shown in the status bar button.
            var it = new DocumentIterator(richEditControl.Document, true);
            var visitor = new StatisticsVisitor(IsTextboxesIncluded);

            while (it.MoveNext())
            {
                if (it.Current != null)
                {
                    it.Current.Accept(visitor);
                }
            }

            docStatisticsBarButton.Caption = string.Format(_resourceManager.GetString("wordCount"), visitor.WordCount);
        }

        public override void SaveFileOnDisc(string fileLocation, string fileExtension)
        {
            // Saves into memory first so that an empty result is caught before the target file is
            // created. FileMode.Create then replaces any existing file at that location.
            using (var stream = new MemoryStream())
            {
                richEditControl.SaveDocument(stream, GetSavingFormat(fileExtension));

                if (stream.Length == 0)
                {
                    throw new SavingException("Internal Document Editor error - unable to save document to stream.");
                }

                using (var fileStream = new FileStream(fileLocation, FileMode.Create, FileAccess.Write))
                {
                    stream.WriteTo(fileStream);
                }
            }
        }

        public override void SetModified(bool isModified)
        {
            richEditControl.Modified = isModified;
        }

        protected override void LoadDocument(string path, string windowTitle)
        {
            try
            {
                // With a window title, the path's extension is appended, e.g. "Report" and
                // "C:\docs\a.docx" give "Report.docx". Without one, the file name "a.docx" is
                // used.
                Text = string.IsNullOrEmpty(windowTitle) ? Path.GetFileName(path) : $"{windowTitle}{Path.GetExtension(path)}";
                richEditControl.LoadDocument(path);
            }
            catch (Exception ex)
            {
                // Load failures are reported through OnUnhandledException rather than thrown to
                // the caller.
                OnUnhandledException(this, new UnhandledException(ex.Message, ex));
            }
        }

        #endregion

        #region Destructor

        protected override void Dispose(bool disposing)
        {
            // The container, which also holds the statistics timer, is disposed only on the
            // explicit disposing path.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            // This block runs once whether or not disposing is true. It detaches handlers, ends
            // the behaviour and stops the timer before the base class disposes.
            if(!_disposed)
            {
                DisableAutoSave();

                UnsubscribeEvents();

                if (_behaviourContext != null)
                {
                    _behaviourContext.UnInitialize();
                }

                if (_documentStatisticsTimer != null)
                {
                    _documentStatisticsTimer.Stop();
                    _documentStatisticsTimer.Dispose();
                }

                _disposed = true;
            }

            base.Dispose(disposing);

            GC.SuppressFinalize(this);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The match is exact and case-sensitive, so only ".doc" and ".docx" are accepted, and
        /// ".DOCX" or an empty extension throws.
        /// </summary>
        private DocumentFormat GetSavingFormat(string extension)
        {
            switch (extension)
            {
                case ".doc":
                    return DocumentFormat.Doc;
                case ".docx":
                    return DocumentFormat.OpenXml;
                default:
                    throw new NotImplementedException($"{extension} format is not supported by document editor");
            }
        }

        /// <summary>
        /// Maps each supported mode to its own context type; the chosen context is applied to the
        /// form in the constructor.
        /// </summary>
        private BehaviourContext GetBehaviourContext(CustomEditorFormParameters parameters)
        {
            switch(parameters.Mode)
            {
                case CustomEditorFormModes.Regular:
                    return new DefaultBehaviourContext();

                case CustomEditorFormModes.Restricted:
                    return new RestrictedBehaviourContext();

                case CustomEditorFormModes.ReadOnly:
                    return new ReadOnlyBehaviourContext();

                default:
                    throw new NotImplementedException("This mode is not implemented");
            }
        }

        private void ChangePageNumberingTextInStatusBar(int currentPage, int pageCount)
        {
            // The format string receives the one-based page number and the total, e.g. 3 and 10.
            pageNumberingBarItem.Caption = $"{string.Format(_resourceManager.GetString("pageNumeration"), currentPage, pageCount)}";
        }

        #endregion

        #region Initialization, Subscription\Unsubscription region

        private void SetEditorStyle()
        {
            // The form, the ribbon and the spell checker all get the same skin name, so the spell
            // checker's dialogs match the editor.
            LookAndFeel.UseDefaultLookAndFeel = false;
            LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Skin;
            LookAndFeel.SkinName = DefaultSkinName;

            ribbonControl.ColorScheme = DevExpress.XtraBars.Ribbon.RibbonControlColorScheme.Yellow;
            spellChecker.LookAndFeel.SkinName = DefaultSkinName;
            spellChecker.LookAndFeel.UseDefaultLookAndFeel = false;
        }

        private void InitSkinGallery()
        {
            // Fills the ribbon's skin gallery item with the available skins.
            SkinHelper.InitSkinGallery(rgbiSkins, true);
        }

        private void InitHunspellDictionaries(IEnumerable<HunspellDictionary> dictionaries, CultureInfo currentCulture)
        {
            // Each supplied dictionary is added in the order given.
            dictionaries.ForEach(x => { spellChecker.Dictionaries.Add(x); });
            richEditControl.Options.SpellChecker.AutoDetectDocumentCulture = false;

            spellChecker.Culture = currentCulture;
        }

        private void SubscribeEvents()
        {
            _documentStatisticsTimer.Tick += OnDocumentStatisticsTimerTick;

            spellChecker.UnhandledException += OnUnhandledExceptionSpellChecker;

            zoomTrackBarValue.EditValueChanged += OnZoomViaControlChanged;

            richEditControl.ZoomChanged += OnZoomViaCommandChanged;
            richEditControl.VisiblePagesChanged += OnVisiblePagesChanged;
            richEditControl.SelectionChanged += OnSelectionChanged;
            richEditControl.DocumentLoaded += OnDocumentLoaded;
            richEditControl.ContentChanged += OnContentChanged;
            richEditControl.UnhandledException += OnUnhandledExceptionRichEditControl;

            docStatisticsBarButton.ItemClick += OnDocStatisticsButtonClicked;

            Load += OnLoaded;
            FormClosing += OnFormClosing;
            FormClosed += OnFormClosed;

            ribbonStatusBar.Invalidated += RibbonStatusBar_Invalidated;
        }

        private void UnsubscribeEvents()
        {
            // Each field is null-checked before its handlers are removed, because this runs from
            // Dispose.
            if (_documentStatisticsTimer != null)
            {
                _documentStatisticsTimer.Tick -= OnDocumentStatisticsTimerTick;
            }

            if (richEditControl != null)
            {
                richEditControl.ZoomChanged -= OnZoomViaCommandChanged;
                richEditControl.VisiblePagesChanged -= OnVisiblePagesChanged;
                richEditControl.SelectionChanged -= OnSelectionChanged;
                richEditControl.ContentChanged -= OnContentChanged;
            }

            if (docStatisticsBarButton != null)
            {
                docStatisticsBarButton.ItemClick -= OnDocStatisticsButtonClicked;
            }

            if (zoomTrackBarValue != null)
            {
                zoomTrackBarValue.EditValueChanged -= OnZoomViaControlChanged;
            }

            if (spellChecker != null)
            {
                spellChecker.UnhandledException -= OnUnhandledExceptionSpellChecker;
            }

            Load -= OnLoaded;
            FormClosing -= OnFormClosing;
            FormClosed -= OnFormClosed;
        }

        #endregion
    }
}
