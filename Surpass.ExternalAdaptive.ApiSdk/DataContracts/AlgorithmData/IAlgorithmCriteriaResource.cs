namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts.AlgorithmData
{
    /// <summary>
    /// Marker for the criteria held by TestformResource.AlgorithmCriteria: AlgorithmCriteriaResource
    /// or AlgorithmCriteriaSegmentResource.
    /// </summary>
    public interface IAlgorithmCriteriaResource
    {
    }
}
