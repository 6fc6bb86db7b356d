namespace ZALNOLIA.Updater.Remote
{
    internal interface ICentral
    {
        decimal[] GetAvailableUpdateVersions(string commsKey, decimal currentVersion);

        byte[] GetUpdate(string commsKey, decimal currentVersion, decimal requiredVersion);

        bool SetLocalVersion(string commsKey, decimal version);
    }
}
