using Surpass.Common.CustomEditors.CustomEditorForm.Parameters;
using Surpass.Common.CustomEditors.DocumentEditorForm;
using Surpass.Common.CustomEditors.DocumentEditorForm.Services.Dictionaries;
using Surpass.Common.CustomEditors.SpreadsheetEditorForm;

namespace Surpass.Common.CustomEditors.CustomEditorForm.Factory
{
    /// <summary>
    /// Class performing a role of a factory, creating an inherited object of the <see cref="ICustomEditorForm"/> interface, depending on the file format type.
    /// </summary>
    public static class Factory
    {
        /// <summary>
        /// Get the document editor form.
        /// </summary>
        /// <param name="parameters">Custom form parameters.</param>
        /// <returns>Inherited object of the <see cref="ICustomEditorForm"/> interface.</returns>
        public static ICustomEditorForm GetDocumentEditorForm(
            CustomEditorFormParameters parameters)
            => new DocumentEditorForm.DocumentEditorForm(HunspellDictionariesCache.GetDictionaries(), parameters);

        /// <summary>
        /// Get the spreadsheet editor document.
        /// </summary>
        /// <param name="parameters">Custom form parameters.</param>
        /// <returns>Inherited object of the <see cref="ICustomEditorForm"/> interface.</returns>
        public static ICustomEditorForm GetSpreadsheetEditorForm(
            CustomEditorFormParameters parameters)
            => new SpreadsheetEditorForm.SpreadsheetEditorForm(parameters);
    }
}
