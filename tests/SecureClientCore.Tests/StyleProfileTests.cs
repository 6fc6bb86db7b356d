using SecureClientCore.StyleProfile;
using Xunit;

namespace SecureClientCore.Tests
{
    /// <summary>
    /// Loading a style profile manifest (as CLocalExam does with the downloaded Manifest_StyleProfile.xml): the
    /// delivery window position from its attributes and the theme colours from its styles, each falling back to the
    /// client's default when absent or not a colour.
    /// </summary>
    public class StyleProfileTests
    {
        private static string Manifest(string attributes, string styles) =>
            "<manifest><profile itembankID=\"1\" version=\"2\">" +
            "<styles>" + styles + "</styles><attributes>" + attributes + "</attributes>" +
            "<contentmanifest/></profile></manifest>";

        [Fact]
        public void ProfileGivesTheWindowPositionAndTheThemeColours()
        {
            var manifest = new StyleProfileManifest(Manifest(
                "<attribute name=\"CandidateFirstNameEnable\" value=\"True\"/><attribute name=\"DeliveryWindowPosition\" value=\"Left\"/>",
                "<style name=\"headerfootercolourbackground\" value=\"#123456\"/>" +
                "<style name=\"primarybuttoncolourbackground\" value=\"00aa11\"/>" +
                "<style name=\"primarybuttoncolourtext\" value=\"#12345\"/>" +
                "<style name=\"finishbuttoncolourtext\" value=\"#GGGGGG\"/>"), string.Empty);

            Assert.Equal(EDeliveryHorizontalAlignment.Left, manifest.StyleProfileAttributes.DeliveryHorizontalAlignment);
            Assert.Equal("#123456", manifest.Styles.HeaderFooterColourBackground);
            Assert.Equal("00aa11", manifest.Styles.PrimaryButtonColourBackground);
            Assert.Equal("#FFFFFF", manifest.Styles.PrimaryButtonColourText);
            Assert.Equal("#9E1C22", manifest.Styles.FinishButtonColourText);
            Assert.Equal("#9E1C22", manifest.Styles.SecondaryButtonColourBackground);
            Assert.NotNull(manifest.ContentManifest);
            Assert.Null(manifest.ContentManifest.ProfileShortcuts);
        }

        [Theory]
        [InlineData("<attribute name=\"DeliveryWindowPosition\" value=\"Right\"/>", EDeliveryHorizontalAlignment.Right)]
        [InlineData("<attribute name=\"DeliveryWindowPosition\" value=\"Centre\"/>", EDeliveryHorizontalAlignment.Centre)]
        [InlineData("<attribute name=\"CandidateDOBEnable\" value=\"False\"/>", EDeliveryHorizontalAlignment.Centre)]
        public void WindowIsCentredUnlessTheProfilePlacesIt(string attributes, EDeliveryHorizontalAlignment expected)
        {
            var manifest = new StyleProfileManifest(Manifest(attributes, string.Empty), string.Empty);

            Assert.Equal(expected, manifest.StyleProfileAttributes.DeliveryHorizontalAlignment);
        }

        [Fact]
        public void WithoutAProfileTheClientsDefaultProfileIsUsed()
        {
            var manifest = new StyleProfileManifest();

            Assert.Equal(EDeliveryHorizontalAlignment.Centre, manifest.StyleProfileAttributes.DeliveryHorizontalAlignment);
            Assert.Equal("#9E1C22", manifest.Styles.HeaderFooterColourBackground);
        }
    }
}
