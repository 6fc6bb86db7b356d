/*
 * Response contract that adds a typed Return payload to the inherited error code.
 */
namespace SecureClient.AdminConsole.SecureAssessCommunication.ResponseModels
{
    public interface ISecureAssessResponse<T> : IErrorResult
    {
        T Return { get; set; }
    }
}
