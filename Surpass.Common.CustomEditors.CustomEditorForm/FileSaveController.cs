/*
 * Runs one save at a time with retries: SaveFile calls the editor's SaveFileOnDisc up to five
 * times, reports the outcome back through IFileEditor and records when the last success happened.
 * A call that arrives while another save is in progress returns at once without saving.
 */
namespace Surpass.Common.CustomEditors.CustomEditorForm
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;

    internal class FileSaveController
    {
        private const int MaxSavingAttempts = 5;
        private const int MaxAttemptsBeforeDelay = 3;
        private const int DelayMs = 100;

        private readonly TimeSpan _validSavingTimeRange = new TimeSpan(0, 0, 1, 30); //maximum saving duration is 90 seconds
        private readonly Object _lockObject = new Object();
        /// <summary>
        /// Starts at construction, so before the first success the timeout is measured from when
        /// the controller was created.
        /// </summary>
        private DateTime _savedAt = DateTime.Now;
        private bool _saving;
        
        public void SaveFile(IFileEditor fileEditor, string fileLocation)
        {
            if (fileEditor == null)
                throw new ArgumentNullException("fileEditor");

            if (fileLocation == null)
                throw new ArgumentNullException("fileLocation");

            // Checked without the lock and again inside it, so overlapping calls skip the save
            // rather than queue behind it.
            if (_saving)
                return;

            lock (_lockObject)
            {
                if (_saving)
                    return;

                _saving = true;
                try
                {
                var savingAttempts = new List<Exception> { };
                // Lower-cased extension including the dot, so "Report.DOCX" gives ".docx".
                var fileExtension = Path.GetExtension(fileLocation).ToLower();
                for (var i = 0; i < MaxSavingAttempts; i++)
                {
                    try
                    {
                        fileEditor.SaveFileOnDisc(fileLocation, fileExtension);
                        fileEditor.ReportSuccessfulSave(fileLocation, savingAttempts);
                        _savedAt = DateTime.Now;
                        fileEditor.SetModified(false);
                        break;
                    }
                    catch (Exception exception)
                    {
                        savingAttempts.Add(exception);
                        // Trace: failures at i=0 to 3 each sleep 100 ms and retry; a failure at
                        // i=4, the fifth and last attempt, reports all five exceptions instead.
                        if (i > MaxAttemptsBeforeDelay)
                        {
                            var isSavingTakingTooMuchTime = DateTime.Now - _savedAt > _validSavingTimeRange;
                            fileEditor.ReportFailedSave(savingAttempts, _savedAt, isSavingTakingTooMuchTime);
                        }
                        else
                            Wait();
                    }
                }
                
                }
                finally
                {
                    _saving = false;
                }
            }
        }

        protected virtual void Wait()
        {
            Thread.Sleep(DelayMs);
        }
    }
}
