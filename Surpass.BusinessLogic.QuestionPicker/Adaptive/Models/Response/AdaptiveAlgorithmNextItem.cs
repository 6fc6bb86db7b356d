/*
 * Describes one item chosen by the engine: its id, version, name, marking, question and item
 * types, total mark and language. buildResponse copies each field into a NextItem, with Id
 * becoming ItemId.
 */
namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Response
{
    using System.Runtime.Serialization;

    [DataContract(Name = "Nextitem")]
    internal class AdaptiveAlgorithmNextItem
    {       
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "version")]
        public int Version { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "markingtype")]
        public int MarkingType { get; set; }

        [DataMember(Name = "questiontype")]
        public int QuestionType { get; set; }

        [DataMember(Name = "itemtype")]
        public int ItemType { get; set; }

        [DataMember(Name = "totalmark")]
        public int TotalMark { get; set; }

        [DataMember(Name = "language")]
        public string Language { get; set; }
    }
}
