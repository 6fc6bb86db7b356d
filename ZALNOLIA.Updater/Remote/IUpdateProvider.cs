using System;

namespace ZALNOLIA.Updater.Remote
{
    /// <summary>
    /// A source of application updates: the versions newer than the current one, and an update
    /// downloaded into the store (its file name in the store is returned).
    /// </summary>
    public interface IUpdateProvider : IDisposable
    {
        decimal[] GetAvailableUpdateVersions(string programName, decimal currentVersion);

        string GetUpdate(string programName, decimal currentVersion, decimal requiredVersion);
    }
}
