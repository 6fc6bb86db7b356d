/*
 * Type of a configuration value: Enum is 0, String is 1.
 */
namespace SecureClientCore.Enums
{
    public enum ConfigurationValueDataType
    {
        Enum,
        String
    }
}
