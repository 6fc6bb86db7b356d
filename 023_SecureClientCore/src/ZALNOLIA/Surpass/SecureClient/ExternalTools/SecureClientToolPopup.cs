using System;
using System.Windows.Forms;

using SecureClientCore.ExternalTools;
using ZALNOLIA.Surpass.SecureClient.ExternalTools.WebBrowserControl;

namespace ZALNOLIA.Surpass.SecureClient.ExternalTools
{

  public sealed class SecureClientToolPopup : SecureClientDisableRecordingForm
  {
    #region Public Properties
    /// <summary>
    /// Returns the Popup Id
    /// </summary>
    public string ID { get; private set; }

    /// <summary>
    /// Gets or sets a value indicating if the popup tool is switching for source material.
    /// </summary>
    public bool SwitchFromSrcMaterial { get; set; }

    /// <summary>
    /// Gets the SecureClientForm on which the current popup tool will be applied.
    /// </summary>
    public SecureClientForm SecureClientForm { get; set; }
    #endregion Public Properties

    #region Private Variables
    private readonly SecureClientBaseForm _ownerForm;
    private readonly IWebBrowserExternalTool _controller;
    private System.ComponentModel.IContainer components = null;
    #endregion Private Variables

    #region Constructors
    /// <summary>
    /// Initializes a new SecureClientToolPopup instance based for the external tool.
    /// </summary>
    /// <param name="browser">The browser control holding the content to display. The form takes owndership
    ///   of this browser control (releasing it when the form is closed).</param>
    /// <param name="byodEnabled">A boolean value which indicates whether the byod is enabled or not.</param>
    public SecureClientToolPopup(
      WebBrowserBasedExternalToolUserControl browser, bool byodEnabled)
      : this(browser, false, null, byodEnabled, null)
    {
    }

    /// <summary>
    /// Initializes a new SecureClientToolPopup instance based for the external tool.
    /// </summary>
    /// <param name="browser">The browser control holding the content to display. The form takes owndership
    ///   of this browser control (releasing it when the form is closed).</param>
    /// <param name="browserNavBar">The browser navigation bar control to display. The form takes ownership
    ///   of this browser navigation bar control (releasing it when the form is closed).</param>
    /// <param name="topMost">true to display the popup as a top most form; otherwise false to display the form
    ///   behind all other forms.</param>
    /// <param name="ownerForm">The parent form for this new popup.</param>
    /// <param name="byodEnabled">A boolean value which indicates whether the byod is enabled or not.</param>
    public SecureClientToolPopup(
      WebBrowserBasedExternalToolUserControl browser, bool topMost, SecureClientBaseForm ownerForm,
      bool byodEnabled, WebBrowserExternalToolNavigationUserControl browserNavBar)
    {
      _ownerForm = ownerForm;

      IWebBrowserExternalTool controller = browser.Controller;
      InitializeComponent();
      this.Text = controller.Settings.Title;
      
      controller.Close += controller_Close;
      ID = controller.Settings.ToolPopupId;
      _controller = controller;

      // If MinimumSize has a Value
      if (controller.Settings.MinimumSize != null)
      {
          this.MinimumSize = controller.Settings.MinimumSize.Value;
          this.Width = controller.Settings.MinimumSize.Value.Width;
          this.Height = controller.Settings.MinimumSize.Value.Height;
      }

      //If StartLeftOffset and StartTopOffset  has a Value
      if (controller.Settings.StartLeftOffset != null && controller.Settings.StartTopOffset != null)
      {
          this.StartPosition = FormStartPosition.Manual;

          if (controller.Settings.StartLeftOffset != null)
          {
              var rect = Screen.PrimaryScreen.Bounds;
              var startLeft = (rect.Width - this.Width) / 2;
              this.Left = startLeft + controller.Settings.StartLeftOffset.Value;
          }

          if (controller.Settings.StartTopOffset != null)
          {
              var rect = Screen.PrimaryScreen.Bounds;
              var startTop = (rect.Height - this.Height) / 2;
              this.Top = startTop + controller.Settings.StartTopOffset.Value;
          }
      }

      if (topMost)
        SetTopMostForm();

      Controls.Add(browser);
      if (browserNavBar != null)
        Controls.Add(browserNavBar);
    }
    #endregion Constructors

    #region Form Events

    /// <summary>
    /// Overrides the default OnFormClosing to notify the tool that it is closing.
    /// </summary>
    /// <param name="e">Describes the reasons the form is closing.</param>
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      base.OnFormClosing(e);

      ZalnoliaPopupClosingEventArgs zalnoliaArgs =
        new ZalnoliaPopupClosingEventArgs(e.CloseReason == CloseReason.UserClosing);
      
      _controller.OnClosing(zalnoliaArgs);

      e.Cancel = zalnoliaArgs.Cancel;
    }


    /// <summary>
    /// Overrides the default OnFormClosed to listen to the closed event of the SecureClientPopup form when the form is closes.
    /// </summary>
    /// <param name="e">Event Arguments(Form Closed EventArgs) which has the information of the Form Close Action.</param>
    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      /* Event will be triggered when the popup form closes. 
      The event decides whether this current popup instance is closed due to the SwitchFromSrcMaterial action. */
      if (SwitchFromSrcMaterial)
      {
        SecureClientForm.IsPopupClosedfromCross = false;
      }
      else
      {
        SecureClientForm.IsPopupClosedfromCross = true;
      }

      SwitchFromSrcMaterial = false;
      base.OnFormClosed(e);
      _controller.OnClosed();
    }
    #endregion Form Events

    #region Controller Events
    private void controller_Close()
    {
      // Close on main thread
      if (InvokeRequired)
        BeginInvoke(new MethodInvoker(Close));
      else
        Close();
    }
    #endregion Controller Events

    #region Private Methods
    private void SetTopMostForm()
    {
      if (_ownerForm == null)
        throw new ArgumentException("Expected parent form to be set for TopMost popups!");
      
      TopMost = true;
      Owner = _ownerForm;
    }
    #endregion Private Methods

    #region Windows Forms Designer generated code - DO NOT EDIT

    /// <include file='../code_doc.xml' path='doc/method[@name="Dispose"]/descrip/*' />
    /// <include file='../code_doc.xml' path='doc/method[@name="Dispose"]/param[@name="e"]/*' />
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <include file='../code_doc.xml' path='doc/method[@name="InitializeComponent"]/descrip/*' />
    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // SecureClientToolPopup
      // 
      this.Name = "SecureClientToolPopup";
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(288, 255);
      this.ShowIcon = false;
      this.MinimizeBox = false;
      this.ResumeLayout(false);
    }
    #endregion
  }
}
