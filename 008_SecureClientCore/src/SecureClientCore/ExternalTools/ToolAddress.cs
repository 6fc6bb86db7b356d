namespace SecureClientCore.ExternalTools
{
    /// <summary>
    /// Represents the key to identify the handler of an AC emulation message.
    /// </summary>
    public class ToolAddress
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToolAddress"/> class.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="toolName">Name of the tool.</param>
        public ToolAddress(string address, string toolName)
        {
            // Both values are stored as given, without checks. The private setters keep them fixed
            // after construction.
            this.Address = address;
            this.ToolName = toolName;
        }

        /// <summary>
        /// Gets the name of the tool.
        /// </summary>
        /// <value>
        /// The name of the tool.
        /// </value>
        public string ToolName { get; private set; }

        /// <summary>
        /// Gets the address.
        /// </summary>
        /// <value>
        /// The address.
        /// </value>
        public string Address { get; private set; }
    }
}
