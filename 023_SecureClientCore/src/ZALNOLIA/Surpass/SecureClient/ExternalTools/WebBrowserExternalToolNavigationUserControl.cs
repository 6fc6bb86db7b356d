using System;
using System.Drawing;
using System.Windows.Forms;
using SecureClientCore.ExternalTools;
using SecureClientCore.Local;

namespace ZALNOLIA.Surpass.SecureClient.ExternalTools
{
    /// <summary>
    /// The navigation bar above a web site tool: back, forward, reload and home of the tool's browser,
    /// each one logged as a candidate tool event.
    /// </summary>
    public class WebBrowserExternalToolNavigationUserControl : UserControl
    {
        private readonly IWebBrowserExternalTool _controller;
        private readonly ILocalExam _localExam;

        public WebBrowserExternalToolNavigationUserControl(IWebBrowserExternalTool controller, ILocalExam localExam)
        {
            _controller = controller ?? throw new ArgumentNullException(nameof(controller));
            _localExam = localExam;
            InitializeComponent();
        }

        public IWebBrowserExternalTool Controller => _controller;

        private void AddButton(string text, Action action, int left)
        {
            var button = new Button
            {
                Text = text,
                Location = new Point(left, 4),
                Size = new Size(70, 26),
                FlatStyle = FlatStyle.Flat,
                TabStop = true
            };
            button.Click += (sender, e) =>
            {
                action();
                _localExam?.SetUpUserInteractionLogEvent(
                    string.Format("ExternalToolNavigation: {0} | Title={1}", text, _controller.Settings?.Title),
                    SecureClientCore.Local.Enums.EExamLogEventTypeArgs.TOOL);
            };
            Controls.Add(button);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            Dock = DockStyle.Top;
            Height = 34;
            BackColor = Color.FromArgb(237, 237, 237);
            Name = nameof(WebBrowserExternalToolNavigationUserControl);

            AddButton("Back", () => _controller.WebBrowserControl.Back(), 4);
            AddButton("Forward", () => _controller.WebBrowserControl.Forward(), 78);
            AddButton("Reload", () => _controller.WebBrowserControl.Reload(), 152);
            AddButton("Home", () => _controller.WebBrowserControl.Home(), 226);
            ResumeLayout(false);
        }
    }
}
