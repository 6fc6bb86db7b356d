/*
 * Abstract form base that declares a protected attachment-open event and leaves subscribing and
 * unsubscribing to subclasses.
 */
using System;

namespace ZALNOLIA.Surpass.SecureClient
{
	public abstract class SecureClientBaseForm : SecureClientDisableRecordingForm
	{
		protected event EventHandler AttachmentOpen;

		public SecureClientBaseForm(bool byodEnabled)
		{
		}

		public abstract void AttachOpenAttachmentEventHandler(EventHandler attachmentOpenEventHandler);
		public abstract void DetachOpenAttachmentEventHandler(EventHandler attachmentOpenEventHandler);

		protected string ExtractKeycodeSuffix(string keyCode)
		{
			// Math.Max keeps the start index at zero, so codes shorter than five characters come
			// back whole; for example "ABCDEFG" gives "CDEFG" and "ABC" gives "ABC".
			return keyCode.Substring(Math.Max(0, keyCode.Length - 5));
		}
	}
}
