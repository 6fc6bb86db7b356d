using SecureClientCore.Utility;
using Surpass.Common.Utility.Xml.XmlSeralisation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SecureClientCore.TimeExtension
{
    [XmlRoot("assessmentDetails")]
    public class CAssessment : IXmlSerializable
    {
        public List<CSection> Sections { get; set; }
        public int CurrentSectionId { get; private set; }
        public int NumberOfRemainingSections { get; private set; }




        //Will only deserialise required fields
        public XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        public void ReadXml(XmlReader reader)
        {
            Sections = new List<CSection>();

            // ReadOuterXml moves the reader past this element, so the caller's reader ends after
            // it.
            XDocument assessment = XDocument.Parse(reader.ReadOuterXml());

            XElement assessmentDetails = assessment.Descendants("assessmentDetails").FirstOrDefault();

            // A missing attribute gives 0, which means no current section, so every section counts
            // as remaining.
            CurrentSectionId = assessmentDetails.GetAttributeValue("currentSection", 0);

            //find and set any selectors to read in from the section.

            var selectionSelectors = assessment.Descendants("sectionSelector").ToList();

            // Sections keep document order, and GetRemainingSections relies on that order to find
            // the current section.
            assessment.Descendants("section").ToList().ForEach(s =>
            {
                //a section that doesn't belong to a section selector is added as it is.
                if (s.Attribute("sectionSelectorId") == null)
                {
                    Sections.Add(XmlSerialisation.Deserialize<CSection>(s.ToString()));
                    return;
                }

                // int.Parse throws on a missing number or a non-numeric value, which aborts the
                // whole read.
                var sectionSelectorId = int.Parse(s.Attribute("sectionSelectorId").Value);

                // Sections that share a selector id are grouped under one wrapper, as long as an
                // earlier entry's Id equals that id. Otherwise a new wrapper is created.
                CSection section = Sections.Where(x => x.Id == sectionSelectorId).FirstOrDefault();

                // The selector id is parsed and formatted again before comparing, so an attribute
                // of "07" becomes 7 and matches only a selector written as "7". If no selector
                // matches, null is passed on.
                var selectorSection = selectionSelectors.Where(x => x.Attribute("sectionSelectorId").Value == sectionSelectorId.ToString()).FirstOrDefault();

                //check if the section already exists

                if (section == null)
                {
                    CSection tempSection = new CSection();

                    tempSection.SetSectionSelector(selectorSection);

                    var deserialisedSection = XmlSerialisation.Deserialize<CSection>(s.ToString());

                    tempSection.Sections.Add(deserialisedSection);

                    Sections.Add(tempSection);

                }
                else
                {
                    var deserialisedSection = XmlSerialisation.Deserialize<CSection>(s.ToString());

                    section.Sections.Add(deserialisedSection);
                }

            });


        }

        /// <summary>
        /// A means of returning a ordered list of remaining sections, starting from the current section
        /// </summary>
        public List<CSection> GetRemainingSections()
        {
            // The count is reset because the loop below adds to it on every call.
            NumberOfRemainingSections = 0;

            List<CSection> remainingSections = new List<CSection>();

            bool foundCurrentSection = false;

            Sections.ForEach(section => {

                //until the current section has been found, check whether this is it.
                if (!foundCurrentSection)
                {
                    // Once found, this stays true, so only sections before the current one are
                    // skipped.
                    foundCurrentSection = checkIfCurrentSectionStatus(section);
                }

                //the current section and every section after it are remaining.
                if (foundCurrentSection)
                {
                    remainingSections.AddRange(section.RemainingSections(CurrentSectionId));

                    NumberOfRemainingSections += section.RemainingSectionCount;
                }

            });

            return remainingSections;
        }

        /// <summary>
        /// Checks whether the section, or an optional section directly beneath a section selector, is the current section.
        /// When there is no current section, every section counts as current.
        /// </summary>
        private bool checkIfCurrentSectionStatus(CSection s)
        {
            bool foundCurrentSection = false;

            if (CurrentSectionId == 0)
            {
                return true;
            }

            //Is it one of the parents?
            if (s.IsSectionSelector && s.Id == CurrentSectionId)
            {
                foundCurrentSection = true;
                return foundCurrentSection;
            }
            else if (!s.IsSectionSelector && s.Id == CurrentSectionId)
            {//it will never be a selectorsection at this point.
                foundCurrentSection = true;
                return foundCurrentSection;
            }

            //check the optional sections beneath a section selector.
            if (s.IsSectionSelector)
            {
                // Only optional children can match. A non-optional child with the current id does
                // not mark its selector as current.
                s.Sections.ForEach(ss =>
                {
                    if (ss.IsOptionalSection && ss.Id == CurrentSectionId)
                    {
                        foundCurrentSection = true;
                    }
                });
            }

            return foundCurrentSection;
        }


        public void WriteXml(XmlWriter writer)
        {
            throw new NotImplementedException();
        }
    }
}
