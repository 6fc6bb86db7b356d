/*
 * A panel that fills its parent and hosts the browser control taken from a tool controller. The
 * constructor keeps the controller and its browser control, and adds that control to the panel
 * only if it is a WinForms Control. Otherwise the panel stays empty, but Controller still returns
 * the tool.
 */
using System;
using System.Windows.Forms;

using SecureClientCore.ExternalTools;

namespace ZALNOLIA.Surpass.SecureClient.ExternalTools
{
    public class WebBrowserBasedExternalToolUserControl : UserControl
    {
        #region Fields

        private readonly IWebBrowserControl _webBrowserControl;
        private readonly IWebBrowserExternalTool _webBrowserExternalTool;
        private System.ComponentModel.IContainer components;

        #endregion

        public WebBrowserBasedExternalToolUserControl(IWebBrowserExternalTool controller) : base()
        {
            // Runs first, so the scaling settings are in place before the browser view is added.
            InitializeComponent();

            _webBrowserExternalTool = controller;
            _webBrowserControl = controller.WebBrowserControl;

            Dock = DockStyle.Fill;

            var view = _webBrowserControl as Control;

            if (view is not null)
            {
                Controls.Add(view);
            }
        }

        #region Properties

        public string ID { get; private set; } = default!;

        public IWebBrowserExternalTool Controller
        {
            get { return _webBrowserExternalTool; }
        }

        #endregion

        #region Event Handlers

        private void WebBrowserBasedExternalToolUserControl_Load(object? sender, EventArgs e)
        {

        }

        #endregion

        #region Disposable pattern

        /// <summary>
        /// Only the designer container is disposed here, and the base class disposes the hosted
        /// browser along with the other child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Name = "WebBrowserBasedExternalToolUserControl";
            Load += WebBrowserBasedExternalToolUserControl_Load;

            ResumeLayout(false);
        }

        #endregion
    }
}
