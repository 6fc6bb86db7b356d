/*
 * One method that turns the object into a string form.
 */
namespace SecureClientCore.Sync.InfoObjects
{
    public interface ISerialisedObject
    {
        string Serialise();
    }
}
