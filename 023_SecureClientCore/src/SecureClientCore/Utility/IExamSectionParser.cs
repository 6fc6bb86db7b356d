/*
 * Parses one section, chosen by id, out of a structure XDocument into an IExamSection.
 */
using System.Xml.Linq;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;

namespace SecureClientCore.Utility
{
    public interface IExamSectionParser
    {
        IExamSection Parse(int sectionId, XDocument structureXDocument);
    }
}
