using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SecureClientCore.TimeExtension
{
#pragma warning disable 1591

    [XmlRoot("section")]
    public class CSection : IXmlSerializable
    {
        public int Id { get; set; }
        public double Duration { get; set; }
        public bool IsSectionSelector { get; set; }
        public bool IsOptionalSection { get; set; }
        public int RequiredSections { get; set; }
        public bool Selected { get; set; }
        public List<CSection> Sections { get; set; }

        private List<CSection> m_remainingSections;

        /// <summary>
        /// The remaining number of sections to be delivered
        /// </summary>
        public int RemainingSectionCount { get; private set; }

        public XmlSchema GetSchema() { return null; }

        public void ReadXml(XmlReader reader)
        {
            // A missing id attribute makes int.Parse throw rather than default to zero.
            var id = int.Parse(reader.GetAttribute("id"));
            // Invariant culture keeps "1.5" parsing the same whatever the machine locale.
            var duration = double.Parse(reader.GetAttribute("duration"), System.Globalization.CultureInfo.InvariantCulture);
            // Any presence of the attribute marks the section optional, even isOptional="false".
            var isOptional = reader.GetAttribute("isOptional") != null;
            // Only the exact lowercase string "true" selects; "True" or "1" leave it unselected.
            var isSelected = reader.GetAttribute("selected") == "true";

            SetValues(id, duration, isOptional, isSelected);
        }

        public void SetSectionSelector(XElement sectionSelector)
        {
            // Only the id attribute marks a selector; without it Sections is left as it was.
            IsSectionSelector = sectionSelector.Attribute("id") != null;
            if (!IsSectionSelector) return;
            Sections = new List<CSection>();
            Id = int.Parse(sectionSelector.Attribute("id").Value);
            RequiredSections = int.Parse(sectionSelector.Attribute("requiredSections").Value);
        }

        /// <summary>
        /// Determines the remaining sections in a section selector *not* to be delivered based on the current selected section
        /// and the number of required sections.
        /// </summary>
        /// <param name="currentSectionId">The selected section id</param>
        /// <returns>The remaining section to be delivered</returns>
        public List<CSection> RemainingSections(int currentSectionId)
        {
            m_remainingSections = new List<CSection>();

            if (IsSectionSelector && Id == currentSectionId)
            {
                return RemainingSectionsWhenSectionIsSelected();
            }

            // We have not yet determined the route through the section so we need to go through the nested 
            // sections to determine a route ending on the current test section
            if (IsSectionSelector && Id != currentSectionId)
            {
                // The current section goes in first, then selected siblings; the second pass skips
                // it, so it is never listed twice.
                Sections.ForEach((section) =>
                {
                    if (section.Id == currentSectionId) m_remainingSections.Add(section);
                });

                Sections.ForEach((section) =>
                {
                    if (!section.Selected) return;
                    if (section.Id != currentSectionId) m_remainingSections.Add(section);
                });

                // Enough sections are already chosen, so the route ends here with only the current
                // section left.
                if (m_remainingSections.Count == RequiredSections)
                {
                    RemainingSectionCount = 1;
                    m_remainingSections.RemoveAll((section) => section.Id != currentSectionId);
                    return m_remainingSections;
                }

                // Special case where nested route ends on a section selector
                if (m_remainingSections.Count < RequiredSections)
                {
                    // With RequiredSections 3, the current section plus one selected sibling gives
                    // 3 - 2 + 1 = 2; an empty list gives 3.
                    RemainingSectionCount = m_remainingSections.Count == 0
                        ? RequiredSections
                        : RequiredSections - m_remainingSections.Count + 1;

                    Sections.ForEach((section) =>
                    {
                        var nestedSectionExists = m_remainingSections.Any((section1) => section1.Id == section.Id);

                        // Do not re-add section selector already chosen as that will change the required sections
                        if (!section.Selected && !nestedSectionExists) m_remainingSections.Add(section);

                        // Keeps dropping selected sections other than the current one, leaving the
                        // current section and the unselected siblings.
                        m_remainingSections.RemoveAll((section1) => section1.Selected && (section1.Id == currentSectionId) == false);
                    });

                    return m_remainingSections;
                }
            }

            // Final case, where the test section needs to be added to the list

            m_remainingSections.Add(this);
            RemainingSectionCount = 1;

            return m_remainingSections;
        }

        /// <summary>
        /// Determines the remaining sections in a section selector *not* to be delivered based on this as the selected section.
        /// </summary>
        /// <returns>The remaining section to be delivered.</returns>
        private List<CSection> RemainingSectionsWhenSectionIsSelected()
        {
            m_remainingSections = new List<CSection>();

            Sections.ForEach(section =>
            {
                if (section.Selected == false) m_remainingSections.Add(section);
            });

            // With RequiredSections 2 and one selected child, one more section remains; more
            // selections than required give a negative count.
            RemainingSectionCount = RequiredSections - Sections.Count(section => section.Selected);

            return m_remainingSections;
        }

        private void SetValues(int id, double duration, bool isOptional, bool isSelected)
        {
            Id = id;
            IsOptionalSection = isOptional;
            Duration = duration;
            Selected = isSelected;
        }

        /// <summary>
        /// This type is only read from XML, never written.
        /// </summary>
        public void WriteXml(XmlWriter writer) { throw new NotSupportedException(); }
    }
#pragma warning restore 1591
}
