using System;

namespace SecureClientCore.ExternalTools
{
    /// <summary>
    /// Represents an external tool.
    /// </summary>
    public abstract class ExternalTool : IExternalTool
    {
        /// <summary>
        /// Assigned only in the constructor, so it is never null and stays the same for the tool's
        /// lifetime.
        /// </summary>
        public ToolSettings Settings { get; private set; }
	
	    public event ExternalToolEventDelegate ExternalToolEvent;
	
	    public event CloseToolDelegate Close;
	
	    /// <param name="settings">Settings that the controller will use.</param>
    	/// <exception cref="System.ArgumentNullException">settings</exception>
	    public ExternalTool(ToolSettings settings)
	    {
	        // Every tool needs settings, so the object is never built without them.
	        if (settings == null)
	        {
	            throw new ArgumentNullException(nameof(settings));
	        }
	
	        Settings = settings;
	    }
    }
}
