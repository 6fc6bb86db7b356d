/*
 * Reads an exam's marked structure XML into a MarkingSpecification. GetMarkingSpecification runs
 * four independent readers over the same document, most of them looking under the top-level
 * element named by Surpass. It merges their results with fixed values for pass percentage and
 * raw-score methodology. Missing sections give a null scale score and learning outcome, rounding
 * comes from XmlReader, and IRT settings start from IrtSettings.Default. One privately constructed
 * instance is exposed through GetInstance, and the readers keep no state between calls.
 */
using Surpass.BusinessLogic.Marking.ExamMarking;
using Surpass.BusinessLogic.Marking.ExamMarking.Grading.Irt;
using Surpass.Common.Model.Exams.LOBoundaries;
using Surpass.Common.Model.Exams.Rounding;
using Surpass.Common.Model.Exams.ScaleScoring;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace SecureClientCore.Utility
{
    public partial class ExamMarkingReader : IExamMarkingReader
    {
        /// <summary>
        /// Created in the static initializer, so every GetInstance call returns this same object.
        /// </summary>
        private static readonly IExamMarkingReader _instance = new ExamMarkingReader();

        public static IExamMarkingReader GetInstance()
        {
            return _instance;
        }

        #region Constructors

        private ExamMarkingReader()
        {
            
        }

        #endregion

        #region Public Methods
        
        /// <summary>
        /// The readers don't depend on each other, so their order is free; a malformed number in
        /// any section throws out of this call and no specification is returned.
        /// </summary>
        public MarkingSpecification GetMarkingSpecification(XDocument myMarkedStructureXml)
        {
            ScaleScore scaleScore = GetScaleScore(myMarkedStructureXml);
            LearningOutcome learningOutcome = GetLearningOutcome(myMarkedStructureXml);
            RoundingSettings roundingSettings = GetRoundingSettings(myMarkedStructureXml);
            IrtSettings irtSettings = GetIrtSettings(myMarkedStructureXml);

            return new MarkingSpecification
            {
                PassPercentage = -1.0m,
                MarkingMethodology = EExamMarkingMethodolgy.RawScore,
                ScaleScoreMappings = scaleScore == null ? new List<ScaleScoreItem>() : scaleScore.ScaleScoreItems,
                ScaleScoreType = scaleScore == null ? global::Surpass.Common.Model.Exams.ScaleScoring.ScaleScoreType.Percentage : scaleScore.ScaleScoreType,
                LearningOutcome = learningOutcome,
                RoundingSettings = roundingSettings,
                IrtSettings = irtSettings
            };
        }
        
        #endregion

        #region Private Methods

        /// <summary>
        /// Returns null when the Surpass root or its marking specification element is absent; a
        /// specification with no mapping children yields an empty item list.
        /// </summary>
        private ScaleScore GetScaleScore(XDocument myMarkedStructureXml)
        {
            XElement mySurpassElement = myMarkedStructureXml.Elements(Surpass).FirstOrDefault();

            if (mySurpassElement != null)
            {
                var markingSpecification = mySurpassElement.Elements(MarkingSpecification).FirstOrDefault();

                if (markingSpecification != null)
                {
                    var scaleScore = new ScaleScore
                    {
                        ScaleScoreItems = new List<ScaleScoreItem>()
                    };

                    foreach (var myMarkingSpecNode in markingSpecification.Elements(ScaleScoreMappings))
                    {
                        // TagScore is optional per mapping, but RawScore and TargetScore are not:
                        // if either is missing, FirstOrDefault returns null and reading its Value
                        // throws.
                        var tagScoreNode =
                            myMarkingSpecNode.Elements(TagScore).FirstOrDefault();

                        var scaleScoreItem = new ScaleScoreItem
                        {
                            RawScore = Convert.ToDecimal(myMarkingSpecNode.Elements(RawScore).FirstOrDefault().Value, CultureInfo.InvariantCulture),
                            ScaleScore = Convert.ToDecimal(myMarkingSpecNode.Elements(TargetScore).FirstOrDefault().Value, CultureInfo.InvariantCulture),
                            TagScore =
                                tagScoreNode == null || string.IsNullOrWhiteSpace(tagScoreNode.Value)
                                    ? (decimal?)null
                                    : Convert.ToDecimal(tagScoreNode.Value, CultureInfo.InvariantCulture)
                        };

                        scaleScore.ScaleScoreItems.Add(scaleScoreItem);
                    }

                    // Percentage is passed as the fallback for the scale score type attribute.
                    scaleScore.ScaleScoreType = markingSpecification.GetAttributeValue(ScaleScoreType, global::Surpass.Common.Model.Exams.ScaleScoring.ScaleScoreType.Percentage);

                    return scaleScore;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when the Surpass root or its LOThreshold element is missing; otherwise the
        /// threshold comes from that element's Value child and the boundaries from its LOAttainment
        /// child.
        /// </summary>
        private LearningOutcome GetLearningOutcome(XDocument myMarkedStructureXml)
        {
            var processLearningOutcomeBoundaries = new List<LearningOutcomeBoundary>();

            var learningOutcome = new LearningOutcome();

            XElement surpassElement = myMarkedStructureXml.Elements(Surpass).FirstOrDefault();

            if (surpassElement != null)
            {
                var value = surpassElement.Elements(LOThreshold).FirstOrDefault();

                if (value != null)
                {
                    // Unlike the decimal reads, this parse passes no culture, so it uses the
                    // current one.
                    learningOutcome.LOThreshold = Convert.ToInt32(value.Elements(Value).FirstOrDefault().Value);

                    var loBoundaries = value.Elements(LOAttainment).FirstOrDefault();
                    if (loBoundaries != null)
                    {
                        LearningOutcomeBoundary processLearningOutcomeBoundary;

                        // Each boundary element needs Id, LOName, Value and Default attributes;
                        // reading Value on a missing one throws.
                        foreach (var loBoundary in loBoundaries.Elements(LearningOutcomeBoundary))
                        {
                            processLearningOutcomeBoundary = new LearningOutcomeBoundary();
                            processLearningOutcomeBoundary.Id = Convert.ToInt32(loBoundary.Attribute(Id).Value);
                            processLearningOutcomeBoundary.LOName = Convert.ToString(loBoundary.Attribute(LOName).Value);
                            processLearningOutcomeBoundary.Value = Convert.ToInt32(loBoundary.Attribute(Value).Value);

                            // Default is set only for the exact text Y; any other text, including
                            // a lowercase y, leaves Default as constructed.
                            if (loBoundary.Attribute(Default).Value == "Y")
                            {
                                processLearningOutcomeBoundary.Default = true;
                            }

                            processLearningOutcomeBoundaries.Add(processLearningOutcomeBoundary);
                        }
                    }
                    // When LOAttainment is absent, the outcome still carries an empty boundary
                    // list rather than null.
                    learningOutcome.LearningOutcomeBoundaries = processLearningOutcomeBoundaries;
                    return learningOutcome;
                }
            }
            return null;
        }

        private RoundingSettings GetRoundingSettings(XDocument myMarkedStructureXml)
        {
            // Passes the whole document to XmlReader unchanged.
            return XmlReader.GetExamLevelRoundingSettings(myMarkedStructureXml);
        }

        /// <summary>
        /// Starts from IrtSettings.Default and overrides Max and Min only when the MinMax element
        /// carries both attributes; if just one is present, neither is applied.
        /// </summary>
        private IrtSettings GetIrtSettings(XDocument myMarkedStructureXml)
        {
            var defaultSettings = IrtSettings.Default;
            var result = defaultSettings;

            var surpassElement = myMarkedStructureXml.Elements(Surpass).FirstOrDefault();
            if (surpassElement != null)
            {
                var minMaxElement = surpassElement.Elements(MinMax).FirstOrDefault();
                if (minMaxElement != null &&
                    minMaxElement.Attribute(Max) != null &&
                    minMaxElement.Attribute(Min) != null)
                {
                    result.Max = Convert.ToDecimal(minMaxElement.Attribute(Max).Value, CultureInfo.InvariantCulture);
                    result.Min = Convert.ToDecimal(minMaxElement.Attribute(Min).Value, CultureInfo.InvariantCulture);
                }
            }

            return result;
        }

        #endregion
    }

    /// <summary>
    /// Names for the exam structure XML; Branching is the lowercase text branching, which
    /// ExtendedXmlParser looks up as a direct child of the extended element.
    /// </summary>
    internal static class ExamStructureXmlNames
    {
        #region Constants

        internal static class Attributes
        {
            public static readonly string Id = "Id";
            public static readonly string Description = "Description";
            public static readonly string ForwardOnly = "ForwardOnly";
            public static readonly string IsBranchingSection = "IsBranchingSection";
        }

        internal static class Elements
        {
            public static readonly string AssessmentDetails = "AssessmentDetails";
            public static readonly string ExtendedXml = "ExtendedXml";
            public static readonly string Section = "Section";
            public static readonly string Branching = "branching";
        }

        #endregion
    }
}
