/*
 * Carries one product token string.
 */
namespace SecureClient.AdminConsole.Responses
{
    public class ProductTokenResponse
    {
        public string Token { get; set; }
    }
}
