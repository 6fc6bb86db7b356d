/*
 * Pairs an executable path with its argument string; the constructor sets both, and both stay
 * settable afterwards.
 */
#region Using Statements


#endregion

namespace SecureClientCore.Utility
{
    public class ExecutablePathAndArguments
    {
        #region Properties

        public string ExePath { get; set; }

        public string Arguments { get; set; }

        #endregion

        #region Constructors

        public ExecutablePathAndArguments(string exePath, string arguments)
        {
            this.ExePath = exePath;
            this.Arguments = arguments;
        }

        #endregion
    }
}
