/*
 * Gives the original pass mark and pass type. It uses the grade boundary provider's original
 * boundaries when it has any, and otherwise the first passLevelValue or passLevelType element in
 * the structure XML that provider exposes.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Surpass.Common.Model.Exams.Enums;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Providers
{
    internal class OriginalThresholdProvider
    {
        private const string PassLevelValueName = "passLevelValue";
        private const string PassLevelTypeName = "passLevelType";

        private readonly GradeBoundaryProvider _examMarkerGradeBoundaryProvider;
        private XElement StructureXml => _examMarkerGradeBoundaryProvider.StructureXml;

        public OriginalThresholdProvider(GradeBoundaryProvider examMarkerGradeBoundaryProvider)
        {
            _examMarkerGradeBoundaryProvider = examMarkerGradeBoundaryProvider;
        }

        public decimal GetPassMark()
        {
            if (_examMarkerGradeBoundaryProvider.HasOriginalGradeBoundaries())
            {
                // With original boundaries, the pass mark is the boundary of the fail grade.
                return _examMarkerGradeBoundaryProvider.GetOriginalGradeBoundaries(false).FailGradeBoundary.Boundary;
            }

            // A value that does not parse as a decimal gives a pass mark of 0.
            decimal.TryParse(StructureXml.Descendants(PassLevelValueName).First().Value, out var passMark);

            return passMark;
        }

        public EExamPassType GetPassType()
        {
            // Enum.TryParse accepts either a member name or a numeric string. If parsing fails,
            // passType keeps the enum's default value.
            Enum.TryParse(_examMarkerGradeBoundaryProvider.HasOriginalGradeBoundaries()
                ? _examMarkerGradeBoundaryProvider.GetOriginalGradeBoundaries(false).PassLevelTypeAttribute
                : StructureXml.Descendants(PassLevelTypeName).First().Value, out EExamPassType passType);

            return passType;
        }
    }
}
