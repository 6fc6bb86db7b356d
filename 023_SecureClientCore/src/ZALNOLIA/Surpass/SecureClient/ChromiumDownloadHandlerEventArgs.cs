/*
 * Carries the details of one download to event handlers: a required file path plus three optional
 * identifiers. The internal constructor sets all four once, and they are read-only to outside
 * code.
 */
using System;
using System.Windows.Forms;
using CefSharp;

namespace ZALNOLIA.Surpass.SecureClient
{
	public sealed class ChromiumDownloadHandlerEventArgs : System.EventArgs
	{
		internal ChromiumDownloadHandlerEventArgs(string filePath,string manageItemId, string manageUploadId, string isSourceMaterial)
		{
			// Only the path is checked, so the other three values may be null.
			if (filePath == null)
			{
				throw new ArgumentNullException("filePath");
			}
			FilePath = filePath;
			FileId = manageItemId;
			ManageUploadId = manageUploadId;
			IsSourceMaterial = isSourceMaterial;
		}

		public string FilePath { get; private set; }

		public string FileId { get; private set; }
		
		public string ManageUploadId { get; private set; }

		/// <summary>
		/// Held as text rather than a bool, so readers must interpret the value themselves.
		/// </summary>
		public string IsSourceMaterial { get; private set; }

	}
}
