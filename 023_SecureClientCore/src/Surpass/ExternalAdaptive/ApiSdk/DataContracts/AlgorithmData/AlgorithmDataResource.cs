/*
 * Algorithm input: a test form holding its criteria, plus the items to choose from. Each
 * ItemResource has an identity, a version, a language, marks, friend-set and enemy links,
 * curriculum tag strings, a usage count and per-scale data. ScaleDataResource extends the base
 * scale record with a Difficulty list and an optional Discrimination and Guessing.
 * ItemPoolResource wraps an item list with no test form. CurriculumTagResource gives a tag
 * optional count and fraction bounds.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.AlgorithmData
{
    [DataContract]
    public class AlgorithmDataResource
    {
        [DataMember]
        public TestformResource TestForm { get; set; }

        [DataMember]
        public IEnumerable<ItemResource> ItemList { get; set; }
    }

    [DataContract]
    public class CurriculumTagResource
    {
        [DataMember]
        public string Tag { get; set; }

        [DataMember]
        public int? MinimumItems { get; set; }

        [DataMember]
        public int? MaximumItems { get; set; }

        [DataMember]
        public decimal? MinimumFraction { get; set; }

        [DataMember]
        public decimal? MaximumFraction { get; set; }
    }

    [DataContract]
    public class ItemPoolResource
    {
        [DataMember]
        public IEnumerable<ItemResource> ItemList { get; set; }
    }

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

        [DataMember]
        public int? FriendSetOrder { get; set; }

        [DataMember]
        public IEnumerable<string> EnemyList { get; set; }

        [DataMember]
        public IEnumerable<string> CurriculumTags { get; set; }

        /// <summary>
        /// Each entry reuses the base ID and long UsageCount, while the item's own UsageCount is an
        /// int.
        /// </summary>
        [DataMember]
        public IEnumerable<ScaleDataResource> ScaleData { get; set; }

        [DataMember]
        public int UsageCount { get; set; }
    }

    [DataContract]
    public class ScaleDataResource : ScaleDataInfoResource
    {
        [DataMember]
        public IEnumerable<decimal> Difficulty { get; set; }

        [DataMember]
        public decimal? Discrimination { get; set; }

        [DataMember]
        public decimal? Guessing { get; set; }
    }

    /// <summary>
    /// The KnownType attributes let DataContractSerializer resolve the interface-typed
    /// AlgorithmCriteria to either criteria class. For JSON, AlgorithmCriteriaResourceJsonConverter
    /// does that job instead.
    /// </summary>
    [DataContract]
    [KnownType(typeof(AlgorithmCriteriaResource))]
    [KnownType(typeof(AlgorithmCriteriaSegmentResource))]
    public class TestformResource
    {
        [DataMember]
        public IAlgorithmCriteriaResource AlgorithmCriteria { get; set; }
    }
}
