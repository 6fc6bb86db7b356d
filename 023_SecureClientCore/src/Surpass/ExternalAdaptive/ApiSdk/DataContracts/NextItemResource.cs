/*
 * Wire record of one item under the contract name nextitem: ID, name, version, language, integer
 * type codes and total mark. The DataMember names fix the lowercase keys, and both
 * DataContractSerializer and Json.NET honor those names.
 */
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts
{
    [DataContract(Name = "nextitem", Namespace = "")]
    public class NextItemResource
    {
        [DataMember(Name = "id")]
        public string ID { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "itemtype")]
        public int ItemType { get; set; }

        [DataMember(Name = "markingtype")]
        public int MarkingType { get; set; }

        [DataMember(Name = "questiontype")]
        public int QuestionType { get; set; }

        [DataMember(Name = "totalmark")]
        public int TotalMark { get; set; }

        [DataMember(Name = "version")]
        public int Version { get; set; }

        [DataMember(Name = "language")]
        public string Language { get; set; }
    }
}
