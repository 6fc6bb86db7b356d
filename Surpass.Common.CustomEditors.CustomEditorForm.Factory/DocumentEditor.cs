using Surpass.Common.CustomEditors.CustomEditorForm;
using Surpass.Common.CustomEditors.CustomEditorForm.Parameters;
using Surpass.Common.CustomEditors.Parameters;

namespace Surpass.Common.CustomEditors
{
    /// <summary>
    /// The document (.docx) editor the core runs for Word files.
    /// </summary>
    public class DocumentEditor : CustomEditor
    {
        public DocumentEditor(CustomEditorParameters parameters)
            : base(parameters, "Document Editor")
        {
        }

        protected override ICustomEditorForm CreateForm(CustomEditorFormParameters parameters)
        {
            return CustomEditorForm.Factory.Factory.GetDocumentEditorForm(parameters);
        }
    }
}
