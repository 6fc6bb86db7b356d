/*
 * Holds an identifier, a name and an item identifier in public fields.
 */
namespace ZALNOLIA.Surpass.SecureClient
{
    public class ExternalToolMetaData
    {
        public string Id;
        public string Name;
        public string ItemId;
       

    }
}
