/*
 * Builds the result XML for a marked exam by adding attributes to the root of a document parsed
 * from the initial XML, through chainable With methods, and hands it out with Release. When the
 * marking methodology is not FullMark, values stamped "original" come from the first assessment
 * element of the source result document, so the earlier result is kept beside the new one. Under
 * FullMark they mirror the new values. Methods that use Add throw if their attribute already
 * exists, so each is called at most once, while SetAttributeValue methods overwrite.
 */
namespace Surpass.BusinessLogic.Marking.ExamMarking.ResultBuilder
{
    using System.Linq;
    using System.Xml.Linq;
    using Surpass.Common.Model.Exams.Enums;

    internal class ResultDataDocBuilder : ICloseValueResultDataDocBuilder
    {
        private readonly MarkingSpecification _markingSpecification;
        private readonly EExamPassType _examPassType;
        private readonly XDocument _targetResultDataDoc;
        /// <summary>
        /// The earlier result read for original values. On the paths that read it, it must hold an
        /// assessment element, or First throws.
        /// </summary>
        private readonly XDocument _sourceResultDataDoc;

        public ResultDataDocBuilder(string initialiXml, MarkingSpecification markingSpecification, EExamPassType examPassType, XDocument sourceResultDataDoc)
        {
            _markingSpecification = markingSpecification;
            _examPassType = examPassType;
            _sourceResultDataDoc = sourceResultDataDoc;
            // Parse throws on malformed XML, and the parsed document needs a root for the With
            // methods.
            _targetResultDataDoc = XDocument.Parse(initialiXml);
        }

        /// <summary>
        /// Returns the live document rather than a copy, so later With calls still change it.
        /// </summary>
        public XDocument Release() => _targetResultDataDoc;

        public ResultDataDocBuilder WithScore(decimal totalExamMark, decimal userExamMark, decimal userExamPercentage, decimal? userExamTheta, bool showThetaOnExam)
        {
            // ToString uses the current culture, so the decimal separator depends on it.
            _targetResultDataDoc.Root.Add(new XAttribute("totalMark", totalExamMark.ToString()));
            _targetResultDataDoc.Root.Add(new XAttribute("userMark", userExamMark.ToString()));
            _targetResultDataDoc.Root.Add(new XAttribute("userPercentage", userExamPercentage.ToString()));

            // Theta is written when it is shown on the exam or when the pass type is ThetaScore; a
            // null theta becomes an empty attribute.
            if (showThetaOnExam || _examPassType == EExamPassType.ThetaScore)
            {
                _targetResultDataDoc.Root.Add(new XAttribute("userTheta", userExamTheta.HasValue ? userExamTheta.ToString() : string.Empty));
            }
            
            return this;
        }

        public ResultDataDocBuilder WithPassValue(int myUserExamPassValue)
        {
            _targetResultDataDoc.Root.Add(new XAttribute("passValue", myUserExamPassValue.ToString()));

            // Uses the same copy as WithUpdateOriginalPassValue: an existing originalPassValue is
            // kept, otherwise the old passValue becomes the original. Calling
            // WithOriginalPassValue afterwards on this path throws, since the attribute then
            // exists.
            if (_markingSpecification.MarkingMethodology != EExamMarkingMethodolgy.FullMark)
            {
                if (_sourceResultDataDoc.Descendants("assessment").First().Attribute("originalPassValue") != null)
                {
                    _targetResultDataDoc.Root.SetAttributeValue("originalPassValue", _sourceResultDataDoc.Descendants("assessment").First().Attribute("originalPassValue").Value);
                }
                else
                {
                    _targetResultDataDoc.Root.SetAttributeValue("originalPassValue", _sourceResultDataDoc.Descendants("assessment").First().Attribute("passValue").Value);
                }
            }
            
            return this;
        }

        public ResultDataDocBuilder WithOriginalPassValue(int myOriginalUserExamPassValue)
        {
            _targetResultDataDoc.Root.Add(new XAttribute("originalPassValue", myOriginalUserExamPassValue.ToString()));
            return this;
        }

