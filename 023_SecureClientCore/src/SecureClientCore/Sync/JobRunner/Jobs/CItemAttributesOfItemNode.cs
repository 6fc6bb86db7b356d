/*
 * Holds an item node's attributes as raw strings, each null until set; turning them into numbers
 * or flags is left to the code that reads them.
 */
namespace SecureClientCore.Sync.JobRunner.Jobs
{
    internal class CItemAttributesOfItemNode
    {
        public string ItemIdString = null;
        public string UserAttemptedString = null;
        public string ViewingTimeString = null;
        public string UserMarkString = null;
        public string FlaggedString = null;
        public string ItemVersionString = null;
        public string MediaPlaysString = null;
        public string SessionIndexString = null;
        public string CallIndexString = null;
    }
}
