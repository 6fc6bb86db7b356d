using System.Runtime.Serialization;

namespace Surpass.BusinessLogic.QuestionPicker.Adaptive.Models.Response
{
    /// <summary>
    /// An item selected by the external adaptive algorithm
    /// </summary>
    [DataContract(Name = "Nextitem")]
    internal class AdaptiveAlgorithmNextItem
    {
        /// <summary>
        /// The item id
        /// </summary>
        [DataMember(Name = "id")]
        public string Id { get; set; }

        /// <summary>
        /// The item version
        /// </summary>
        [DataMember(Name = "version")]
        public int Version { get; set; }

        /// <summary>
        /// The item name
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// The item marking type
        /// </summary>
        [DataMember(Name = "markingtype")]
        public int MarkingType { get; set; }

        /// <summary>
        /// The item question type
        /// </summary>
        [DataMember(Name = "questiontype")]
        public int QuestionType { get; set; }

        /// <summary>
        /// The item type
        /// </summary>
        [DataMember(Name = "itemtype")]
        public int ItemType { get; set; }

        /// <summary>
        /// The total mark of the item
        /// </summary>
        [DataMember(Name = "totalmark")]
        public int TotalMark { get; set; }

        /// <summary>
        /// The item language
        /// </summary>
        [DataMember(Name = "language")]
        public string Language { get; set; }
    }
}
