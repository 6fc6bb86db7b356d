/*
 * Bundles the source materials and the hide/show zoom label texts for the image viewer. The
 * constructor rejects a null sequence or a null label object. It copies the materials into its own
 * list, so later changes to the caller's sequence do not reach Images.
 */
using SecureClientCore.Model;
using System;

namespace SecureClientCore.ExternalTools.ImageViewer
{
    public class ImageViewerToolModel
    {
        public ImageViewerToolModel(System.Collections.Generic.IEnumerable<SourceMaterial> sourceMaterials, ZoomLabel zoomLabels)
        {
            if (sourceMaterials == null)
            {
                // Only the two references are checked; null label strings inside ZoomLabel are
                // accepted.
                throw new ArgumentNullException("sourceMaterials");
            }
            else if (zoomLabels == null)
            {
                throw new ArgumentNullException(nameof(zoomLabels));
            }

            this.Images = new System.Collections.Generic.List<SourceMaterial>(sourceMaterials);
            this.ZoomLabels = zoomLabels;
        }

        public System.Collections.Generic.IEnumerable<SourceMaterial> Images { get; private set; }

        public ZoomLabel ZoomLabels { get; private set; }
    }

    public class ZoomLabel
    {
        public ZoomLabel(string hideLabel, 
                         string showLabel)
        {
            this.HideLabel = hideLabel;
            this.ShowLabel = showLabel;
        }

        public string HideLabel { get; set; }

        public string ShowLabel { get; set; }
    }
}
