// Stand-in for NDesk.Options' OptionValueType, written from its caller (OptionValueCollection.AssertValid).
// The values mirror Mono.Options.OptionValueType, which decides them from the prototype.
namespace NDesk.Options
{
    public enum OptionValueType
    {
        None,
        Optional,
        Required,
    }
}
