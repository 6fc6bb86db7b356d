/*
 * Declares how test scoring is produced from structure XML under a scoring specification.
 */
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.ExamMarking.Scoring.Models;

namespace Surpass.BusinessLogic.Marking.ExamMarking.Scoring.Interfaces
{
    public interface ITestScoringService
    {
        TestScoring GetTestScoring(XElement structureXml, TestScoringSpecification specification);        
    }
}
