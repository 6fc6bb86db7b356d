/*
 * Builds and queries an in-memory model of the current exam parsed from XML. SetExamStructure
 * replaces the Exam with its sections, groups and items. The lookups walk that tree section by
 * section and group by group, and return the first hit. File-attachment settings are parsed from a
 * separate XML into their own list, which exam reloads leave alone. AddDownload and RemoveDownload
 * bind download names to items through those lookups.
 */
using SecureClientCore.Enums;
using SecureClientCore.Utility.Items;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SecureClientCore.Model.ExamStructure
{
    public class ExamStructureStorage : IExamStructureStorage
    {
        public ExamStructureStorage()
        {
            CurrentExam = new Exam();

            FileAttachItems = new List<FileAttachItem>();
        }
        public Exam CurrentExam { get; private set; }

        public string LastFocusedItemId { get; set; }

        public List<FileAttachItem> FileAttachItems { get; private set; }

        /// <summary>
        /// Builds a new flat list on every read, in section then group order, so adding to or
        /// removing from the returned list does not change the exam.
        /// </summary>
        public List<BaseItem> Items
        {
            get
            {
                List<BaseItem> res = new List<BaseItem>();

                foreach (Section section in CurrentExam.Sections)
                {
                    foreach (Group group in section.Groups)
                    {
                        res.AddRange(group.Items.Values);
                    }
                }

                return res;
            }

        }

        public void SetExamStructure(string examStructure)
        {
            // Discards the previous exam first, so a second call replaces the structure rather
            // than merging it, and download bindings on the old items are lost.
            CurrentExam = new Exam();

            // Only the first exam element is read, and First throws if the document has none.
            foreach (XElement section in XDocument.Parse(examStructure).Descendants("exam").First().Descendants("section"))
            {
                var newSection = new Section();
                newSection.Id = (string)section.Attribute("id");
                newSection.Name = (string)section.Attribute("name");
                foreach (XElement item in section.Descendants("item"))
                {
                    BaseItem newItem = new BaseItem
                    {
                        ItemId = (string)item.Attribute("id")
                    };
                    // Enum.TryParse also accepts numeric strings; when the attribute is missing or
                    // unknown, IsKnownPageType and ComponentType keep whatever BaseItem sets by
                    // default.
                    if (Enum.TryParse((string)item.Attribute("componentType"), out ComponentType componentType))
                    {
                        newItem.IsKnownPageType = true;
                        newItem.ComponentType = componentType;
                    }
                    newItem.Type = Enum.TryParse((string)item.Attribute("type"), out ItemType itemType) ? itemType : default(ItemType);
                    string groupId = (string)item.Attribute("groupId");
                    string groupName = (string)item.Attribute("group");
                    // Items share a group when the groupId matches and the names match, with
                    // missing and empty names counted as equal: group="" and no group attribute
                    // both join the same group for groupId g1.
                    Group group = newSection.Groups.FirstOrDefault(a => a.Id == groupId && ((a.Name == groupName) || (string.IsNullOrEmpty(groupName) && string.IsNullOrEmpty(a.Name))));
                    if (group == null)
                    {
                        group = new Group { Id = groupId, Name = groupName };
                        newSection.Groups.Add(group);
                    }
                    group.Items.Add(newItem.ItemId, newItem);
                }

                CurrentExam.Sections.Add(newSection);
            }
        }

        public void SetFileAttachItems(string fileAttachItemsXml)
        {
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml(fileAttachItemsXml);
            // New entries are appended to FileAttachItems, and entries from earlier calls stay.
            foreach (System.Xml.XmlElement itemNode in doc.SelectNodes("//FileAttachItems/FileAttachItem"))
            {
                var fileAttachItem = new FileAttachItem();
                fileAttachItem.Id = itemNode.GetAttribute("id");
                // int.Parse throws FormatException when version is missing, because GetAttribute
                // then returns an empty string.
                fileAttachItem.Version = int.Parse(itemNode.GetAttribute("version"));
                // The comparison ignores case, so True or TRUE counts as manual; a missing
                // attribute gives an empty string and so false.
                fileAttachItem.IsManualMode = itemNode.GetAttribute("isManualMode").ToLower() == "true";
                fileAttachItem.Files = new List<FileAttachItemFile>();
                foreach (System.Xml.XmlElement fileNode in itemNode.SelectNodes("Files/File"))
                {
                    var fileAttachItemFile = new FileAttachItemFile();
                    fileAttachItemFile.Name = fileNode.GetAttribute("name");
                    fileAttachItemFile.InternalName = fileNode.GetAttribute("internalName");
                    fileAttachItem.Files.Add(fileAttachItemFile);
                }
                this.FileAttachItems.Add(fileAttachItem);
            }
        }

        public bool IsManualFileAttachItem(string itemId)
        {
            // Returns true if any entry with this id is manual, even when other entries share the
            // id.
            return FileAttachItems.Any(a => a.Id == itemId && a.IsManualMode);
        }

        public BaseItem FindItemById(string itemId)
        {
            foreach (Section section in CurrentExam.Sections)
            {
                foreach (Group group in section.Groups)
                {
                    // Returns the item from the first group, in section order, that holds the id,
                    // or null when no group does.
                    if (group.Items.ContainsKey(itemId))
                    {
                        return group.Items[itemId];
                    }
                }
            }
            return null;
        }

        public BaseItem FindItemByDownload(string download)
        {
            foreach (Section section in CurrentExam.Sections)
            {
                foreach (Group group in section.Groups)
                {
                    BaseItem res = group.Items.Values.FirstOrDefault(a => a.BindedDownloadOperations.Contains(download));
                    if (res != null)
                    {
                        return res;
                    }
                }
            }
            return null;
        }

        public void RemoveDownload(string download)
        {
            var item = FindItemByDownload(download);
            // Removes the name only from the first item that holds it; unknown names are ignored.
            item?.BindedDownloadOperations.Remove(download);
        }

        public void AddDownload(string itemId, string download)
        {
            var item = FindItemById(itemId);
            // An unknown item id is ignored and nothing is recorded.
            item?.BindedDownloadOperations.Add(download);
        }
    }
}
