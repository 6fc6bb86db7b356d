/*
 * Plain shapes for a token reply: a list of entries, each holding one Token string.
 */
using System.Collections.Generic;

namespace SecureClient.AdminConsole.Responses
{
    public class ProductTokenResponse
    {
        public string Token { get; set; }
    }

    public class TokenResponse
    {
        public List<ProductTokenResponse> Response { get; set; }
    }
}
