using System.Collections.Generic;
using Surpass.BusinessLogic.Marking.PageMarking.Model.Components.FileAttach;
using Surpass.BusinessLogic.Marking.Results.Model;

namespace Surpass.BusinessLogic.Marking.PageMarking.Model
{
    /// <summary>
    /// The file attachment results model.
    /// </summary>
    public class FileAttachResultModel : BaseResultModel
    {
        /// <summary>
        /// The files.
        /// </summary>
        /// <value>
        /// The files.
        /// </value>
        public List<FileAttachItem> Files { get; set; }
    }
}
