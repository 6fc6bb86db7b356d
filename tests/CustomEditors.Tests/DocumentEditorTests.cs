using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Commands;
using Surpass.Common.CustomEditors;
using Surpass.Common.CustomEditors.CustomEditorForm;
using Surpass.Common.CustomEditors.CustomEditorForm.Events;
using Surpass.Common.CustomEditors.CustomEditorForm.Exceptions;
using Surpass.Common.CustomEditors.CustomEditorForm.Factory;
using Surpass.Common.CustomEditors.CustomEditorForm.Parameters;
using Surpass.Common.CustomEditors.Parameters;
using Xunit;

namespace CustomEditors.Tests
{
    public class DocumentEditorTests
    {
        private static RichEditControl RichEditOf(ICustomEditorForm form)
        {
            return ((Form)form).Controls.OfType<RichEditControl>().Single();
        }

        private static RichTextBox TextBoxOf(ICustomEditorForm form)
        {
            return RichEditOf(form).Controls.OfType<RichTextBox>().Single();
        }

        private static ICustomEditorForm OpenForm(UiThread ui, string path, CustomEditorFormModes mode, bool autoSave = false)
        {
            return ui.Invoke(() =>
            {
                var form = Factory.GetDocumentEditorForm(new CustomEditorFormParameters { Mode = mode, AutoSaveEnabled = autoSave, IsRecordingEnabled = false });
                form.Open(path, "Answer");
                form.BringToFront(ui.HostHandle);
                return form;
            });
        }

        [Fact]
        public void Regular_mode_saves_the_edited_text_to_the_docx()
        {
            var path = TestFiles.CreateDocx(TestFiles.NewFolder(), "First answer line.", "Second line.");
            using (var ui = new UiThread())
            {
                SavedEventArgs saved = null;
                var form = OpenForm(ui, path, CustomEditorFormModes.Regular);
                ui.Invoke(() =>
                {
                    form.Saved += (sender, e) => saved = e;
                    TextBoxOf(form).AppendText(" Added in the editor.");
                    form.Save();
                });

                Assert.Equal("First answer line.\nSecond line. Added in the editor.", TestFiles.ReadDocxText(path));
                Assert.Equal(path, saved.Path);
                Assert.Empty(saved.Exception.InnerExceptions);
                Assert.Equal("Answer.docx", ui.Invoke(() => ((Form)form).Text));
            }
        }

        [Fact]
        public void Auto_save_saves_once_the_form_has_loaded()
        {
            var path = TestFiles.CreateDocx(TestFiles.NewFolder(), "Draft.");
            var written = File.GetLastWriteTimeUtc(path);
            using (var ui = new UiThread())
            {
                SavedEventArgs saved = null;
                ui.Invoke(() =>
                {
                    var form = Factory.GetDocumentEditorForm(new CustomEditorFormParameters { Mode = CustomEditorFormModes.Regular, AutoSaveEnabled = true });
                    form.Saved += (sender, e) => saved = e;
                    System.Threading.Thread.Sleep(1100);
                    form.Open(path, "Answer");
                    form.BringToFront(ui.HostHandle);
                });

                Assert.True(ui.WaitFor(() => saved != null, TimeSpan.FromSeconds(15)));
                Assert.Equal(path, saved.Path);
                Assert.True(File.GetLastWriteTimeUtc(path) > written);
                Assert.Equal("Draft.", TestFiles.ReadDocxText(path));
            }
        }

        [Theory]
        [InlineData(CustomEditorFormModes.Regular, "homeRibbonPage1 insertRibbonPage1 mailingsRibbonPage1 reviewRibbonPage1 viewRibbonPage1 helpRibbonPage", true)]
        [InlineData(CustomEditorFormModes.Restricted, "homeRibbonPage1 insertRibbonPage1 reviewRibbonPage1 viewRibbonPage1", true)]
        [InlineData(CustomEditorFormModes.ReadOnly, "homeRibbonPage1 insertRibbonPage1 reviewRibbonPage1 viewRibbonPage1", false)]
        public void Each_mode_shows_only_what_its_behaviour_context_leaves(CustomEditorFormModes mode, string visiblePages, bool saveShown)
        {
            var path = TestFiles.CreateDocx(TestFiles.NewFolder(), "Text.");
            using (var ui = new UiThread())
            {
                var form = OpenForm(ui, path, mode);
                ui.Invoke(() =>
                {
                    var ribbon = ((Form)form).Controls.OfType<RibbonControl>().Single();
                    var richEdit = RichEditOf(form);
                    var restricted = mode != CustomEditorFormModes.Regular;

                    Assert.Equal("Text.", TextBoxOf(form).Text);
                    Assert.Equal(visiblePages, string.Join(" ", ribbon.VisiblePageNames));
                    Assert.False(ribbon.GetGroupByName("infoRibbonPageGroup1").Visible);
                    Assert.Equal(!restricted, ribbon.GetGroupByName("linksRibbonPageGroup1").Visible);
                    Assert.Equal(!restricted, ribbon.GetGroupByName("documentTrackingRibbonPageGroup1").Visible);
                    Assert.Equal(restricted, richEdit.Options.Behavior.Open == DocumentCapability.Hidden);
                    Assert.Equal(restricted, richEdit.Document.CharacterStyles["Hyperlink"] == null);
                    Assert.Equal(saveShown, richEdit.CreateCommand(RichEditCommandId.FileSave).Visible);
                });
            }
        }

