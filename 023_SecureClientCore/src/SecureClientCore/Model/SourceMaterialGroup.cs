/*
 * Bundles a title, two control labels and a sequence of SourceMaterial items as IToolData. Nothing
 * is validated, so SourceMaterials may be null.
 */
using Surpass.Common.Model;
using System.Collections.Generic;

namespace SecureClientCore.Model
{
    public class SourceMaterialGroup : IToolData
    {
        public string Title { get; set; }
        public string HideControlsLabel { get; set; }
        public string ShowControlsLabel { get; set; }
        public IEnumerable<SourceMaterial> SourceMaterials { get; set; }
    }
}
