/*
 * Data contract that holds only an item list, in the same ItemResource shape that
 * AlgorithmDataResource uses.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.AlgorithmData
{
    [DataContract]
    public class ItemPoolResource
    {
        [DataMember]
        public IEnumerable<ItemResource> ItemList { get; set; }
    }
}