        [Fact]
        public void Read_only_mode_does_not_save()
        {
            var path = TestFiles.CreateDocx(TestFiles.NewFolder(), "Source material.");
            var before = File.ReadAllBytes(path);
            using (var ui = new UiThread())
            {
                var savedCount = 0;
                var form = OpenForm(ui, path, CustomEditorFormModes.ReadOnly);
                ui.Invoke(() =>
                {
                    form.Saved += (sender, e) => savedCount++;
                    TextBoxOf(form).AppendText(" Changed.");
                    form.Save();
                    RichEditOf(form).CreateCommand(RichEditCommandId.FileSave).Execute();
                });

                Assert.Equal(0, savedCount);
                Assert.Equal(before, File.ReadAllBytes(path));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void A_save_that_fails_five_times_is_reported_critical_only_while_closing(bool closing)
        {
            var folder = TestFiles.NewFolder();
            var path = TestFiles.CreateDocx(folder, "Text.");
            using (var ui = new UiThread())
            {
                SavingException failure = null;
                var form = OpenForm(ui, path, CustomEditorFormModes.Regular);
                ui.Invoke(() =>
                {
                    form.UnhandledException += (sender, e) => failure = e as SavingException;
                    Directory.Delete(folder, true);
                    if (closing)
                    {
                        form.Closed += (sender, e) => form.Save();
                        form.Close();
                    }
                    else
                    {
                        form.Save();
                    }
                });

                Assert.NotNull(failure);
                Assert.Equal(5, failure.InnerExceptions.Count);
                Assert.Equal(closing, failure.Critical);
            }
        }

        [Fact]
        public void The_core_opens_a_quoted_path_and_saves_on_close_with_the_editor_as_sender()
        {
            var path = TestFiles.CreateDocx(TestFiles.NewFolder(), "Essay.");
            using (var ui = new UiThread())
            {
                object savedSender = null, closedSender = null;
                ICustomEditor editor = null;
                ui.Invoke(() =>
                {
                    editor = new DocumentEditor(new CustomEditorParameters { Mode = CustomEditorModes.NoSourceMaterial, AutoSaveEnabled = false, IsRecordingEnabled = false });
                    editor.Saved += (sender, e) => savedSender = sender;
                    // As CustomEditorProcessWrapper does: save when the editor closes.
                    editor.Closed += (sender, e) => { closedSender = sender; editor.Save(); };
                    editor.Open("\"" + path + "\"", "Essay");
                    editor.BringToFront(ui.HostHandle);
                    var form = Application.OpenForms.OfType<Surpass.Common.CustomEditors.DocumentEditorForm.DocumentEditorForm>().Single();
                    TextBoxOf(form).AppendText(" Finished.");
                    editor.Close();
                });

                Assert.Equal("Essay. Finished.", TestFiles.ReadDocxText(path));
                Assert.Same(editor, closedSender);
                Assert.Same(editor, savedSender);
            }
        }

        [Fact]
        public void A_file_the_editor_cannot_open_is_reported_with_the_editor_as_sender()
        {
            var path = Path.Combine(TestFiles.NewFolder(), "notes.odt");
            File.WriteAllText(path, "not a docx");
            using (var ui = new UiThread())
            {
                object sender = null;
                Exception reported = null;
                ui.Invoke(() =>
                {
                    var editor = new DocumentEditor(new CustomEditorParameters { Mode = CustomEditorModes.NoSourceMaterial });
                    editor.UnhandledException += (s, e) => { sender = s; reported = e; };
                    editor.Open(path, "Notes");
                    editor.BringToFront(ui.HostHandle);
                    Assert.Same(editor, sender);
                });

                Assert.IsType<UnhandledException>(reported);
            }
        }

        [Fact]
        public void A_save_after_a_failure_whose_report_threw_is_written()
        {
            var folder = TestFiles.NewFolder();
            var path = TestFiles.CreateDocx(folder, "Text.");
            using (var ui = new UiThread())
            {
                var form = OpenForm(ui, path, CustomEditorFormModes.Regular);
                ui.Invoke(() =>
                {
                    var reports = 0;
                    form.UnhandledException += (sender, e) =>
                    {
                        if (reports++ == 0)
                            throw new InvalidOperationException("The host's report handler failed.");
                    };
                    Directory.Delete(folder, true);
                    Assert.Throws<InvalidOperationException>(() => form.Save());

                    Directory.CreateDirectory(folder);
                    TextBoxOf(form).AppendText(" Kept.");
                    form.Save();
                });

                Assert.Equal("Text. Kept.", TestFiles.ReadDocxText(path));
            }
        }
    }
}
