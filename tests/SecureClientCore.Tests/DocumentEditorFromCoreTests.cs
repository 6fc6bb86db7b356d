using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Autofac;
using DocumentFormat.OpenXml.Packaging;
using SecureClientCore.Logging;
using Surpass.Common.CustomEditors;
using Surpass.Common.CustomEditors.DocumentEditorForm;
using Surpass.Common.CustomEditors.Parameters;
using Surpass.Common.DesktopManagement;
using Surpass.Common.DesktopManagement.ProcessStarter;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace SecureClientCore.Tests
{
    /// <summary>
    /// With office simulation on, the core opens a candidate's .docx in the program's own document
    /// editor: DesktopProcessManager -> DocumentEditorStarter -> CustomEditorProcessWrapper ->
    /// ICustomEditor.Open -> Factory.GetDocumentEditorForm, registered as the client's bootstrapper does.
    /// </summary>
    public class DocumentEditorFromCoreTests
    {
        // The configured Word simulation executable: not a runner name, so the document's extension picks the runner.
        private const string SimulationExecutable = @"C:\Program Files\Simulation\editor.exe";

        [Fact]
        public void TheCoreOpensADocxInTheDocumentEditorAndItIsSavedWhenTheEditorCloses()
        {
            string path = CreateDocx("Essay.");
            IDesktopProcessManager manager = BuildManager();
            var ui = UiThread.Host;
            string watched = null;
            object exitedSender = null;

            // As AttachmentController opens an attachment: the document path in quotes, on the UI thread.
            IProcess process = Invoke(ui, () =>
            {
                IProcess created = manager.CreateProcess(SimulationExecutable, "\"" + path + "\"", "Essay");
                created.DocId = path;
                created.Exited += (sender, e) => exitedSender = sender;
                created.Watch(created.DocId, (file, changed, deleted) => watched = file, 1000);
                created.BringToFront(created.MainWindowHandle, ui.Handle, (window, owner, top) => true);
                return created;
            });

            Assert.IsType<CustomEditorProcessWrapper>(process);
            Assert.Same(process, manager.GetLaunchedProcesses().Single());

            // The candidate types and closes the editor window: the wrapper saves the file on close.
            Invoke(ui, () =>
            {
                var form = Application.OpenForms.OfType<DocumentEditorForm>().Single();
                form.Controls.OfType<DevExpress.XtraRichEdit.RichEditControl>().Single()
                    .Controls.OfType<RichTextBox>().Single().AppendText(" Finished.");
                form.Close();
                return 0;
            });

            Assert.Equal("Essay. Finished.", ReadDocxText(path));
            Assert.Equal(path, watched);
            Assert.Same(process, exitedSender);
            Assert.True(process.HasExited);
            Assert.Empty(manager.GetLaunchedProcesses());
        }

        private static IDesktopProcessManager BuildManager()
        {
            var builder = new ContainerBuilder();
            builder.RegisterInstance(Logger.GetInstance()).As<SecureClient.Common.ILogger>();
            builder.RegisterType<ProcessHelper>().As<IProcessHelper>().SingleInstance();
            builder.RegisterType<RunnerTypeDetector>().As<RunnerTypeDetector>().SingleInstance();
            builder.RegisterType<DesktopProcessManager>().As<IDesktopProcessManager>()
                .WithParameter("byodMonitoringIntervalSeconds", 0)
                .SingleInstance();

            // Bootstrapper.RegularDocsRegistration (BYOD with office simulation; recording off here).
            var editorParameters = new CustomEditorParameters { AutoSaveEnabled = true, IsRecordingEnabled = false, Mode = CustomEditorModes.NoSourceMaterial };
            builder.Register(_ => new DocumentEditor(editorParameters)).Named<ICustomEditor>(nameof(DocumentEditor)).ExternallyOwned();
            builder.Register(_ => new DocumentEditorStarter(_.ResolveNamed<ICustomEditor>(nameof(DocumentEditor)), _.Resolve<SecureClient.Common.ILogger>()))
                .Keyed<IProcessStarterBase>(RunnerType.WordDocumentEditor);
            return builder.Build().Resolve<IDesktopProcessManager>();
        }

        private static T Invoke<T>(Form ui, Func<T> function)
        {
            return (T)ui.Invoke(function);
        }

        private static string CreateDocx(string text)
        {
            string folder = Path.Combine(Path.GetTempPath(), "hedcore-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "answer.docx");
            using (var document = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                document.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(new W.Run(new W.Text(text)))));
            }
            return path;
        }

        private static string ReadDocxText(string path)
        {
            using (var document = WordprocessingDocument.Open(path, false))
            {
                return string.Join("\n", document.MainDocumentPart.Document.Body.Elements<W.Paragraph>().Select(p => p.InnerText));
            }
        }

        /// <summary>The program's UI thread: an STA thread running a message loop with a shown main window.</summary>
        private static class UiThread
        {
            private static readonly Lazy<Form> SharedHost = new Lazy<Form>(() =>
            {
                Form host = null;
                using (var ready = new ManualResetEventSlim())
                {
                    var thread = new Thread(() =>
                    {
                        host = new Form { Text = "Host", ShowInTaskbar = false };
                        host.Show();
                        ready.Set();
                        Application.Run();
                    });
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.IsBackground = true;
                    thread.Start();
                    ready.Wait();
                }
                return host;
            });

            public static Form Host => SharedHost.Value;
        }
    }
}
