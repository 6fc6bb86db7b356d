/*
 * Black, borderless, half-transparent topmost form with no taskbar entry. Whenever it is
 * activated, it passes activation on to the linked time alert form so that the alert comes to the
 * front.
 */
using System;
using System.Windows.Forms;


namespace ZALNOLIA.Surpass.SecureClient
{
	public class SecureClientBlockScreenForm : Form
	{
		private readonly SecureClientTimeAlertForm timeAlert;

		public SecureClientBlockScreenForm(SecureClientTimeAlertForm timeAlert)
		{
			this.timeAlert = timeAlert;
			InitializeComponent();
		}

		private void SecureClientBlockScreenForm_Activated(object sender, EventArgs e)
		{
			// A null alert is allowed, and activation then stays on this form.
			if (timeAlert != null)
			{
				timeAlert.Activate();
			}
		}

		#region Windows Form Designer generated code
		private System.ComponentModel.IContainer components = null;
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
			this.SuspendLayout();
			// 
			// SecureClientBlockScreenForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(941, 491);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SecureClientBlockScreenForm";
			this.Opacity = 0.5D;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			this.Activated += new System.EventHandler(this.SecureClientBlockScreenForm_Activated);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
