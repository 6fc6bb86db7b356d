/*
 * Builds an in-memory exam tree of sections, groups and items from an exam-structure XML string,
 * and separately loads per-item file-attachment settings from another XML document.
 * SetExamStructure replaces CurrentExam wholesale, while SetFileAttachItems appends to
 * FileAttachItems without clearing it. Lookups walk sections, then groups, in insertion order.
 * Download strings are tied to items through each item's BindedDownloadOperations: they are added
 * by item id and removed by searching for the download itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SecureClientCore.Enums;
using SecureClientCore.Utility.Items;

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
        /// Builds a new flattened list on every get, so adding to or removing from it leaves the
        /// exam untouched.
        /// </summary>
        public List<BaseItem> Items
        {
            get
            {
                var items = new List<BaseItem>();
                foreach (var section in CurrentExam.Sections)
                    foreach (var group in section.Groups)
                        items.AddRange(group.Items.Values);
                return items;
            }
        }

        public void SetExamStructure(string examStructure)
        {
            // The old exam is dropped before parsing, so malformed XML leaves an empty exam, and a
            // later failure leaves a partial one.
            CurrentExam = new Exam();
            var xDoc = XDocument.Parse(examStructure);
            // First() throws if there is no Sections element; Descendants also picks up Section
            // elements nested at any depth.
            var xSections = xDoc.Descendants("Sections").First().Descendants("Section");
            foreach (var xSection in xSections)
            {
                var curSection = new Section
                {
                    Id = (string) xSection.Attribute("Id"),
                    Name = (string) xSection.Attribute("Name")
                };

                var xItems = xSection.Descendants("Item");
                foreach (var xItem in xItems)
                {
                    ComponentType componentType;

                    var item = new BaseItem
                    {
                        ItemId = (string) xItem.Attribute("Id")
                    };

                    // A missing or unrecognised ComponentType leaves IsKnownPageType and
                    // ComponentType at their defaults.
                    if (Enum.TryParse((string) xItem.Attribute("ComponentType"), out componentType))
                    {
                        item.IsKnownPageType = true;
                        item.ComponentType = componentType;
                    }

                    ItemType itemType;
                    // A missing or unrecognised Type falls back to ItemType.Regular.
                    item.Type = Enum.TryParse((string) xItem.Attribute("Type"), out itemType)
                        ? itemType
                        : ItemType.Regular;

                    var groupId = (string) xItem.Attribute("GroupId");
                    var groupName = (string) xItem.Attribute("GroupName");
                    // Groups are matched on both id and name: items with GroupId "g1" and names
                    // "A" and "B" land in two groups. Missing attributes read as null, and null
                    // equals null, so items lacking both share one group.
                    var group = curSection.Groups.FirstOrDefault(a => a.Id == groupId && a.Name == groupName);
                    if(group == null)
                        curSection.Groups.Add(group = new Group
                        {
                            Id = groupId,
                            Name = groupName
                        });
                    // Dictionary.Add throws if the same item id appears twice in one group. The
                    // same id in different groups is allowed, but FindItemById returns only the
                    // first.
                    group.Items.Add(item.ItemId, item);
                }

                CurrentExam.Sections.Add(curSection);
            }
        }

        public void SetFileAttachItems(string fileAttachItemsXml)
        {
            var xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.LoadXml(fileAttachItemsXml);

            // Only item elements directly under the assessment-file-manage-settings root are read.
            foreach (var node in xmlDoc.SelectNodes("/assessment-file-manage-settings/item"))
            {
                var itemNode = (System.Xml.XmlElement)node;

                var fileAttachItem = new FileAttachItem();
                fileAttachItem.Id = itemNode.GetAttribute("itemId");
                // GetAttribute returns an empty string for a missing attribute, so a missing or
                // non-numeric version makes int.Parse throw.
                fileAttachItem.Version = int.Parse(itemNode.GetAttribute("version"));
                // The comparison ignores case, so "TRUE" counts as manual; a missing attribute
                // gives false.
                fileAttachItem.IsManualMode = itemNode.GetAttribute("isManualMode").ToLower() == "true";
                fileAttachItem.Files = new List<FileAttachItemFile>();

                foreach (var file in itemNode.SelectNodes("files/file"))
                {
                    var fileNode = (System.Xml.XmlElement)file;
                    var fileAttachItemFile = new FileAttachItemFile();
                    fileAttachItemFile.Name = fileNode.GetAttribute("name");
                    fileAttachItemFile.InternalName = fileNode.GetAttribute("internalName");
                    fileAttachItem.Files.Add(fileAttachItemFile);
                }

                // Entries are appended, so loading the same XML twice duplicates every item.
                FileAttachItems.Add(fileAttachItem);
            }        
        }
     
        public bool IsManualFileAttachItem(string itemId)
        {
            // True if any entry for the id is manual, even when duplicate entries disagree.
            return FileAttachItems.Any(a => a.Id == itemId && a.IsManualMode);
        }

        public BaseItem FindItemById(string itemId)
        {
            foreach (var section in CurrentExam.Sections)
            {
                foreach (var group in section.Groups)
                {
                    // The first group, in section order, holding the id wins.
                    if (group.Items.ContainsKey(itemId))
                        return group.Items[itemId];
                }
            }

            return null;
        }

        public BaseItem FindItemByDownload(string download)
        {
            foreach (var section in CurrentExam.Sections)
                foreach (var group in section.Groups)
                {
                    // Returns the first item, in section and group order, whose bound downloads
                    // include this string.
                    var item = group.Items.Values.FirstOrDefault(a => a.BindedDownloadOperations.Contains(download));
                    if (item != null)
                        return item;
                }

            return null;
        }

        public void RemoveDownload(string download)
        {
            var item = FindItemByDownload(download);
            if (item != null)
                item.BindedDownloadOperations.Remove(download);
        }

        public void AddDownload(string itemId, string download)
        {
            var item = FindItemById(itemId);
            // An unknown item id is silently ignored.
            if (item != null)
                item.BindedDownloadOperations.Add(download);
        }
    }


    public class FileAttachItemFile
    {
        [System.Xml.Serialization.XmlAttribute("name")]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlAttribute("internalName")]
        public string InternalName { get; set; }
    }

    public class FileAttachItem
    {
        /// <summary>
        /// Maps to "id" under XmlSerializer, while SetFileAttachItems parses by hand and reads it
        /// from an "itemId" attribute.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("id")]
        public string Id { get; set; }

        [System.Xml.Serialization.XmlAttribute("version")]
        public int Version { get; set; }

        [System.Xml.Serialization.XmlAttribute("isManualMode")]
        public bool IsManualMode { get; set; }


        [System.Xml.Serialization.XmlArray("files"), System.Xml.Serialization.XmlArrayItem("file")]
        public List<FileAttachItemFile> Files { get; set; }
    }
}
