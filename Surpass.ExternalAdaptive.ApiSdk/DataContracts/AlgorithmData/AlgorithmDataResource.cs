/*
 * Data contract pairing a test form, which carries its algorithm criteria, with a list of items,
 * both serialized.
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
}