        public ResultDataDocBuilder WithTotalTimeSpent(int myUserExamTotalTime)
        {
            _targetResultDataDoc.Root.Add(new XAttribute("totalTimeSpent", myUserExamTotalTime.ToString()));
            return this;
        }

        public ResultDataDocBuilder WithCloseBoundary(int closeBoundaryType, double closeBoundaryValue)
        {
            _targetResultDataDoc.Root.Add(new XAttribute("closeBoundaryType", closeBoundaryType.ToString()));
            _targetResultDataDoc.Root.Add(new XAttribute("closeBoundaryValue", closeBoundaryValue.ToString()));
            return this;
        }

        public ResultDataDocBuilder WithGrade(string grade)
        {
            _targetResultDataDoc.Root.Add(new XAttribute("grade", grade));

            // Outside FullMark, the source must carry originalGrade, or reading Value throws.
            // Under FullMark, the new grade is also the original grade.
            if (_markingSpecification.MarkingMethodology != EExamMarkingMethodolgy.FullMark)
            {
                var originalValue = _sourceResultDataDoc.Descendants("assessment").First().Attribute("originalGrade").Value;
                _targetResultDataDoc.Root.SetAttributeValue("originalGrade", originalValue);
            }
            else
            {
                _targetResultDataDoc.Root.Add(new XAttribute("originalGrade", grade));
            }

            return this;
        }

        public ResultDataDocBuilder WithScaleScore(decimal? examMark, decimal? scaleScore)
        {
            // Under Remarking, nothing is written unless the source already has a scaleScore, and
            // then its originalScaleScore must be present. A mark with no scale score writes
            // nothing, and no mark blanks scaleScore.
            if (_markingSpecification.MarkingMethodology == EExamMarkingMethodolgy.Remarking)
            {
                if (_sourceResultDataDoc.Descendants("assessment").First().Attribute("scaleScore") != null)
                {
                    var originalValue = _sourceResultDataDoc.Descendants("assessment").First().Attribute("originalScaleScore").Value;

                    if (examMark.HasValue)
                    {
                        if (scaleScore.HasValue)
                        {
                            // Formatted to four decimal places, so 12.5 gives "12.5000", using the
                            // current culture's separator.
                            var scaleScoreFormatted = string.Format("{0:0.0000}", scaleScore);
                            _targetResultDataDoc.Root.SetAttributeValue("scaleScore", scaleScoreFormatted);
                            _targetResultDataDoc.Root.SetAttributeValue("originalScaleScore", originalValue);
                        }
                    }
                    else
                    {
                        _targetResultDataDoc.Root.SetAttributeValue("scaleScore", string.Empty);
                        _targetResultDataDoc.Root.SetAttributeValue("originalScaleScore", originalValue);
                    }
                }
            }
            else
            {
                if (examMark.HasValue)
                {
                    if (scaleScore.HasValue)
                    {
                        var scaleScoreFormatted = string.Format("{0:0.0000}", scaleScore);
                        _targetResultDataDoc.Root.SetAttributeValue("scaleScore", scaleScoreFormatted);

                        // ReScoring keeps an original already in the source; otherwise the new
                        // value becomes the original too.
                        if (_markingSpecification.MarkingMethodology == EExamMarkingMethodolgy.ReScoring && _sourceResultDataDoc.Descendants("assessment").First().Attribute("originalScaleScore") != null)
                        {
                            var originalValue = _sourceResultDataDoc.Descendants("assessment").First().Attribute("originalScaleScore").Value;
                            _targetResultDataDoc.Root.SetAttributeValue("originalScaleScore", originalValue);
                        }
                        else
                        {
                            _targetResultDataDoc.Root.SetAttributeValue("originalScaleScore", scaleScoreFormatted);
                        }
                    }
                }
                else
                {
                    // With no mark, the scale score is blanked, and the original is kept or
                    // blanked by the same ReScoring rule.
                    _targetResultDataDoc.Root.SetAttributeValue("scaleScore", string.Empty);

                    if (_markingSpecification.MarkingMethodology == EExamMarkingMethodolgy.ReScoring && _sourceResultDataDoc.Descendants("assessment").First().Attribute("originalScaleScore") != null)
                    {
                        var originalValue = _sourceResultDataDoc.Descendants("assessment").First().Attribute("originalScaleScore").Value;
                        _targetResultDataDoc.Root.SetAttributeValue("originalScaleScore", originalValue);
                    }
                    else
                    {
                        _targetResultDataDoc.Root.SetAttributeValue("originalScaleScore", string.Empty);
                    }
                }
            }
            
            return this;
        }

