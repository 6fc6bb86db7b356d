using System;
using System.Linq;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using Easy.MessageHub;
using SecureClientCore;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Utility;
using ZALNOLIA.Surpass.SecureClient;
using ZALNOLIA.Surpass.SecureClient.IoC;
using Xunit;

namespace SecureClient.Tests
{
    /// <summary>
    /// Opens the program's first window as Program.StartClient does: the command line through
    /// CCommandLineArgsFactory, the container through the Bootstrapper, the window through IFormSelector.
    /// </summary>
    internal sealed class ProgramForms : IDisposable
    {
        private readonly UiThread _ui = new UiThread();
        private Bootstrapper _bootstrapper;

        public ProgramForms(string commandLine)
        {
            TestHostConfiguration.KeepAppConfig();
            string[] args = Arguments.SplitCommandLine(commandLine);
            CommandLineArgs = CCommandLineArgsFactory.DecodeCommandLineParameters(args);
            MainForm = _ui.Invoke(() =>
            {
                _bootstrapper = new Bootstrapper(CommandLineArgs, new CCompatibilityInformation(), MessageHub.Instance);
                Form form = _bootstrapper.Resolve<IFormSelector>().CreateForm();
                form.WindowState = FormWindowState.Normal;
                form.Show();
                return form;
            });
        }

        public ICommandLineArgs CommandLineArgs { get; }

        public Form MainForm { get; }

        public UiThread Ui => _ui;

        /// <summary>The first browser control of a window.</summary>
        public ChromiumWebBrowser BrowserOf(Form form)
        {
            return _ui.Invoke(() => Descendants(form).OfType<ChromiumWebBrowser>().FirstOrDefault());
        }

        /// <summary>Waits until the browser has loaded (not loading, with an address).</summary>
        public bool WaitForPage(ChromiumWebBrowser browser)
        {
            return _ui.WaitFor(() => browser.IsBrowserInitialized && !browser.IsLoading && !string.IsNullOrEmpty(browser.Address), TimeSpan.FromSeconds(20));
        }

        /// <summary>Runs a script in the page as the page's own script would (a call on a bound object).</summary>
        public JavascriptResponse Evaluate(ChromiumWebBrowser browser, string script)
        {
            var task = _ui.Invoke(() => browser.EvaluateScriptAsync(script));
            Assert.True(task.Wait(TimeSpan.FromSeconds(20)), "script did not finish: " + script);
            return task.Result;
        }

        public T OpenForm<T>() where T : Form
        {
            return _ui.Invoke(() => Application.OpenForms.OfType<T>().FirstOrDefault());
        }

        public void Dispose()
        {
            _ui.Invoke(() =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Text != "Host").ToList())
                {
                    form.Dispose();
                }

                _bootstrapper?.Dispose();
            });
            _ui.Dispose();
        }

        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}
