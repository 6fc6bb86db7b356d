/*
 * Item kinds with fixed codes; Regular follows Survey implicitly, so it is 19.
 */
namespace SecureClientCore.Enums
{
    public enum ItemType
    {
        None = 0,
        Question = 1,
        InformationPage = 3,
        Survey = 18,
        Regular
    }
}
