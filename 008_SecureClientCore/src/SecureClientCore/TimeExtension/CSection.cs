/*
 * Models a timed section read from XML attributes, which can also act as a selector that groups
 * child sections of which a set number are required. ReadXml fills a section's own fields, and
 * SetSectionSelector then turns it into a selector with an empty Sections list to be filled.
 * RemainingSections works out which sections are still to be taken for the section the user is
 * currently in, and as a side effect stores how many in RemainingSectionCount.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SecureClientCore.TimeExtension
{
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
        /// <summary>
        /// Set only inside RemainingSections, so it reflects the most recent call.
        /// </summary>
        public int RemainingSectionCount { get; private set; }
        private List<CSection> m_remainingSections;

        public XmlSchema GetSchema()
        {
            // Only reading is supported; schema and writing both throw.
            throw new NotSupportedException();
        }

        public void ReadXml(XmlReader reader)
        {
            var id = int.Parse(reader.GetAttribute("Id"));
            var duration = double.Parse(reader.GetAttribute("Duration"), CultureInfo.InvariantCulture);
            // Flags are true only for the exact text "1"; any other value or a missing attribute
            // gives false.
            var isOptionalSection = reader.GetAttribute("IsOptionalSection") == "1";
            var selected = reader.GetAttribute("Selected") == "1";
            setSectionAttributes(id, duration, isOptionalSection, selected);
        }

        public void SetSectionSelector(XElement sectionSelector)
        {
            // An element without an Id attribute leaves this a plain section and keeps Sections
            // untouched.
            IsSectionSelector = sectionSelector.Attribute("Id") != null;
            if (!IsSectionSelector) return;
            // Sections is replaced by an empty list and Id is overwritten, so children must be
            // added after this call.
            Sections = new List<CSection>();
            Id = int.Parse(sectionSelector.Attribute("Id").Value);
            RequiredSections = int.Parse(sectionSelector.Attribute("RequiredSections").Value);
        }

        public List<CSection> RemainingSections(int currentSectionId)
        {
            m_remainingSections = new List<CSection>();
            if (IsSectionSelector && (Id == currentSectionId))
                return remainingSectionOfSectionSelectorwhenInSectionSelector();
            if (IsSectionSelector && (Id != currentSectionId))
            {
                // The current section goes first so it heads the returned list, followed by
                // children already selected.
                Sections.ForEach(b =>
                {
                    if (b.Id == currentSectionId)
                    {
                        m_remainingSections.Add(b);
                    }
                });

                Sections.ForEach(b =>
                {
                    if (b.Selected && b.Id != currentSectionId)
                    {
                        m_remainingSections.Add(b);
                    }
                });

                // Example: RequiredSections 3, children A (selected), B, C and D, current B: the
                // list is [B, A], so the count is 1, C and D are appended, and A is removed,
                // giving [B, C, D].
                if (m_remainingSections.Count < RequiredSections)
                {

                    RemainingSectionCount = m_remainingSections.Count == 0 ? RequiredSections : RequiredSections - m_remainingSections.Count;

                    Sections.ForEach(b =>
                    {
                        var sectionAlreadyAdded = m_remainingSections.Any(c => c.Id == b.Id);
                        if (!sectionAlreadyAdded)
                        {
                            if (!b.Selected)
                                m_remainingSections.Add(b);
                        }
                    });

                    m_remainingSections.RemoveAll(x => x.Selected && x.Id != currentSectionId);


                    return m_remainingSections;
                }

                // Exactly enough chosen means only the current section is left. With more than
                // RequiredSections collected, neither branch returns and this selector is appended
                // after the collected children.
                if (m_remainingSections.Count == RequiredSections)
                {
                    RemainingSectionCount = 0;
                    m_remainingSections.RemoveAll(x => x.Id != currentSectionId);
                    return m_remainingSections;
                }
            }

            // A plain section, or a selector that falls through, reports itself with a count of
            // zero.
            m_remainingSections.Add(this);
            RemainingSectionCount = 0;
            return m_remainingSections;
        }

        private List<CSection> remainingSectionOfSectionSelectorwhenInSectionSelector()
        {
            m_remainingSections = new List<CSection>();
            Sections.ForEach(a =>
            {
                if (!a.Selected)
                    m_remainingSections.Add(a);
            });
            var completedSections = Sections.Count(a => a.Selected);
            // Required 2 with 1 selected child leaves 1, while every unselected child is still
            // returned.
            RemainingSectionCount = RequiredSections - completedSections;
            return m_remainingSections;
        }

        private void setSectionAttributes(int id, double duration, bool isOptionalSection, bool selected)
        {
            Id = id;
            Duration = duration;
            IsOptionalSection = isOptionalSection;
            Selected = selected;
        }

        public void WriteXml(XmlWriter writer)
        {
            throw new NotSupportedException();
        }
    }
}
