/*
 * Builds a MarkingSpecification from a marked exam structure document by reading optional sections
 * under an ExtendedXml element. GetMarkingSpecification calls the readers for scale score
 * mappings, learning outcome, custom rounding and IRT settings one after another. It then packs
 * their results into one object whose methodology is fixed to IRT and whose pass percentage is -1.
 * Each reader looks up ExtendedXml on its own, so they share no state and their order does not
 * matter. A missing section gives null or a default; for scale scores that means an empty list
 * with standard scaling. One instance is created eagerly and handed out through GetInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.ExamMarking;
using Surpass.BusinessLogic.Marking.ExamMarking.Grading.Irt;
using Surpass.Common.Model.Exams.LOBoundaries;
using Surpass.Common.Model.Exams.Rounding;
using Surpass.Common.Model.Exams.ScaleScoring;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// Reads the marking specification from a marked exam structure.
    /// </summary>
    public partial class ExamMarkingReader : IExamMarkingReader
    {
        #region Singleton

        /// <summary>
        /// Created once when the type is first used. The reader keeps no per-call fields, so every
        /// caller can share this instance.
        /// </summary>
        private static readonly IExamMarkingReader _instance = new ExamMarkingReader();

        /// <summary>
        /// Gets the single instance of the reader
        /// </summary>
        /// <returns></returns>
        public static IExamMarkingReader GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Private, so the only instance is the one held in _instance.
        /// </summary>
        private ExamMarkingReader()
        {
        }

        #endregion Singleton

        #region Public Methods

        /// <summary>
        /// Gets the Marking specification.
        /// </summary>
        /// <param name="myMarkedStructureXml">My Marked Structure Xml.</param>
        /// <returns>The marking specification.</returns>
        public MarkingSpecification GetMarkingSpecification(XDocument myMarkedStructureXml)
        {
            // Get the scale score mappings.
            var scaleScoreMappings = GetScaleScoreMappings(myMarkedStructureXml);

            // Get the learning outcome.
            var learningOutcome = GetLearningOutcome(myMarkedStructureXml);

            // Get the custom rounding settings.
            var customRoundingSettings = GetCustomRoundingSettings(myMarkedStructureXml);

            // Get the IRT settings
            var irtSettings = GetIrtSettings(myMarkedStructureXml);

            // Legacy exams do not have these elements at all, hence fallback on default values.
            var result = new MarkingSpecification
                             {
                                 PassPercentage = -1,

                                 // Set the marking methodology.
                                 MarkingMethodology =
                                     (EExamMarkingMethodolgy)((int)EMarkingMethodology.Irt),

                                 // Set the scale score mappings.
                                 ScaleScoreMappings =
                                     scaleScoreMappings != null
                                         ? scaleScoreMappings.ScaleScoreItems
                                         : new List<ScaleScoreItem>(),

                                 // Set the scale score mapping
                                 ScaleScoreType = scaleScoreMappings != null
                                             ? scaleScoreMappings.ScaleScoreType
                                             : ScaleScoreType.StandardScaling,

                                 // Set the learning outcome.
                                 LearningOutcome = learningOutcome,

                                 // Set the rounding settings
                                 RoundingSettings = customRoundingSettings,

                                 // Set the IRT settings
                                 IrtSettings = irtSettings
                             };

            // return the marking specification.
            return result;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Gets the scale score mappings.
        /// </summary>
        /// <param name="myMarkedStructureXml">
        /// My marked structure xml.
        /// </param>
        /// <returns>
        /// The scale score mappings.
        /// </returns>
        private ScaleScore GetScaleScoreMappings(XDocument myMarkedStructureXml)
        {
            // XDocument.Elements looks only at the document's root element, so this matches only
            // when ExtendedXml is the root itself, not when it is nested deeper.
            var element = myMarkedStructureXml.Elements(ExamStructureXmlNames.Elements.ExtendedXml).FirstOrDefault();

            if (element != null)
            {
                var branchingCuts = element.Elements(ExamStructureXmlNames.Elements.Branching).FirstOrDefault();

                // Without a Branching element the method returns null, and GetMarkingSpecification
                // then uses an empty list and StandardScaling instead.
                if (branchingCuts != null)
                {
                    var scaleScore = new ScaleScore { ScaleScoreItems = new List<ScaleScoreItem>() };

                    // Each ScaleScoreItem child becomes one entry, in document order. Repeated raw
                    // scores are kept as they are.
                    foreach (var item in branchingCuts.Elements("ScaleScoreItem"))
                    {
                        // TagScore is optional: the element may be missing or blank, and either
                        // case yields null.
                        var nullableTagScoreElement = item.Elements("TagScore").FirstOrDefault();
                        // RawScore and ScaleScore are required. A missing element makes
                        // FirstOrDefault return null, and reading Value then throws; non-numeric
                        // text throws a FormatException. Invariant culture means "12.5" parses as
                        // twelve and a half on any machine locale. A TagScore of "3" gives 3,
                        // while "" or whitespace gives null.
                        var scaleScoreItem = new ScaleScoreItem
                                                 {
                                                     RawScore =
                                                         Convert.ToDecimal(
                                                     item.Elements("RawScore").FirstOrDefault().Value, System.Globalization.CultureInfo.InvariantCulture),
                                                     ScaleScore = Convert.ToDecimal(item.Elements("ScaleScore").FirstOrDefault().Value, System.Globalization.CultureInfo.InvariantCulture),
                                                     TagScore = nullableTagScoreElement == null || string.IsNullOrWhiteSpace(nullableTagScoreElement.Value) ? (decimal?)null : Convert.ToDecimal(nullableTagScoreElement.Value, System.Globalization.CultureInfo.InvariantCulture)
                                                 };
                        scaleScore.ScaleScoreItems.Add(scaleScoreItem);
                    }

                    // StandardScaling is passed as the fallback, for use when the scaleScoreType
                    // attribute is absent.
                    scaleScore.ScaleScoreType = branchingCuts.GetAttributeValue("scaleScoreType", ScaleScoreType.StandardScaling);

                    return scaleScore;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the learning outcome data.
        /// </summary>
        /// <param name="myMarkedStructureXml">My marked structure xml.</param>
        /// <returns>Learning Outcome marking data.</returns>
        private LearningOutcome GetLearningOutcome(XDocument myMarkedStructureXml)
        {
            // Built up front but returned only when a LearningOutcomeThreshold element exists;
            // otherwise the method returns null.
            var learningOutcome = new LearningOutcome();
            var extendedXmlElement = myMarkedStructureXml.Elements(ExamStructureXmlNames.Elements.ExtendedXml).FirstOrDefault();

            if (extendedXmlElement != null)
            {
                var learningOutcomeThresholdElement = extendedXmlElement.Elements("LearningOutcomeThreshold").FirstOrDefault();

                if (learningOutcomeThresholdElement != null)
                {
                    // Once the threshold element is present, this child must also exist and hold
                    // an integer, or the call throws. Convert.ToInt32 here uses the current
                    // culture.
                    learningOutcome.LOThreshold = Convert.ToInt32(learningOutcomeThresholdElement.Elements("LearningOutcomeCountThreshold").FirstOrDefault().Value);

                    var boundaryList = new List<LearningOutcomeBoundary>();

                    // The boundaries container is optional. Without it the list stays empty rather
                    // than null.
                    var boundariesElement = learningOutcomeThresholdElement.Elements("LearningOutcomeThresholdBoundaries").FirstOrDefault();
                    
                    if (boundariesElement != null)
                    {
                        // Every attribute read below is required. A missing one makes Attribute
                        // return null, and reading Value then throws.
                        foreach (var boundaryElement in boundariesElement.Elements("LearningOutcomeThresholdBoundary"))
                        {
                            // create the boundary object
                            var boundary = new LearningOutcomeBoundary();

                            // get the attributes
                            boundary.LOName = Convert.ToString(boundaryElement.Attribute("LearningOutcomeName").Value);
                            boundary.Value = Convert.ToInt32(boundaryElement.Attribute("LearningOutcomeBoundary").Value);
                            boundary.Id = Convert.ToInt32(boundaryElement.Attribute("LearningOutcomeID").Value);
                            // Only the exact text "Y" counts as default. For example, "y" or "Yes"
                            // gives false.
                            boundary.Default = Convert.ToBoolean(boundaryElement.Attribute("IsDefault").Value == "Y");

                            // add the boundary to the list
                            boundaryList.Add(boundary);
                        }
                    }

                    // When a threshold element exists, the boundary list is always non-null,
                    // though it may be empty.
                    learningOutcome.LearningOutcomeBoundaries = boundaryList;

                    return learningOutcome;
                }
            }

            // No ExtendedXml or no threshold element gives null, which GetMarkingSpecification
            // passes on unchanged as LearningOutcome.
            return null;
        }

        /// <summary>
        /// GetIrtSettings
        /// </summary>
        /// <param name="myMarkedStructureXml">My marked structure xml.</param>
        /// <returns>Gets the IRT Setting from the assessment details attributes</returns>
        private IrtSettings GetIrtSettings(XDocument myMarkedStructureXml)
        {
            //Task DB-59075
            var irtSettings = IrtSettings.Default;

            // Starts from IrtSettings.Default; Max and Min are replaced only when the XML supplies
            // both of them.
            var extendedXmlElement = myMarkedStructureXml.Elements(ExamStructureXmlNames.Elements.ExtendedXml).FirstOrDefault();
            if (extendedXmlElement != null)
            {
                var strightMarkingFlagElement = extendedXmlElement.Elements(ExamStructureXmlNames.Elements.AssessmentDetails).FirstOrDefault();
                if (strightMarkingFlagElement != null)
                {
                    // Both attributes must be present before either is applied. If only Max="80"
                    // appears, Max and Min both keep their default values.
                    if (strightMarkingFlagElement.Attribute("Max") != null && strightMarkingFlagElement.Attribute("Min") != null)
                    {
                        // Invariant culture, so decimal points are read the same on every machine
                        // locale; non-numeric text throws.
                        irtSettings.Max = Convert.ToDecimal(
                            strightMarkingFlagElement.Attribute("Max").Value,
                            System.Globalization.CultureInfo.InvariantCulture);
                        irtSettings.Min = Convert.ToDecimal(
                            strightMarkingFlagElement.Attribute("Min").Value,
                            System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
            }

            // The defaults come back whenever ExtendedXml, AssessmentDetails or either attribute
            // is missing.
            return irtSettings;
        }

        #endregion Private Methods
    }
}
