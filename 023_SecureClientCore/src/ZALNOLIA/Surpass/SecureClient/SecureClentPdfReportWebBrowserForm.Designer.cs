namespace ZALNOLIA.Surpass.SecureClient
{
	public class SecureClentPdfReportWebBrowserForm : SecureClientDisableRecordingForm
	{
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.WebBrowser webBrowser;
		private readonly string _pdfInstancePath = string.Empty;

		public SecureClentPdfReportWebBrowserForm(string pdfInstancePath, bool byodEnabled)
		{
			this.InitializeComponent();
			var scr = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
			this.Width = scr.Width;
			this.Height = scr.Height;
			_pdfInstancePath = pdfInstancePath;
		}

		public void ShowPdf()
		{
			try
			{
				string html = System.IO.File.ReadAllText(System.AppDomain.CurrentDomain.BaseDirectory + "TextPdf.html");
				string path = System.AppDomain.CurrentDomain.BaseDirectory + "\\PdfViewer\\" + System.Guid.NewGuid().ToString() + ".html";
				html = string.Format(html, _pdfInstancePath);

				System.IO.File.WriteAllText(path, html);
				System.Uri myWebAddress = new System.Uri(path);
				webBrowser.Url = myWebAddress;
			}
			catch (System.Exception exception)
			{
				SecureClientCore.Logging.Logger.GetInstance().LogException(exception, "ShowPdf", "Error displaying PDF using web brower control", (int)SecureClientCore.EErrorCodes.ERROR_PDF_WEB_BROWSER);
				throw new SecureClientCore.CCoreException(exception.Message, SecureClientCore.EErrorCodes.ERROR_PDF_WEB_BROWSER);
			}
		}

		private void GetPdfFile(object sender, System.EventArgs e)
		{
			this.ShowPdf();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SecureClentPdfReportWebBrowserForm));
			this.SuspendLayout();
			// 
			// webBrowser
			// 
			this.webBrowser = new System.Windows.Forms.WebBrowser();
			this.Controls.Add(this.webBrowser);
			this.ClientSize = new System.Drawing.Size(1258, 498);
			this.TopMost = true;
			this.Text = "Secure Report";
			this.Load += new System.EventHandler(this.GetPdfFile);
			// 
			// webBrowser
			// 
			this.webBrowser.Location = new System.Drawing.Point(0, 0);
			this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser.Name = "webBrowser";
			this.webBrowser.Size = new System.Drawing.Size(1258, 498);
			this.webBrowser.TabIndex = 0;
			this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "SecureClentPdfReportWebBrowserForm";
			this.ShowIcon = false;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
