using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Xml;
using Microsoft.CSharp;
using Xunit;

namespace Updater.Tests
{
    /// <summary>
    /// The updater updating itself: Updater.dll's Updater.UpdaterRunner, loaded and run the way the
    /// launcher's splash does it (RunUpdaterViaReflection), from a program in the launcher's folder that
    /// has the launcher's configuration.
    /// </summary>
    public class UpdaterRunnerTests
    {
        private const string SplashCall = @"
using System; using System.Reflection; using System.Windows.Forms;
static class Launcher {
    static void Main() {
        var setup = new AppDomainSetup(); setup.ApplicationBase = Application.StartupPath;
        AppDomain domain = AppDomain.CreateDomain(""UpdaterDomain"", null, setup);
        Type type = domain.Load(AssemblyName.GetAssemblyName(AppDomain.CurrentDomain.BaseDirectory + ""Updater.dll"")).GetType(""Updater.UpdaterRunner"");
        object runner = type.GetMethod(""GetInstance"").Invoke(null, null);
        type.GetMethod(""Run"").Invoke(runner, null);
        AppDomain.Unload(domain);
    }
}";

        [Theory]
        [InlineData("completed")]
        [InlineData("not completed")]
        [InlineData("none")]
        public void UpdaterTakesItsFilesFromACompletedUpdateOnly(string applicationUpdate)
        {
            var layout = new Layout();
            string launcher = Path.Combine(layout.AppDir, "Launcher.exe");
            CompileLauncher(launcher);
            File.Copy(Path.Combine(Layout.RepoRoot(), "008_SecureClientCore", "src", "SecureClientInitialRun", "App.config"), launcher + ".config");
            foreach (string dll in Directory.GetFiles(layout.UpdaterDir, "*.dll"))
            {
                File.Copy(dll, Path.Combine(layout.AppDir, Path.GetFileName(dll)));
            }

            File.WriteAllText(Path.Combine(layout.UpdaterDir, "data.txt"),
                "<Application><CurrentVersion>1.0</CurrentVersion><UpdateWebServiceURL>" + layout.ServiceUrl +
                "UpdateService.asmx</UpdateWebServiceURL><WebServiceTimeout>10000</WebServiceTimeout></Application>");
            string update = Path.Combine(layout.UpdaterDir, "Updates", "1.1");
            Directory.CreateDirectory(Path.Combine(layout.UpdaterDir, "Updates"));
            if (applicationUpdate != "none")
            {
                Directory.CreateDirectory(Path.Combine(update, "UpdaterUpdates"));
                File.WriteAllText(Path.Combine(update, "UpdaterUpdates", "updater-part.txt"), "1.1");
            }

            if (applicationUpdate == "completed")
            {
                File.WriteAllText(Path.Combine(update, "updateCompleted.txt"), string.Empty);
            }

            Assert.Equal(0, Layout.RunMono("\"" + launcher + "\"", layout.AppDir));

            var data = new XmlDocument();
            data.Load(Path.Combine(layout.UpdaterDir, "data.txt"));
            string version = data.SelectSingleNode("/Application/CurrentVersion").InnerText;
            bool flagForSplash = File.Exists(Path.Combine(layout.AppDir, "UpdaterProgrammeUpdater.tmp"));
            if (applicationUpdate == "completed")
            {
                Assert.Equal("1.1", File.ReadAllText(Path.Combine(layout.UpdaterDir, "updater-part.txt")));
                Assert.False(Directory.Exists(update));
                Assert.Equal("1.1", version);
                Assert.True(flagForSplash);
            }
            else
            {
                Assert.False(File.Exists(Path.Combine(layout.UpdaterDir, "updater-part.txt")));
                Assert.Equal(applicationUpdate != "none", Directory.Exists(update));
                Assert.Equal("1.0", version);
                Assert.False(flagForSplash);
            }
        }

        private static void CompileLauncher(string path)
        {
            var parameters = new CompilerParameters(new[] { "System.dll", "System.Windows.Forms.dll" }, path) { GenerateExecutable = true };
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, SplashCall);
            Assert.Empty(results.Errors);
        }
    }
}
