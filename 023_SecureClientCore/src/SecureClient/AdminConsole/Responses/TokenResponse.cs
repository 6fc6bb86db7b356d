/*
 * Wraps a list of product tokens.
 */
using System.Collections.Generic;

namespace SecureClient.AdminConsole.Responses
{
    public class TokenResponse
    {
        public List<ProductTokenResponse> Response { get; set; } 
    }
}
