namespace SecureClientCore.Local.Enums
{
    /// <summary>
    /// QuestionNavigationAndItemResponse is 0, so an unset value selects it.
    /// </summary>
    public enum EFlashCommunicationTypes
    {
        QuestionNavigationAndItemResponse = 0,
        UserEvents = 1,
        ServerMessageEvents = 2
    }
}
