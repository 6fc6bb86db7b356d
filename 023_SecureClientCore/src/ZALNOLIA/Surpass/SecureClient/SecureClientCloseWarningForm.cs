/*
 * Small fixed-size topmost dialog that shows a localized warning about returning without
 * submitting, with one button that closes it with DialogResult.OK.
 */
using System.Windows.Forms;
using SecureClient.Common.Localization;

namespace ZALNOLIA.Surpass.SecureClient
{
	public class SecureClientCloseWarningForm : Form
	{
		private System.ComponentModel.IContainer components;
		private Label lblMessage;
		private Button btnReturnToExam;

		public SecureClientCloseWarningForm()
		{
			InitializeComponent();
			// Must run after InitializeComponent, because the label and button only exist then; it
			// replaces their placeholder designer texts with localized strings.
			SetLocalResources();
		}

		private void SetLocalResources()
		{
			lblMessage.Text = Localization.TestReturnWithoutSubmitMessage;
			btnReturnToExam.Text = Localization.TestWithoutSubmitMessage;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			lblMessage = new Label();
			btnReturnToExam = new Button();
			SuspendLayout();
			// 
			// lblMessage
			// 
			lblMessage.AutoSize = true;
			lblMessage.Location = new System.Drawing.Point(38, 41);
			lblMessage.Name = "lblMessage";
			lblMessage.Size = new System.Drawing.Size(70, 71);
			lblMessage.TabIndex = 6;
			lblMessage.Text = "label1";
			// 
			// btnReturnToExam
			// 
			btnReturnToExam.DialogResult = DialogResult.OK;
			btnReturnToExam.Location = new System.Drawing.Point(72, 44);
			btnReturnToExam.Name = "btnReturnToExam";
			btnReturnToExam.Size = new System.Drawing.Size(65, 73);
			btnReturnToExam.TabIndex = 9;
			btnReturnToExam.Text = "button1";
			btnReturnToExam.UseVisualStyleBackColor = true;
			// 
			// SecureClientCloseWarningForm
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(181, 150);
			Controls.Add(btnReturnToExam);
			Controls.Add(lblMessage);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "SecureClientCloseWarningForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = "SecureClientCloseWarningForm";
			TopMost = true;
			ResumeLayout(false);
			PerformLayout();

		}

		#endregion
	}
}
