/*
 * Serializes tool data to indented JSON. A source material group is first wrapped in an image
 * viewer model with its zoom labels. An external tool model is serialized as is, and any other
 * type yields an empty string.
 */
using Newtonsoft.Json;
using SecureClientCore.ExternalTools.ImageViewer;
using SecureClientCore.Model;

namespace SecureClientCore.ExternalTools
{
    public class ModelToJsonConverter : IModelToJsonConverter
    {
        public string Convert(IToolData data)
        {
            if (data is SourceMaterialGroup material)
                return JsonConvert.SerializeObject(new ImageViewerToolModel(material.SourceMaterials, new ZoomLabel(material.HideControlsLabel, material.ShowControlsLabel)), Formatting.Indented);

            if (data is ExternalToolModel model)
                return JsonConvert.SerializeObject(model, Formatting.Indented);

            return string.Empty;
        }
    }
}
