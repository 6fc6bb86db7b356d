/*
 * Chooses a RunnerType for a process from its executable name or its file extension. The
 * constructor fills one dictionary with every RunnerType name and every OfficeExtensions name.
 * GetRunner tries the executable name first, then the extension, and falls back to
 * RunnerType.Default.
 */
namespace Surpass.Common.DesktopManagement.ProcessStarter
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Class for maintaining runners for processes
    /// </summary>
    public class RunnerTypeDetector
    {
        /// <summary>
        /// Storage of found runners
        /// </summary>
        private readonly Dictionary<string, RunnerType> _runnerTypesDictionary;

        /// <summary>
        /// Initializes a new instance of the <see cref="RunnerTypeDetector"/> class.
        /// </summary>
        public RunnerTypeDetector()
        {
            this._runnerTypesDictionary = new Dictionary<string, RunnerType>();

            this.InitRunnerTypesDictionary();
        }

        /// <summary>
        /// Getter for runner by executable
        /// </summary>
        /// <returns>RunnerType.</returns>
        public RunnerType GetRunner(string exeName, string fileExtension)
        {
            // Default is returned when neither key is found.
            var currentResult = RunnerType.Default;

            // The dictionary uses the default comparer, so lookups are case-sensitive. The
            // extension is tried only when exeName is empty or unknown, and in that case it must
            // not be null, because ContainsKey rejects null.
            if (!string.IsNullOrEmpty(exeName)
                && this._runnerTypesDictionary.ContainsKey(exeName))
            {
                currentResult = this._runnerTypesDictionary[exeName];
            }
            else if (this._runnerTypesDictionary.ContainsKey(fileExtension))
            {
                currentResult = this._runnerTypesDictionary[fileExtension];
            }

            return currentResult;
        }

        /// <summary>
        /// Initializing dictionary of runners
        /// </summary>
        private void InitRunnerTypesDictionary()
        {
            var officeExtensions = Enum.GetNames(typeof(OfficeExtensions));

            var runnerTypeNames = Enum.GetNames(typeof(RunnerType));

            foreach (var runnerName in runnerTypeNames)
            {
                // Each runner name maps to its own value, so an exe name that equals a runner name
                // resolves directly.
                this._runnerTypesDictionary.Add(runnerName, (RunnerType)Enum.Parse(typeof(RunnerType), runnerName));
            }

            for (var i = 0; i < officeExtensions.Length; i++)
            {
                var extensionName = officeExtensions[i];

                // Each extension is cast to RunnerType by its underlying number, so it maps to the
                // runner with the same numeric value. A name that exists in both enums would make
                // Add throw ArgumentException in the constructor.
                this._runnerTypesDictionary.Add(
                    extensionName,
                    (RunnerType)Enum.Parse(typeof(OfficeExtensions), extensionName));
            }
        }
    }
}
