using System;
using DevExpress.Utils;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraRichEdit.Services;

namespace Surpass.Common.CustomEditors.DocumentEditorForm.Infrastructure
{
    public class CustomRichEditCommandFactoryService : IRichEditCommandFactoryService
    {
        private readonly IRichEditCommandFactoryService _service;
        private readonly RichEditControl _control;
        private readonly Action _save;

        public CustomRichEditCommandFactoryService(RichEditControl control, IRichEditCommandFactoryService service, Action save)
        {
            Guard.ArgumentNotNull(control, "control");
            Guard.ArgumentNotNull(service, "service");
            _control = control;
            _service = service;
            _save = save;
        }

        /// <summary>
        /// FileSave gets the custom command; every other id is delegated to the wrapped factory
        /// service.
        /// </summary>
        public RichEditCommand CreateCommand(RichEditCommandId id)
        {
            if (id == RichEditCommandId.FileSave)
                return new CustomSaveDocumentCommand(_control, _save);

            return _service.CreateCommand(id);
        }
    }
}
