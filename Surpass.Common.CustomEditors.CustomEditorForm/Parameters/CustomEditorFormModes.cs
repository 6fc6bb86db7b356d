namespace Surpass.Common.CustomEditors.CustomEditorForm.Parameters
{
    /// <summary>
    /// Only RestrictedAndReadOnly is checked by the base form; it disables saving. The document
    /// editor names the same modes Regular and ReadOnly.
    /// </summary>
    public enum CustomEditorFormModes
    {
        Default,
        Regular = Default,
        Restricted,
        RestrictedAndReadOnly,
        ReadOnly = RestrictedAndReadOnly
    }
}
