namespace ZALNOLIA.Updater
{
    public interface ILocalUpdate
    {
        bool Update(string encryptedDetails, string windowsServiceName, string windowsServiceDirectory,
            string localUpdateHelperServiceAddress);
    }
}
