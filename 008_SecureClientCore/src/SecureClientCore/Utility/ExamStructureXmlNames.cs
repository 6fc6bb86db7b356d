/*
 * Element and attribute names shared by the code that reads exam-structure XML, grouped by node
 * kind so lookups such as ExtendedXml and Branching use one spelling.
 */
namespace SecureClientCore.Utility
{
    internal static class ExamStructureXmlNames
    {
        internal static class Attributes
        {
            public static readonly string Id = "Id";

            public static readonly string Description = "Description";

            public static readonly string ForwardOnly = "ForwardOnly";

            /// <summary>
            /// The field name differs from the attribute text it matches, which is
            /// IsBranchingActive.
            /// </summary>
            public static readonly string IsBranchingSection = "IsBranchingActive";
        }

        internal static class Elements
        {
            public static readonly string AssessmentDetails = "AssessmentDetails";

            public static readonly string ExtendedXml = "ExtendedXml";

            public static readonly string Section = "Section";

            public static readonly string Branching = "Branching";
        }
    }
}
