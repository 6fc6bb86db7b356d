/*
 * Wraps the control's command factory so that requests for FileSave and EditingFillDown return the
 * custom save and fill-down commands bound to this control. Every other command id is passed on to
 * the wrapped service. The save action given here is the one that runs whenever the control saves
 * through FileSave.
 */
using System;
using System.Collections.Generic;
using DevExpress.Utils;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraSpreadsheet.Services;

namespace Surpass.Common.CustomEditors.SpreadsheetEditorForm.Infrastructure
{
    public class CustomSpreadsheetCommandFactoryService : ISpreadsheetCommandFactoryService
    {
        private readonly ISpreadsheetCommandFactoryService _service;
        private readonly SpreadsheetControl _control;
        private readonly Action _save;

        public CustomSpreadsheetCommandFactoryService(SpreadsheetControl control, ISpreadsheetCommandFactoryService service, Action save)
        {
            Guard.ArgumentNotNull(control, "control");
            Guard.ArgumentNotNull(service, "service");
            _control = control;
            _service = service;
            _save = save;
        }

        /// <summary>
        /// A new dictionary and new command instances are built on every call, so each request gets
        /// a fresh command. For example, FileSave yields a CustomSaveDocumentCommand that calls
        /// _save, while FileOpen misses the dictionary and falls through to _service.
        /// </summary>
        public SpreadsheetCommand CreateCommand(SpreadsheetCommandId id)
        {
            Dictionary<SpreadsheetCommandId, SpreadsheetCommand> dictionary = new Dictionary<SpreadsheetCommandId, SpreadsheetCommand>
            {
                { SpreadsheetCommandId.FileSave, new CustomSaveDocumentCommand(_control, _save) },
                { SpreadsheetCommandId.EditingFillDown, new CustomEditingFillDownCommand(_control) }
            };

            if (dictionary.ContainsKey(id))
                return dictionary[id];

            return _service.CreateCommand(id);
        }
    }
}
