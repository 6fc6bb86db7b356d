/*
 * Abstract base for external tools. It requires non-null settings at construction, keeps them
 * read-only to callers, and declares event and close notifications.
 */
using System;
using System.Windows.Forms;

namespace SecureClientCore.ExternalTools
{
	public abstract partial class ExternalTool : IExternalTool
	{
		public ToolSettings Settings { get; private set; }

		public event ExternalToolEventDelegate ExternalToolEvent;
		public event CloseToolDelegate Close;

		public ExternalTool(ToolSettings settings)
		{
			if (settings == null)
				throw new ArgumentNullException(nameof(settings));
			Settings = settings;
		}
	}
}
