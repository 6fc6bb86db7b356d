using System.Drawing;
using System.Windows.Forms;

using ZALNOLIA.Surpass.SecureClient.Properties;

using SecureClient.Common.Localization;

namespace ZALNOLIA.Surpass.SecureClient
{
    partial class SqlceToSqliteTransferForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            bePatientLabel = new Label();
            transferProgressLabel = new Label();
            pictureBox2 = new PictureBox();
            pictureBox1 = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)pictureBox2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            //
            // bePatientLabel
            //
            bePatientLabel.AutoSize = true;
            bePatientLabel.BackColor = Color.Transparent;
            bePatientLabel.Font = new Font("Century Gothic", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            bePatientLabel.Location = new Point(555, 401);
            bePatientLabel.MaximumSize = new Size(700, 0);
            bePatientLabel.Name = "bePatientLabel";
            bePatientLabel.Size = new Size(276, 16);
            bePatientLabel.TabIndex = 14;
            bePatientLabel.Text = Localization.PleaseBePatient;
            bePatientLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // transferProgressLabel
            //
            transferProgressLabel.BackColor = Color.Transparent;
            transferProgressLabel.Font = new Font("Century Gothic", 18F, FontStyle.Bold, GraphicsUnit.Point, 0);
            transferProgressLabel.Location = new Point(88, 347);
            transferProgressLabel.Name = "transferProgressLabel";
            transferProgressLabel.Size = new Size(824, 25);
            transferProgressLabel.TabIndex = 41;
            transferProgressLabel.Text = Localization.SdfDataTransferringMessage;
            transferProgressLabel.TextAlign = ContentAlignment.MiddleLeft;
            transferProgressLabel.UseMnemonic = false;
            //
            // pictureBox2
            //
            pictureBox2.BackgroundImage = Resources.secureclient_logo;
            pictureBox2.Image = Resources.secureclient_logoR10;
            pictureBox2.Location = new Point(92, 303);
            pictureBox2.Name = "pictureBox2";
            pictureBox2.Size = new Size(99, 25);
            pictureBox2.TabIndex = 45;
            pictureBox2.TabStop = false;
            //
            // pictureBox1
            //
            pictureBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
            pictureBox1.BackColor = Color.Transparent;
            pictureBox1.Image = Resources.powered_by_surpass;
            pictureBox1.Location = new Point(92, 46);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(99, 60);
            pictureBox1.TabIndex = 8;
            pictureBox1.TabStop = false;
            //
            // InitialisingForm
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            BackgroundImage = Resources.updates_bg1;
            BackgroundImageLayout = ImageLayout.Center;
            ClientSize = new Size(1000, 390);
            ControlBox = false;
            Controls.Add(bePatientLabel);
            Controls.Add(transferProgressLabel);
            Controls.Add(pictureBox2);
            Controls.Add(pictureBox1);
            FormBorderStyle = FormBorderStyle.None;
            Name = "InitialisingForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Initialising";
            TopMost = true;
            TransparencyKey = Color.Red;
            Load += SqLiteDbTransferForm_Load;
            ((System.ComponentModel.ISupportInitialize)pictureBox2).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
        private Label bePatientLabel;
        private Label transferProgressLabel;
    }
}
