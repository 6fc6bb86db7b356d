/*
 * Reads grade boundary sets out of result or structure XML and parses them into IGradeBoundaries.
 * The first gradeBoundaryData element found anywhere in the previous result is used, otherwise the
 * one in the structure XML, and it is cached after the first lookup. Within it, the original set
 * is the first gradeBoundaries element whose adjustedGradeBoundaries attribute is "0", and the
 * adjusted set is the last one marked "1".
 */
namespace Surpass.BusinessLogic.Marking.ExamMarking.Providers
{
    using System.Linq;
    using System.Xml.Linq;
    using Surpass.BusinessLogic.Marking.Exceptions;
    using Surpass.BusinessLogic.Marking.ExamMarking.Grading.Parsers;
    using Surpass.Common.Model.Exams.Grading.Interfaces;

    internal class GradeBoundaryProvider
    {
        private static string GradeBoundaryRootName = "gradeBoundaryData";
        private static string GradeBoundariesNodeName = "gradeBoundaries";

        private static string AdjustedGradeBoundariesAttributeName = "adjustedGradeBoundaries";

        private static string NoGradeBoundaryInfoForExam = "No grade boundary information for exam instance.";

        private readonly XDocument _previousResultXml;
        private readonly XElement _structureXml;
        private XElement _gradeBoundaryRoot;

        public XElement StructureXml => _structureXml;
        /// <summary>
        /// The lookup runs on first access and throws MarkingGradeBoundaryException when neither
        /// document holds the root. Because of this, every public method can throw it, including
        /// HasOriginalGradeBoundaries.
        /// </summary>
        public XElement GradeBoundaryRoot => _gradeBoundaryRoot ?? (_gradeBoundaryRoot = GetGradeBoundaryRoot());

        public GradeBoundaryProvider(XDocument previousResultXml, XElement structureXml)
        {
            _previousResultXml = previousResultXml;
            _structureXml = structureXml;
        }

        /// <summary>
        /// With no previous result, boundaries come only from the structure XML.
        /// </summary>
        public GradeBoundaryProvider(XElement structureXml) : this(null, structureXml)
        {
        }

        #region Public methods
        public bool HasOriginalGradeBoundaries()
        {
            return GetOriginalGradeBoundariesElement() != null;
        }

        public IGradeBoundaries GetOriginalGradeBoundaries(bool throwExceptionIfEmpty = false)
        {
            var originalGradeBoundaries = GetOriginalGradeBoundariesElement();

            // Without the flag, a missing original set gives null instead of an exception.
            if (originalGradeBoundaries == null && throwExceptionIfEmpty)
            {
                throw new MarkingGradeBoundaryException(NoGradeBoundaryInfoForExam);
            }

            return GetGradeBoundaries(originalGradeBoundaries);
        }

        public IGradeBoundaries GetAdjustedGradeBoundaries()
        {
            // The last match wins, so the final adjusted set in document order is returned; with
            // no match, the result is null.
            var adjustedGradeBoundaries = GradeBoundaryRoot.Descendants(GradeBoundariesNodeName).LastOrDefault(x => x.Attribute(AdjustedGradeBoundariesAttributeName)?.Value == "1");

            return GetGradeBoundaries(adjustedGradeBoundaries);
        }
        #endregion

        #region XElements methods
        private XElement GetGradeBoundaryRoot()
        {
            var gradeBoundaryRoot = GetGradeBoundaryRoot(_previousResultXml) ?? GetGradeBoundaryRoot(_structureXml);

            if (gradeBoundaryRoot == null)
            {
                throw new MarkingGradeBoundaryException(NoGradeBoundaryInfoForExam);
            }

            return gradeBoundaryRoot;
        }

        private XElement GetGradeBoundaryRoot(XDocument xDoc)
        {
            return GetGradeBoundaryRoot(xDoc?.Root);
        }

        private XElement GetGradeBoundaryRoot(XElement xElement)
        {
            return xElement?.Descendants(GradeBoundaryRootName).FirstOrDefault();
        }

        private IGradeBoundaries GetGradeBoundaries(XElement gradeBoundariesXml)
        {
            // A missing element yields null rather than an empty set.
            if (gradeBoundariesXml == null)
            {
                return null;
            }

            var parser = new GradeBoundariesParser(new GradeBoundaryParser());
            return parser.ParseXElement(gradeBoundariesXml);
        }

        private XElement GetOriginalGradeBoundariesElement()
        {
            return GradeBoundaryRoot.Descendants(GradeBoundariesNodeName).FirstOrDefault(x => x.Attribute(AdjustedGradeBoundariesAttributeName)?.Value == "0");
        }
        #endregion
    }
}
