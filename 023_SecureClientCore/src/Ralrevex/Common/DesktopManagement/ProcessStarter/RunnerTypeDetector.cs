/*
 * Maps an executable name or file extension to a RunnerType, using a lookup table built once in
 * the constructor. The table is keyed by the member names of RunnerType and of OfficeExtensions.
 */
namespace Ralrevex.Common.DesktopManagement.ProcessStarter
{
    using System;
    using System.Collections.Generic;

    public class RunnerTypeDetector
    {
        private readonly Dictionary<string, RunnerType> _runnerTypesDictionary;

        public RunnerTypeDetector()
        {
            this._runnerTypesDictionary = new Dictionary<string, RunnerType>();
            this.ParseEnums();
        }

        public RunnerType GetRunner(string exeName, string fileExtension)
        {
            // The executable name wins over the file extension; lookups use the default
            // case-sensitive comparer, and a miss on both yields the zero value of RunnerType.
            return !string.IsNullOrEmpty(exeName) && this._runnerTypesDictionary.ContainsKey(exeName)
                ? this._runnerTypesDictionary[exeName]
                : !string.IsNullOrEmpty(fileExtension) && this._runnerTypesDictionary.ContainsKey(fileExtension)
                ? this._runnerTypesDictionary[fileExtension]
                : default(RunnerType);
        }

        private void ParseEnums()
        {
            string[] names = Enum.GetNames(typeof(RunnerType));

            foreach (string item in names)
            {
                this._runnerTypesDictionary.Add(item, (RunnerType)Enum.Parse(typeof(RunnerType), item));
            }

            names = Enum.GetNames(typeof(OfficeExtensions));

            foreach (string item in names)
            {
                // OfficeExtensions members are converted by numeric value, so an extension maps to
                // whichever RunnerType shares its number; a name present in both enums would make
                // Add throw in the constructor.
                this._runnerTypesDictionary.Add(item, (RunnerType)Enum.Parse(typeof(OfficeExtensions), item));
            }
        }
    }
}
