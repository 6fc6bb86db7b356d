namespace ZALNOLIA.Surpass.SecureClient.Properties
{
    /// <summary>
    /// The program's resources (Properties/Resources.resx): the images of its screens and the
    /// content handlers' messages.
    /// </summary>
    internal static class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager(
                        "ZALNOLIA.Surpass.SecureClient.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static global::System.Drawing.Bitmap secureclient_logo => (global::System.Drawing.Bitmap)ResourceManager.GetObject(nameof(secureclient_logo), Culture);

        internal static global::System.Drawing.Bitmap secureclient_logoR10 => (global::System.Drawing.Bitmap)ResourceManager.GetObject(nameof(secureclient_logoR10), Culture);

        internal static global::System.Drawing.Bitmap powered_by_surpass => (global::System.Drawing.Bitmap)ResourceManager.GetObject(nameof(powered_by_surpass), Culture);

        internal static global::System.Drawing.Bitmap updates_bg1 => (global::System.Drawing.Bitmap)ResourceManager.GetObject(nameof(updates_bg1), Culture);

        internal static global::System.Drawing.Bitmap proceed_btn => (global::System.Drawing.Bitmap)ResourceManager.GetObject(nameof(proceed_btn), Culture);

        internal static global::System.Drawing.Bitmap secureclientsplashimage => (global::System.Drawing.Bitmap)ResourceManager.GetObject(nameof(secureclientsplashimage), Culture);

        /// <summary>Item file not found: {0} item id, {1} item version.</summary>
        internal static string Err_AshxGetContentRequestHandler_File_Not_Found => ResourceManager.GetString(nameof(Err_AshxGetContentRequestHandler_File_Not_Found), Culture);

        /// <summary>Item file could not be read: {0} item id, {1} item version, {2} error.</summary>
        internal static string Err_AshxGetContentRequestHandler_File_IOException => ResourceManager.GetString(nameof(Err_AshxGetContentRequestHandler_File_IOException), Culture);
    }
}
