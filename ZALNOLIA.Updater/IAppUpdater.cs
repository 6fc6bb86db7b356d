using ZALNOLIA.Updater.Utility;

namespace ZALNOLIA.Updater
{
    public interface IAppUpdater
    {
        Status Update();
    }
}
