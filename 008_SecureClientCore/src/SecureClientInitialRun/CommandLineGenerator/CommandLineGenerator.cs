/*
 * Builds the argument string for an updater launch from the properties set on the instance, which
 * are read only when ToString runs. The order is fixed: launch marker, lowercased run mode,
 * connection flag, optional BYOD block, then each extra argument, all separated by single spaces.
 */
using System.Collections.Generic;
using System.Text;

namespace SecureClientInitialRun.CommandLineGenerator
{
    public class CommandLineGenerator
    {
        private const string ArgStringIsUpdaterLaunch = "IsUpdaterLaunch";
        private const string ArgStringMasterConnection = "masterConnection";
        private const string ArgStringNoMasterConnection = "NomasterConnection";
        private const string ArgStringBYODEnabled = "byodEnabled";
        private const string ArgStringDesktopName = "desktopName";
        private const string ArgStringOfficeSimulation = "officeSimulationEnabled";

        public CommandLineGenerator()
        {
            ExtraArguments = new List<string>();
        }
        public RunMode RunMode { set; get; }
        public bool IsConnectedToServer { get; set; }
        public bool IsByodEnabled { get; set; }
        public bool IsOfficeSimulationEnabled { get; set; }
        public string DesktopName { get; set; }
        public List<string> ExtraArguments { get; set; }
        /// <summary>
        /// Example: connected, BYOD on, DesktopName Lab1, office simulation on and ExtraArguments
        /// [x] gives IsUpdaterLaunch &lt;mode&gt; masterConnection byodEnabled "-desktopName=Lab1"
        /// officeSimulationEnabled x.
        /// </summary>
        public override string ToString()
        {
            var command = new StringBuilder();
            command.AppendFormat("{0}", ArgStringIsUpdaterLaunch);
            command.AppendFormat(" {0}", RunMode.ToString().ToLower());
            command.AppendFormat(" {0}", (IsConnectedToServer ? ArgStringMasterConnection : ArgStringNoMasterConnection));
            if (IsByodEnabled)
            {
                command.AppendFormat(" {0}", ArgStringBYODEnabled);
                // Quoted so a desktop name with spaces stays one argument; a null name leaves
                // nothing after the equals sign.
                command.AppendFormat(" \"-{0}={1}\"", ArgStringDesktopName, DesktopName);
                // Office simulation is emitted only inside the BYOD block, so it is dropped
                // whenever IsByodEnabled is false.
                if (IsOfficeSimulationEnabled)
                {
                    command.AppendFormat(" {0}", ArgStringOfficeSimulation);
                }
            }

            // Appended unquoted in list order; the list must not be null, and the constructor
            // starts it empty.
            foreach (var argument in ExtraArguments)
            {
                command.AppendFormat(" {0}", argument);
            }

            return command.ToString();
        }
    }
}
