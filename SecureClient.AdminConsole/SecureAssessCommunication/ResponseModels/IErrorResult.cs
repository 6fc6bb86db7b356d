/*
 * Contract for any result that carries an integer error code, which can be both read and set.
 */
namespace SecureClient.AdminConsole.SecureAssessCommunication.ResponseModels
{
    public interface IErrorResult
    {
        int ErrorCode { get; set; }
    }
}
