/*
 * Holds the XML element and attribute names used when marking exams: item and section attributes
 * for marks, IRT parameters, section pass rules and section selector rules. Names are compared
 * case-sensitively in XML, so similar-looking constants are not interchangeable.
 */
namespace Surpass.BusinessLogic.Marking.ExamMarking
{
    internal static class ExamXmlNames
    {
        public const string AssessmentNode = "assessment";
        public const string HumanMarkAttribute = "markerUserMark";
        public const string ItemElement = "item";        
        public const string ItemIDAttribute = "id";
        public const string ItemNameAttribute = "name";
        public const string ItemRescoredAttribute = "rescored";
        public const string MarkingTypeAttribute = "markingType";  
        public const string NonScoredAttribute = "nonScored";
        public const string PElement = "p";
        public const string ItemRemarkedAttribute = "reMarked";
        public const string SectionNode = "section";
        public const string TotalMarkAttribute = "totalMark";
        public const string UserAttemptedAttribute = "userAttempted";
        public const string UserMarkAttribute = "userMark";
        public const string UserPercentageAttribute = "userPercentage";
        public const string UserThetaAttribute = "userTheta";
        public const string VersionAttribute = "version";        
        public const string MarkingIgnoredAttribute = "markingIgnored";
        /// <summary>
        /// IRT_A, IRT_B and IRT_C are read per item as the three parameters fed to the IRT theta
        /// estimate; IRT_Domain groups items for per-domain results.
        /// </summary>
        public const string ItemIrtAAttribute = "IRT_A";
        public const string ItemIrtBAttribute = "IRT_B";
        public const string ItemIrtCAttribute = "IRT_C";   
        public const string ItemIrtDomainAttribute = "IRT_Domain";
        public const string SurpassFriendItemsAttribute = "SurpassFriendItems";        
        public const string ItemTypeAttribute = "type";
        public const string ItemLOAttribute = "LO";
        public const string IrtDomainNode = "irtDomain";        
        
        /*
        * Attributes used for Section Pass Rules
        */
        public const string SectionIdAttribute = "id";
        public const string OriginalScaleScoreAttribute = "originalScaleScore";
        public const string ScaleScoreAttribute = "scaleScore";
        public const string OriginalGradeAttribute = "originalGrade";
        public const string GradeAttribute = "grade";
        public const string PassMarkAttribute = "passMark";
        public const string PassTypeAttribute = "passType";
        public const string PassValueAttribute = "passValue";

        //Section Selector
        public const string SectionSelector = "SectionSelector";
        /// <summary>
        /// Differs from SectionSelectorLowerCaseIdAttribute only by the case of "ID", so the two
        /// name different attributes.
        /// </summary>
        public const string SectionSelectorIdAttribute = "sectionSelectorID";

        /*
        * Attributes used for Section Selector Rules
        */
        public const string SectionSelectorLowerCaseIdAttribute = "sectionSelectorId";
        /// <summary>
        /// The section selector rule attributes below hold value bounds, a value type and the
        /// sections to check.
        /// </summary>
        public const string RequiredSections = "requiredSections";
        public const string SelectedAttribute = "selected";
        public const string UpperValueAttribute = "upperValue";
        public const string LowerValueAttribute = "lowerValue";
        public const string ValueTypeAttribute = "valueType";
        public const string SectionsToCheckAttribute = "sectionsToCheck";
        public const string SectionOutcomeAttribute = "outcome";
        /// <summary>
        /// Sits beside userMark so a section can carry both a raw mark and the mark used for its
        /// outcome.
        /// </summary>
        public const string ActualUserMarkAttribute = "actualUserMark";
        public const string ViewingTimeAttribute = "viewingTime";
        public const string SectionPassType = "sectionPassType";
        public const string PassLevelValue = "passLevelValue";
        public const string ScannedResponses = "scannedResponses";
    }
}
