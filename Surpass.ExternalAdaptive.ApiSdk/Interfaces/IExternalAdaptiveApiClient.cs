/*
 * Entry point contract exposing seven get-only controllers, one per API area, from adaptive data
 * and file upload to next item calculation, simulation and reporting.
 */
using Surpass.ExternalAdaptive.ApiSdk.Controllers.Interfaces;

namespace Surpass.ExternalAdaptive.ApiSdk.Interfaces {
    public interface IExternalAdaptiveApiClient {
        IAdaptiveDataResourceController AdaptiveData { get; }
        IAdaptiveDataSerializationResourseController AdaptiveDataSerialization { get; }
        IFileUploadResourceController FileUpload { get; }
        IItemPoolResourceController ItemPool { get; }
        INextItemCalculationResourceController NextItemCalculation { get; }
        ISimulateTestResourceController SimulateTest { get; }
        IReportingResourceController Reporting { get; }
    }
}
