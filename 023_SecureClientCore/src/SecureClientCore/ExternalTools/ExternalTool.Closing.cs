namespace SecureClientCore.ExternalTools
{
	public abstract partial class ExternalTool
	{
		/// <summary>
		/// Notification of the tool closing: nothing to do for a plain tool.
		/// </summary>
		public virtual void OnClosing(ZalnoliaPopupClosingEventArgs popupClosingEventArgs)
		{
		}

		/// <summary>
		/// Notification of the tool has closed: nothing to do for a plain tool.
		/// </summary>
		public virtual void OnClosed()
		{
		}

		/// <summary>
		/// Asks the host to close the tool's popup.
		/// </summary>
		public virtual void CloseSilently()
		{
			Close?.Invoke();
		}
	}
}
