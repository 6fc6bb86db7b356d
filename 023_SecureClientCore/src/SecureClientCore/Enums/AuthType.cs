namespace SecureClientCore.Enums
{
    public enum AuthType
    {
        Keycode,
        PIN
    }
}
