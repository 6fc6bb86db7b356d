/*
 * Holds element names as string constants, with attribute names grouped in the nested Attributes
 * class.
 */
namespace SecureClientCore.Consts
{
    internal class MarkingXmlConsts
    {
        public const string Section = "section";

        public const string SectionId = "sectionId";

        public const string Item = "item";

        public const string I = "i";

        public const string Sl = "sl";

        public const string Ac = "ac";

        internal class Attributes
        {
            public const string Id = "id";

            public const string UserPercentage = "userPercentage";

            public const string NonScored = "nonScored";
        }
    }
}
