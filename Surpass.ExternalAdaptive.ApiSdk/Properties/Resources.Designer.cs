namespace Surpass.ExternalAdaptive.ApiSdk.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the library's message strings (Resources.resx).
    /// </summary>
    public class Resources
    {
        private static ResourceManager resourceMan;

        internal Resources()
        {
        }

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Surpass.ExternalAdaptive.ApiSdk.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// Message for an exam section response without assessment details.
        /// </summary>
        public static string AssessmentDetailsMissingInExamSectionResponse =>
            ResourceManager.GetString("AssessmentDetailsMissingInExamSectionResponse", Culture);

        /// <summary>
        /// Message, with the section id as {0}, for a section asked for before it was fetched.
        /// </summary>
        public static string MustFetchSectionBeforeRequestingElements =>
            ResourceManager.GetString("MustFetchSectionBeforeRequestingElements", Culture);
    }
}
