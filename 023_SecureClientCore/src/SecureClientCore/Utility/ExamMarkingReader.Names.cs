using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Surpass.Common.Model.Exams.Rounding;

namespace SecureClientCore.Utility
{
    public partial class ExamMarkingReader
    {
        // The marking data of a marked structure: <ExtendedXml> holds <Branching scaleScoreType="...">
        // (<ScaleScoreItem><RawScore/><ScaleScore/><TagScore/></ScaleScoreItem>...), <LearningOutcomeThreshold>
        // (<Value/> and <LearningOutcomeThresholdBoundaries><LearningOutcomeThresholdBoundary LearningOutcomeID=""
        // LearningOutcomeName="" Value="" IsDefault="Y|N"/>...) and <AssessmentDetails Max="" Min=""
        // CustomRoundingEnabled="" CustomRoundingDecimalPlaces=""/>.
        private static readonly XName Surpass = "ExtendedXml";
        private static readonly XName MarkingSpecification = "Branching";
        private static readonly XName ScaleScoreMappings = "ScaleScoreItem";
        private static readonly XName RawScore = "RawScore";
        private static readonly XName TargetScore = "ScaleScore";
        private static readonly XName TagScore = "TagScore";
        private static readonly string ScaleScoreType = "scaleScoreType";
        private static readonly XName LOThreshold = "LearningOutcomeThreshold";
        private static readonly XName Value = "Value";
        private static readonly XName LOAttainment = "LearningOutcomeThresholdBoundaries";
        private static readonly XName LearningOutcomeBoundary = "LearningOutcomeThresholdBoundary";
        private static readonly XName Id = "LearningOutcomeID";
        private static readonly XName LOName = "LearningOutcomeName";
        private static readonly XName Default = "IsDefault";
        private static readonly XName MinMax = "AssessmentDetails";
        private static readonly XName Max = "Max";
        private static readonly XName Min = "Min";

        /// <summary>
        /// Reads the exam-level settings of a marked structure.
        /// </summary>
        private static class XmlReader
        {
            private static readonly XName CustomRoundingEnabled = "CustomRoundingEnabled";
            private static readonly XName CustomRoundingDecimalPlaces = "CustomRoundingDecimalPlaces";

            /// <summary>
            /// Custom rounding is off unless the assessment details switch it on.
            /// </summary>
            public static RoundingSettings GetExamLevelRoundingSettings(XDocument markedStructureXml)
            {
                var settings = new RoundingSettings();
                var details = markedStructureXml.Elements(Surpass).Elements(MinMax).FirstOrDefault();
                var enabled = details?.Attribute(CustomRoundingEnabled);
                var places = details?.Attribute(CustomRoundingDecimalPlaces);
                if (enabled != null && places != null)
                {
                    settings.CustomRoundingEnabled = enabled.Value == "1" || string.Equals(enabled.Value, "true", StringComparison.OrdinalIgnoreCase);
                    settings.CustomRoundingDecimalPlaces = Convert.ToInt32(places.Value, CultureInfo.InvariantCulture);
                }

                return settings;
            }
        }
    }
}
