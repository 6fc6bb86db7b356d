/*
 * Turns tool data into indented JSON. A SourceMaterialGroup is wrapped, with its materials and its
 * show and hide control labels, in an image viewer model. An ExternalToolModel is serialized as
 * is, and any other input, null included, gives an empty string.
 */
using SecureClientCore.ExternalTools.ImageViewer;
using SecureClientCore.Model;
using Newtonsoft.Json;

namespace SecureClientCore.ExternalTools
{
    public class ModelToJsonConverter : IModelToJsonConverter
    {
        public string Convert(IToolData data)
        {
            if (data is SourceMaterialGroup)
            {
                var tmpGroup = data as SourceMaterialGroup;
                return Newtonsoft.Json.JsonConvert.SerializeObject(new ImageViewerToolModel(tmpGroup.SourceMaterials, new ZoomLabel(tmpGroup.HideControlsLabel, tmpGroup.ShowControlsLabel)), Formatting.Indented);
            }
            else if (data is ExternalToolModel)
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject((data as ExternalToolModel), Formatting.Indented);
            }
            return string.Empty;
        }
    }
}
