/*
 * Data contract for one item. It holds identity and version, name, question type, language, marks,
 * friend set fields, enemy and curriculum tag lists, per-scale data and a usage count.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.AlgorithmData
{
    [DataContract]
    public class ItemResource
    {
        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public int Version { get; set; }

        [DataMember]
        public string ItemName { get; set; }

        [DataMember]
        public int QuestionType { get; set; }

        [DataMember]
        public string MasterID { get; set; }

        [DataMember]
        public string Language { get; set; }

        [DataMember]
        public int TotalMarks { get; set; }

        [DataMember]
        public string FriendSetID { get; set; }

        /// <summary>
        /// Nullable, unlike Version and TotalMarks, so it can be sent as null.
        /// </summary>
        [DataMember]
        public int? FriendSetOrder { get; set; }

        [DataMember]
        public IEnumerable<string> EnemyList { get; set; }

        [DataMember]
        public IEnumerable<string> CurriculumTags { get; set; }

        [DataMember]
        public IEnumerable<ScaleDataResource> ScaleData { get; set; }

        /// <summary>
        /// Typed int here, while the UsageCount that ScaleDataResource inherits from
        /// ScaleDataInfoResource is a long.
        /// </summary>
        [DataMember]
        public int UsageCount { get; set; }
    }
}
