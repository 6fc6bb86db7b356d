/*
 * Builds a strip docked to the top of its parent, holding one close icon button for a secondary
 * browser panel. Colours come from the exam's style profile at construction and again whenever the
 * exam raises a style change carrying a JSON payload. Clicking close may log a user-interaction
 * event, then hides the split-screen's secondary panel, deselects source materials on the
 * enclosing form and clears the tool manager's controllers. The enclosing controls are found by
 * walking up the Parent chain, and the custom button paints its own focus rectangle in place of
 * the standard focus cue.
 */
using FontAwesome.Sharp;
using ZALNOLIA.Surpass.SecureClient.SplitScreen;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.ExternalTools;
using SecureClientCore.Local;
using SecureClientCore.Local.Enums;
using SecureClientCore.StyleProfile;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace ZALNOLIA.Surpass.SecureClient.ExternalTools.WebBrowserControl
{
  public sealed class CloseChromiumBrowserUserControl : UserControl
  {
    /// <summary>
    /// Fallback colours, used whenever the style profile's primary and finish button text colours
    /// differ.
    /// </summary>
    private readonly Color _defaultBorderColour = ColorTranslator.FromHtml("#5882ab");
    private readonly Color _defaultBottomBorderColour = ColorTranslator.FromHtml("#b2c5d7");
    private readonly IWebBrowserExternalTool _controller;
    private readonly ExternalToolManager _externalToolManager;
    private readonly ILocalExam _localExam;
    private readonly ICommandLineArgs _commandLineArgs;
    private Color _bottomBorderColour;
    private Color _focusBorderColour;
    private IContainer components;
    private CustomIconButton CloseButton;
    private ToolTip closeButtonTooltip;

    public CloseChromiumBrowserUserControl(
      IWebBrowserExternalTool controller,
      ILocalExam localExam,
      ExternalToolManager externalToolManager,
      ICommandLineArgs commandLineArgs)
    {
      // Must run first: the localized tooltip and accessible name below overwrite the designer's
      // English defaults.
      this.InitializeComponent();
      this.closeButtonTooltip.SetToolTip(this.CloseButton, global::SecureClient.Common.Localization.Localization.CloseSourceMaterial_Close);
      this.CloseButton.AccessibleName = global::SecureClient.Common.Localization.Localization.CloseSourceMaterial_Close;
      this.Dock = DockStyle.Top;
      this._controller = controller;
      this._focusBorderColour = this._defaultBorderColour;
      this._bottomBorderColour = this._defaultBottomBorderColour;
      this._externalToolManager = externalToolManager;
      this._commandLineArgs = commandLineArgs;
      // With no exam the default colours stay, no style events are received and _localExam stays
      // null, which the close handler checks before logging.
      if (localExam == null)
        return;
      this._localExam = localExam;
      if (localExam.StyleProfileManifest.Styles != null)
        this.HandleStyleProfileChanged(localExam.StyleProfileManifest.Styles);
      localExam.StyleSettingChanged += new EventHandler<string>(this.localExam_StyleSettingChanged);
    }

    public IWebBrowserExternalTool Controller => this._controller;

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      // Only the bottom edge is drawn, one pixel solid; the other three edges have width 0 and
      // style None.
      ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, this._bottomBorderColour, 0, ButtonBorderStyle.None, this._bottomBorderColour, 0, ButtonBorderStyle.None, this._bottomBorderColour, 0, ButtonBorderStyle.None, this._bottomBorderColour, 1, ButtonBorderStyle.Solid);
    }

    private void HandleStyleProfileChanged(IStyles styles)
    {
      // When the two text colours match, both borders take the primary text colour and the button
      // draws a dashed focus rectangle in it; otherwise the defaults return and the button uses
      // its solid green.
      bool flag = styles.PrimaryButtonColourText == styles.FinishButtonColourText;
      if (flag)
      {
        Color color = ColorTranslator.FromHtml(this.FormatHexColor(styles.PrimaryButtonColourText));
        this._focusBorderColour = color;
        this._bottomBorderColour = this._focusBorderColour;
      }
      else
      {
        this._focusBorderColour = this._defaultBorderColour;
        this._bottomBorderColour = this._defaultBottomBorderColour;
      }
      // Each hex string goes through FormatHexColor before parsing, so a value without a prefix
      // gets "0x".
      this.BackColor = ColorTranslator.FromHtml(this.FormatHexColor(styles.HeaderFooterColourBackground));
      this.CloseButton.IconColor = ColorTranslator.FromHtml(this.FormatHexColor(styles.PrimaryButtonColourText));
      this.CloseButton.IsColourPreferencesApplied = flag;
      this.CloseButton.FocusBorderColour = this._focusBorderColour;
    }

    private void localExam_StyleSettingChanged(object sender, string e)
    {
      // Invalidate only queues a repaint, so the paint that follows sees the colours set by
      // HandleStyleProfileChanged.
      this.Invalidate();
      // The event string is JSON; the deserialized StyleSettings is passed on as the IStyles
      // argument.
      StyleSettings styleSettings = new JavaScriptSerializer().Deserialize<StyleSettings>(e);
      this.HandleStyleProfileChanged(styleSettings);
    }

    private void CloseButton_Click(object sender, EventArgs e)
    {
      // Logging needs at least one controller and the IsHtmlResilence flag; only the first
      // controller's settings are reported.
      if (this._externalToolManager.Controllers.Any<IExternalTool>() && this._commandLineArgs.IsHtmlResilence)
      {
        ToolSettings settings = this._externalToolManager.Controllers.FirstOrDefault<IExternalTool>().Settings;
        if (settings != null && this._localExam != null)
          this._localExam.SetUpUserInteractionLogEvent(string.Format("LEFT HTML WEB PAGE | MediaType={0},ClosedFileNames={1}", settings.MediaType, settings.AllContentFileNames), EExamLogEventTypeArgs.TOOL);
      }
      // The search starts at this control itself and climbs Parent links, giving null when no
      // ancestor has the exact type.
      SecureClientSplitScreenControl control = UserControlExtensions.FindFirstControlOfType(this, typeof (SecureClientSplitScreenControl)) as SecureClientSplitScreenControl;
      if (control != null)
        control.HideSecondaryPanel(true);
      // Starts from the split-screen control; if that was null the helper returns null, the
      // pattern fails and nothing is deselected.
      if (UserControlExtensions.FindFirstControlOfType(control, typeof (SecureClientChromiumForm)) is SecureClientChromiumForm controlOfType)
        controlOfType.DeselectSourceMaterialsOnClose();
      // Runs even when neither enclosing control was found.
      this._externalToolManager.ClearControllers();
    }

    /// <summary>
    /// Examples: "#5882ab" and "0x5882ab" pass unchanged, "5882ab" becomes "0x5882ab", and null
    /// becomes "0x".
    /// </summary>
    private string FormatHexColor(string hexColor) => hexColor == null || !hexColor.StartsWith("0x") && !hexColor.StartsWith("#") ? "0x" + hexColor : hexColor;

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new Container();
      this.CloseButton = new CustomIconButton();
      this.closeButtonTooltip = new ToolTip(this.components);
      this.SuspendLayout();
      this.CloseButton.AccessibleName = "Close";
      this.CloseButton.Anchor = AnchorStyles.Right;
      this.CloseButton.BackColor = Color.Transparent;
      this.CloseButton.FlatAppearance.BorderSize = 0;
      this.CloseButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
      this.CloseButton.FlatStyle = FlatStyle.Flat;
      this.CloseButton.Flip = FlipOrientation.Normal;
      this.CloseButton.FocusBorderColour = Color.Empty;
      this.CloseButton.IconChar = IconChar.TimesCircle;
      this.CloseButton.IconColor = Color.FromArgb(25, 102, 142);
      this.CloseButton.IconSize = 124;
      this.CloseButton.IsColourPreferencesApplied = false;
      this.CloseButton.Location = new Point(12, 1);
      this.CloseButton.Name = "CloseButton";
      this.CloseButton.Rotation = 0.0;
      this.CloseButton.Size = new Size(123, 123);
      this.CloseButton.TabIndex = 3;
      this.closeButtonTooltip.SetToolTip(this.CloseButton, "Close Source Materials Window");
      this.CloseButton.UseVisualStyleBackColor = false;
      this.CloseButton.Click += new EventHandler(this.CloseButton_Click);
      this.AutoScaleDimensions = new SizeF(6f, 13f);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.FromArgb(237, 237, 237);
      this.Controls.Add(this.CloseButton);
      this.Name = nameof (CloseChromiumBrowserUserControl);
      this.Size = new Size(148, 124);
      this.ResumeLayout(false);
    }
  }

  public static class UserControlExtensions
  {
    /// <summary>
    /// Matches by exact runtime type, so a subclass of targetType is not found; the starting
    /// control itself can be the result.
    /// </summary>
    public static Control FindFirstControlOfType(
      Control currentControl,
      Type targetType)
    {
      if (currentControl == null)
        return null;
      if (currentControl.GetType() == targetType)
        return currentControl;
      return currentControl.Parent != null ? UserControlExtensions.FindFirstControlOfType(currentControl.Parent, targetType) : null;
    }
  }

  public class CustomIconButton : IconButton
  {
    private static readonly Color DefaultFocusColour = ColorTranslator.FromHtml("#54AF61");
    /// <summary>
    /// One pen is shared by every button; OnPaint resets its dash style and colour before each draw
    /// so no instance keeps another's settings.
    /// </summary>
    private static readonly Pen Pen = new Pen(CustomIconButton.DefaultFocusColour, 10f);

    public CustomIconButton()
    {
      this.FlatAppearance.BorderSize = 0;
      this.FlatAppearance.BorderColor = Color.FromArgb(7, 181, 226);
      this.FlatStyle = FlatStyle.Flat;
    }

    [Browsable(false)]
    public override string Text
    {
      // The getter always returns empty and the setter discards its value, leaving only the icon
      // visible.
      get => string.Empty;
      set => base.Text = string.Empty;
    }

    [Browsable(false)]
    public override ContentAlignment TextAlign
    {
      get => base.TextAlign;
      set => base.TextAlign = value;
    }

    public bool IsColourPreferencesApplied { get; set; }

    public Color FocusBorderColour { get; set; }

    /// <summary>
    /// Suppresses the standard dotted focus cue; ShowBorder, set by the focus handlers, drives the
    /// custom rectangle instead.
    /// </summary>
    protected override bool ShowFocusCues => false;

    private bool ShowBorder { get; set; }

    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      this.ShowBorder = true;
    }

    protected override void OnLostFocus(EventArgs e)
    {
      base.OnLostFocus(e);
      this.ShowBorder = false;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      // The rectangle is drawn only while focused, or always in the designer.
      if (!this.DesignMode && !this.ShowBorder)
        return;
      if (this.IsColourPreferencesApplied)
      {
        CustomIconButton.Pen.DashStyle = DashStyle.Dash;
        CustomIconButton.Pen.Color = this.FocusBorderColour;
      }
      else
      {
        CustomIconButton.Pen.DashStyle = DashStyle.Solid;
        CustomIconButton.Pen.Color = CustomIconButton.DefaultFocusColour;
      }
      // Width and height are reduced by one so the right and bottom edges fall inside the control.
      Rectangle rect = new Rectangle(0, 0, this.Size.Width - 1, this.Size.Height - 1);
      e.Graphics.DrawRectangle(CustomIconButton.Pen, rect);
    }
  }
}