        public ResultDataDocBuilder WithAdjustedGrade(string adjustedGrade)
        {
            // Searches the target document, not the source, so the initial XML must already hold a
            // gradeBoundaries element marked adjusted "1"; Last throws without one.
            var gradeBoundaries = _targetResultDataDoc.Descendants("gradeBoundaries");
            var adjustedGradeBoundary = gradeBoundaries.Where(boundary => boundary.Attribute("adjustedGradeBoundaries") != null && boundary.Attribute("adjustedGradeBoundaries").Value == "1");
            var lastAdjustedGradeBoundary = adjustedGradeBoundary.Last();

            if (lastAdjustedGradeBoundary.Attribute("awardedGrade") == null)
            {
                lastAdjustedGradeBoundary.Add(new XAttribute("awardedGrade", adjustedGrade));
            }
            else
            {
                lastAdjustedGradeBoundary.Attribute("awardedGrade").Value = adjustedGrade;
            }

            // Needs a grade attribute on the root, so WithGrade must run first. The originalGrade
            // attribute is left as it was.
            _targetResultDataDoc.Root.Attribute("grade").Value = adjustedGrade;
            return this;
        }

        public ResultDataDocBuilder WithUpdateOriginalPassValue()
        {
            // Under FullMark, the source document is not read at all.
            if (_markingSpecification.MarkingMethodology == EExamMarkingMethodolgy.FullMark)
            {
                return this;
            }

            var oldXmlExamResult = _sourceResultDataDoc.Descendants("assessment").First();

            // Prefers an original already recorded, so an original carried in the source survives
            // another marking. Otherwise the old passValue becomes the original, and it must
            // exist.
            if (oldXmlExamResult.Attribute("originalPassValue") != null)
            {
                _targetResultDataDoc.Root.SetAttributeValue("originalPassValue", oldXmlExamResult.Attribute("originalPassValue").Value);
            }
            else
            {
                _targetResultDataDoc.Root.SetAttributeValue("originalPassValue", oldXmlExamResult.Attribute("passValue").Value);
            }
            
            return this;
        }
        
        public ResultDataDocBuilder WithOriginalCloseValueAsTrue()
        {
            // Overwrites any value copied earlier by WithUpdateOriginalCloseValue.
            _targetResultDataDoc.Root.SetAttributeValue("originalCloseValue", "1");
            return this;
        }

        public ResultDataDocBuilder WithCloseValueAsTrue()
        {
            // Writes "1" and overwrites; nothing in this class writes a false close value.
            _targetResultDataDoc.Root.SetAttributeValue("closeValue", "1");
            return this;
        }

        public ResultDataDocBuilder WithUpdateOriginalCloseValue()
        {
            // Reads the source whatever the methodology, preferring originalCloseValue, then
            // closeValue. With neither present, no original close value is written.
            var oldXmlExamResult = _sourceResultDataDoc.Descendants("assessment").First();

            if (oldXmlExamResult.Attribute("originalCloseValue") != null)
            {
                _targetResultDataDoc.Root.SetAttributeValue("originalCloseValue", oldXmlExamResult.Attribute("originalCloseValue").Value);
            }
            else if (oldXmlExamResult.Attribute("closeValue") != null)
            {
                _targetResultDataDoc.Root.SetAttributeValue("originalCloseValue", oldXmlExamResult.Attribute("closeValue").Value);
            }
            
            return this;
        }
    }
}
