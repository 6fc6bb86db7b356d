namespace Ralrevex.Common.CustomEditors.CustomEditorForm.Parameters
{
    /// <summary>
    /// Only RestrictedAndReadOnly is checked by the base form; it disables saving.
    /// </summary>
    public enum CustomEditorFormModes
    {
        Default,
        Restricted,
        RestrictedAndReadOnly
    }
}
