using System.Linq;
using System.Xml.Linq;

namespace SecureClientCore.StyleProfile
{
    /// <summary>
    ///     This class maintains the basic style profile required for SAT to render loads of client side components.
    /// </summary>
    public class StyleProfileManifest
    {
        private const string AttributesNodeName = "attributes";
        private const string StylesNodeName = "styles";
        private const string ContentManifestNodeName = "contentmanifest";

        /// <summary>
        /// Used only by the parameterless constructor. It has no contentmanifest element, so
        /// ContentManifest is built from null.
        /// </summary>
        private const string DefaultStyleProfile = "<?xml version=\"1.0\" encoding=\"utf-8\"?><manifest><profile itembankID=\"1\" version=\"2\"><styles><style name=\"HeaderFooterColourBackground\" value=\"3D505A\" /><style name=\"HeaderFooterColourText\" value=\"FFFFFF\" /><style name=\"FinishButtonColourBackground\" value=\"F7D78C\" /><style name=\"FinishButtonColourText\" value=\"3D505A\" /><style name=\"PrimaryButtonColourBackground\" value=\"2b9ed8\" /><style name=\"PrimaryButtonColourText\" value=\"FFFFFF\" /><style name=\"SecondaryButtonColourBackground\" value=\"3D505A\" /><style name=\"SecondaryButtonColourText\" value=\"FFFFFF\" /></styles><attributes><attribute name=\"CandidateFirstNameEnable\" value=\"True\" /><attribute name=\"CandidateLastNameEnable\" value=\"True\" /><attribute name=\"CandidateDOBEnable\" value=\"False\" /><attribute name=\"CandidateGenderEnable\" value=\"False\" /><attribute name=\"CandidateReferenceEnable\" value=\"False\" /><attribute name=\"DeliveryWindowPosition\" value=\"Centre\" /></attributes><images><image itembankImageID=\"1\" name=\"ProviderLogoColourID\" ContentType=\"image/png\" file=\"8CF11B73-D04B-4FC7-BA8E-26840D0466E3.png\" /><image itembankImageID=\"2\" name=\"ProviderLogoMonochromeID\" ContentType=\"image/png\" file=\"A5705F2E-8AB8-44EB-8575-43180FE1A2FA.png\" /><images /></images><styleProfileBasePath>StylePackages/3V/55</styleProfileBasePath></profile></manifest>";
        /// <summary>
        /// Set only from StyleProfileSettings, so it is always false for manifests built from XML.
        /// </summary>
        private readonly bool _isSourceMaterialCloseEnabled;
        private IStyles _styles;
        private StyleProfileAttributes _styleProfileAttributes;
        private ContentManifest _contentManifest;

        /// <summary>
        ///     Initializes a new instance of the <see cref="StyleProfileManifest" /> class.
        /// </summary>
        public StyleProfileManifest()
        {
            Parse(DefaultStyleProfile, string.Empty);
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="StyleProfileManifest" /> class.
        /// </summary>
        /// <param name="manifestXml">The manifest XML.</param>
        public StyleProfileManifest(string manifestXml)
        {
            // Null or empty XML leaves Styles, StyleProfileAttributes and ContentManifest all
            // null, unlike the parameterless constructor, which loads the default profile.
            if (string.IsNullOrEmpty(manifestXml))
                return;

            Parse(manifestXml, string.Empty);
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="StyleProfileManifest" /> class.
        /// </summary>
        /// <param name="manifestXml">The manifest XML.</param>
        /// <param name="manifestPath">The manifest path.</param>
        public StyleProfileManifest(string manifestXml, string manifestPath)
        {
            if (string.IsNullOrEmpty(manifestXml))
                return;

            Parse(manifestXml, manifestPath);
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="StyleProfileManifest" /> class.
        /// </summary>
        /// <param name="styleProfileSettings"> Configured style profile. </param>
        public StyleProfileManifest(StyleProfileSettings styleProfileSettings)
        {
            _styles = new Styles(styleProfileSettings.StyleSettings);
            _contentManifest = new ContentManifest(styleProfileSettings.ContentManifest);
            _isSourceMaterialCloseEnabled = styleProfileSettings.IsSourceMaterialCloseEnabled;
            // An undefined alignment in the settings falls back to Centre inside
            // StyleProfileAttributes.
            _styleProfileAttributes = new StyleProfileAttributes(styleProfileSettings.HorizontalAlignment);
        }

        /// <summary>
        ///     Gets the styles.
        /// </summary>
        /// <value>
        ///     The styles.
        /// </value>
        public virtual IStyles Styles => _styles;

        /// <summary>
        ///     Gets the style profile attributes.
        /// </summary>
        /// <value>
        ///     The style profile attributes.
        /// </value>
        public virtual StyleProfileAttributes StyleProfileAttributes => _styleProfileAttributes;

        /// <summary>
        ///     Gets the style profile content manifest.
        /// </summary>
        /// <value>
        ///     The style profile content manifest.
        /// </value>
        public virtual ContentManifest ContentManifest => _contentManifest;

        public virtual bool IsSourceMaterialCloseEnabled => _isSourceMaterialCloseEnabled;

        private void Parse(string manifestXml, string manifestPath = null)
        {
            // Malformed XML throws XmlException out of the constructor.
            var parseResult = XDocument.Parse(manifestXml);
            // Descendants collects every styles and attributes element anywhere in the document,
            // not only those under the first profile.
            var styles = parseResult.Descendants(StylesNodeName);
            var attributes = parseResult.Descendants(AttributesNodeName);
            // Only the first contentmanifest element is used. It may be null, and it is passed on
            // as is.
            var contentManifest = parseResult.Descendants(ContentManifestNodeName).FirstOrDefault();

            _styleProfileAttributes = new StyleProfileAttributes(attributes);
            _styles = new Styles(styles);
            _contentManifest = new ContentManifest(contentManifest, manifestPath);
        }
    }
}
