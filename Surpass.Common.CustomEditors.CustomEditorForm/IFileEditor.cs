/*
 * Callbacks FileSaveController uses on each save: write the file, report success or failure, and
 * clear the modified flag after a successful write.
 */
using Surpass.Common.CustomEditors.CustomEditorForm.Exceptions;
using System.Collections.Generic;
using System;

namespace Surpass.Common.CustomEditors.CustomEditorForm
{
    public interface IFileEditor
    {
        void SaveFileOnDisc(string fileLocation, string fileExtension);
        void ReportSuccessfulSave(string savedFileLocation, List<Exception> occuredExceptions);
        void ReportFailedSave(List<Exception> savingException, DateTime lastSaveTime, bool isSavingTimeOut);
        void SetModified(bool isModified);
    }
}
