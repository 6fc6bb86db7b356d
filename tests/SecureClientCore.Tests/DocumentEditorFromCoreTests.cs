using System;
using System.Linq;
using System.Windows.Forms;
using Autofac;
using SecureClientCore.Logging;
using Surpass.Common.CustomEditors;
using Surpass.Common.CustomEditors.DocumentEditorForm;
using Surpass.Common.CustomEditors.Parameters;
using Surpass.Common.DesktopManagement;
using Surpass.Common.DesktopManagement.ProcessStarter;
using Xunit;
using CustomEditors.Tests;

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
            string path = TestFiles.CreateDocx(TestFiles.NewFolder(), "Essay.");
            IDesktopProcessManager manager = BuildManager();
            using var ui = new UiThread();
            string watched = null;
            object exitedSender = null;

            // As AttachmentController opens an attachment: the document path in quotes, on the UI thread.
            IProcess process = ui.Invoke(() =>
            {
                IProcess created = manager.CreateProcess(SimulationExecutable, "\"" + path + "\"", "Essay");
                created.DocId = path;
                created.Exited += (sender, e) => exitedSender = sender;
                created.Watch(created.DocId, (file, changed, deleted) => watched = file, 1000);
                created.BringToFront(created.MainWindowHandle, ui.HostHandle, (window, owner, top) => true);
                return created;
            });

            Assert.IsType<CustomEditorProcessWrapper>(process);
            Assert.Same(process, manager.GetLaunchedProcesses().Single());

            // The candidate types and closes the editor window: the wrapper saves the file on close.
            ui.Invoke(() =>
            {
                var form = Application.OpenForms.OfType<DocumentEditorForm>().Single();
                form.Controls.OfType<DevExpress.XtraRichEdit.RichEditControl>().Single()
                    .Controls.OfType<RichTextBox>().Single().AppendText(" Finished.");
                form.Close();
                return 0;
            });

            Assert.Equal("Essay. Finished.", TestFiles.ReadDocxText(path));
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
    }
}
