namespace Surpass.Common.CustomEditors.Parameters
{
    /// <summary>
    /// NoSourceMaterial edits a candidate's own file; WithSourceMaterial shows a source material,
    /// which the core opens read-only.
    /// </summary>
    public enum CustomEditorModes
    {
        NoSourceMaterial,
        WithSourceMaterial
    }
}
