/*
 * Default colours as six-digit hex strings without a leading '#', except the two WithPound
 * constants, which include it. DefaultBorderColourWithPound is built from DefaultBorderColour at
 * compile time, so changing one changes both. Hex letter case differs between values, for example
 * 2b9ed8 versus 2B393F.
 */
namespace SecureClientCore.StyleProfile
{
    public static class StyleProfileConstants
    {
        public const string DefaultHeaderFooterColourBackground = "3D505A";
        public const string DefaultHeaderFooterColourText = "FFFFFF";
        public const string DefaultFinishButtonColourBackground = "F7D78C";
        public const string DefaultFinishButtonColourText = "3D505A";
        public const string DefaultPrimaryButtonColourBackground = "007EB3";
        public const string DefaultPrimaryButtonColourText = "FFFFFF";
        public const string DefaultSecondaryButtonColourBackground = "3D505A";
        public const string DefaultSecondaryButtonColourText = "FFFFFF";
        public const string DefaultBorderColour = "2b9ed8";
        public const string DefaultBorderColourWithPound = "#" + DefaultBorderColour;
        public const string DefaultBottomBorderColourWithPound = "#2B393F";
    }
}
