/*
 * Pairs an executable path with its argument string. Both are set by the constructor and can be
 * changed afterwards.
 */
namespace SecureClientCore.Utility
{
    public class ExecutablePathAndArguments
    {
        public string ExePath { get; set; }

        public string Arguments { get; set; }

        public ExecutablePathAndArguments(string exePath, string arguments)
        {
            ExePath = exePath;
            Arguments = arguments;
        }
    }
}
