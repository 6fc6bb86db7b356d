/*
 * Holds a tool's address and name, set once in the constructor and read-only to callers.
 */
namespace SecureClientCore.ExternalTools
{
    public class ToolAddress
    {
        public ToolAddress(string address, string toolName)
        {
            Address = address;
            ToolName = toolName;
        }

        public string Address { get; private set; }

        public string ToolName { get; private set; }
    }
}
