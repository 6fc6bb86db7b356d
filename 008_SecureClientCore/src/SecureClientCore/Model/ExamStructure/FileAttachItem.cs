/*
 * Describes an item that accepts file attachments: its version, its manual-mode flag and its
 * attached files, each with a display name and an internal name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SecureClientCore.Model.ExamStructure
{
    public class FileAttachItemFile
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("internalName")]
        public string InternalName { get; set; }
    }

    public class FileAttachItem
    {
        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlAttribute("version")]
        public int Version { get; set; }

        [XmlAttribute("isManualMode")]
        public bool IsManualMode { get; set; }

        /// <summary>
        /// ExamStructureStorage.SetFileAttachItems fills these objects by hand, so these attribute
        /// names matter only to XmlSerializer.
        /// </summary>
        [XmlArray("files")]
        [XmlArrayItem("file")]
        public List<FileAttachItemFile> Files { get; set; }
    }
}
