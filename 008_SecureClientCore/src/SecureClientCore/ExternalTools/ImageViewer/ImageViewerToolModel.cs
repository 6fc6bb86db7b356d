/*
 * Holds the image list and zoom label text for the image viewer, and rejects a null value for
 * either input when it is built. The properties have private setters, so code outside this class
 * can only read them after construction.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using SecureClientCore.Model;
using SecureClientCore.Model.Html;

namespace SecureClientCore.ExternalTools.ImageViewer
{
    /// <summary>
    ///     Model to be used by ImageViewer
    /// </summary>
    public class ImageViewerToolModel
    {
        /// <exception cref="ArgumentNullException">
        ///     sourceMaterials is null
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     zoomLabels is null
        /// </exception>
        public ImageViewerToolModel(IEnumerable<SourceMaterial> sourceMaterials, ZoomLabel zoomLabels)
        {
            if (sourceMaterials == null)
                throw new ArgumentNullException(nameof(sourceMaterials));
            if (zoomLabels == null)
                throw new ArgumentNullException(nameof(zoomLabels));

            // The list constructor enumerates sourceMaterials once and copies its items, so later
            // changes to the caller's collection do not change Images.
            Images = new List<SourceMaterial>(sourceMaterials);
            ZoomLabels = zoomLabels;
        }

        public IEnumerable<SourceMaterial> Images { get; private set; }

        public ZoomLabel ZoomLabels { get; private set; }
    }
}
