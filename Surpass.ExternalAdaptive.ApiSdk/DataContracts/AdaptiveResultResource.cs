/*
 * Holds the reply that comes back for an adaptive step: the next items to deliver, the algorithm's
 * response, and flags that end delivery or report a critical error.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts
{
    [DataContract(Name = "adaptiveresult", Namespace = "")]
    public class AdaptiveResultResource
    {
        [DataMember(Name = "nextitem")]
        public List<NextItemResource> NextItem { get; set; }

        /// <summary>
        /// Declared as the abstract base type, so reading it from JSON relies on the converter that
        /// JsonHelper registers.
        /// </summary>
        [DataMember(Name = "algorithmresponse")]
        public BaseAlgorithmResponseResource AlgorithmResponse { get; set; }

        [DataMember(Name = "stoptestdelivery")]
        public bool StopTestDelivery { get; set; }

        [DataMember(Name = "criticalerror")]
        public bool CriticalError { get; set; }
    }
}
