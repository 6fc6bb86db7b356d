/*
 * Turns an assessmentDetails XML document into an ordered list of CSection objects and works out
 * which sections are still ahead of the current one. ReadXml fills Sections and CurrentSectionId.
 * GetRemainingSections then walks Sections in order, using FilterSomeSections to find the current
 * section and collecting every section from there on. NumberOfRemainingSections is set only by
 * GetRemainingSections, so read it after that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Surpass.Common.Utility.Xml.XmlSeralisation;
using SecureClientCore.Utility;

namespace SecureClientCore.TimeExtension
{
    [XmlRoot("assessmentDetails")]
    public class CAssessment : IXmlSerializable
    {
        public List<CSection> Sections { get; set; }
        public int CurrentSectionId { get; private set; }
        public int NumberOfRemainingSections { get; private set; }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // The element is reparsed so the LINQ to XML queries below can search its descendants,
            // and ReadOuterXml also moves the reader past it.
            XDocument assessmentDoc = XDocument.Parse(reader.ReadOuterXml());
            XElement assessmentElement = assessmentDoc.Descendants("assessmentDetails").FirstOrDefault();
            // A missing currentSectionId gives 0, which FilterSomeSections treats as matching
            // every section.
            CurrentSectionId = assessmentElement.GetAttributeValue<int>("currentSectionId", 0);
            Sections = new List<CSection>();
            List<XElement> selectionSelectors = assessmentDoc.Descendants("sectionSelectors").ToList();

            // Elements that have an id are grouped under one wrapper section built from the
            // sectionSelector element with the same id, so two elements with id 5 give one wrapper
            // holding two children. Elements without an id become top-level sections, in document
            // order.
            assessmentDoc.Descendants("selectionSelector").ToList().ForEach(delegate (XElement s)
            {
                if (s.Attribute("id") != null)
                {
                    int sectionSelectorId = int.Parse(s.Attribute("id").Value);
                    CSection existingSection = (from section in Sections
                                                where section.Id == sectionSelectorId
                                                select section).FirstOrDefault();
                    XElement selectorElement = (from sectionSelector in selectionSelectors.Descendants("sectionSelector")
                                                where sectionSelector.Attribute("id").Value == sectionSelectorId.ToString()
                                                select sectionSelector).FirstOrDefault();

                    // A later element whose id matches a section already in the list is added as
                    // another child instead of creating a second wrapper.
                    if (existingSection != null)
                    {
                        CSection childSection = XmlSerialisation.Deserialize<CSection>(s.ToString());
                        existingSection.Sections.Add(childSection);
                        return;
                    }

                    CSection selectorSection = new CSection();
                    selectorSection.SetSectionSelector(selectorElement);
                    CSection firstChildSection = XmlSerialisation.Deserialize<CSection>(s.ToString());
                    selectorSection.Sections.Add(firstChildSection);
                    Sections.Add(selectorSection);
                    return;
                }

                CSection cSection = XmlSerialisation.Deserialize<CSection>(s.ToString());
                Sections.Add(cSection);
            });
        }

        public List<CSection> GetRemainingSections()
        {
            bool foundCurrentSection = false;
            List<CSection> remainingSections = new List<CSection>();
            // Reset here so that repeated calls do not add to the previous count.
            NumberOfRemainingSections = 0;

            Sections.ForEach(delegate (CSection section)
            {
                // Once the current section is found, every later section is included. With
                // sections 1, 2 and 3 and CurrentSectionId 2, only sections 2 and 3 contribute.
                // With no match the list is empty and the count stays 0.
                if (!foundCurrentSection)
                {
                    foundCurrentSection = FilterSomeSections(section);
                }

                if (foundCurrentSection)
                {
                    remainingSections.AddRange(section.RemainingSections(CurrentSectionId));
                    NumberOfRemainingSections += section.RemainingSectionCount;
                }
            });

            return remainingSections;
        }

        private bool FilterSomeSections(CSection section)
        {
            bool foundCurrentSectionInPath = false;

            if (CurrentSectionId == 0)
            {
                return true;
            }

            if (section.Id == CurrentSectionId)
            {
                return true;
            }

            // A selector matches when one of its optional children is the current section.
            if (section.IsSectionSelector)
            {
                section.Sections.ForEach(delegate (CSection s2)
                {
                    if (s2.IsOptionalSection && s2.Id == CurrentSectionId)
                    {
                        foundCurrentSectionInPath = true;
                    }
                });
            }

            return foundCurrentSectionInPath;
        }

        public void WriteXml(XmlWriter writer)
        {
            // Only reading is supported, so serialising this type throws.
            throw new NotSupportedException();
        }
    }
}
