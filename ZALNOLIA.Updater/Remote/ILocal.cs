namespace ZALNOLIA.Updater.Remote
{
    internal interface ILocal
    {
        string Ping();

        bool SetUpdateStatus(decimal version, bool succeeded, string reason);
    }
}
