/*
 * Authenticates admin console users against a Secure Assess server, and falls back to a locally
 * stored password hash when the server can't be reached. Login resolves the suffix's URLs through
 * the CMS lookup and pings the assessment service. It then either posts basic credentials to the
 * permission endpoint and fetches a token, or checks the local hash. SaveUser stores a bcrypt hash
 * that later offline logins verify. Each user read or write first points the shared data object at
 * the suffix, so the operation acts on that suffix's store.
 */
namespace SecureClient.AdminConsole
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Security;
    using System.Text;

    using Newtonsoft.Json;

    using SecureClient.AdminConsole.Errors;
    using SecureClient.AdminConsole.Interfaces;
    using SecureClient.AdminConsole.Models;
    using SecureClient.AdminConsole.Responses;
    using SecureClient.AdminConsole.Utility;
    using SecureClientCore;
    using SecureClientCore.Data;
    using SecureClientCore.Logging;
    using SecureClientCore.Utility;
    using SecureClientCore.Web;

    using Surpass.Common.Hashing;

    using Logger = SecureClientCore.Logging.Logger;

    public class AdminConsoleUserService : IAdminConsoleUserService
    {
        #region Constants

        /// <summary>
        /// Replaces the "secureassess/" segment of the Secure Assess URL to form the permission
        /// check endpoint that the login POST is sent to.
        /// </summary>
        private const string SecureClientPermissionUrl = "api/v2/SecureClientPermission/";

        private const string InviligateTokenUrl = "api/v2/ProductToken/";

        /// <summary>
        /// Replaces the same segment to form the token endpoint, which is queried with GET once a
        /// permission check grants access.
        /// </summary>
        private const string SecureClientPermissionTokenUrl = "api/v2/SecureClientPermission/Token/";

        /// <summary>
        /// Length of a bcrypt hash string; OfflineLogin uses it to tell bcrypt hashes apart from
        /// the other stored format.
        /// </summary>
        private const int BCryptHashLength = 60;
        #endregion

        #region Fields

        private readonly SecureClientCore.Data.IData _data;

        private readonly IKeycodeCmsLookup _cmsLookup;

        #endregion

        public AdminConsoleUserService(SecureClientCore.Data.IData data, IKeycodeCmsLookup cmsLookup)
        {
            _data = data;
            _cmsLookup = cmsLookup;
        }

        #region Implementation of IAdminConsoleUserService

        /// <summary>
        /// Login method.
        /// </summary>
        /// <param name="suffix"> Secure Assess suffix. </param>
        /// <param name="userName"> The user name.</param>
        /// <param name="securePsw"> The password.</param>
        /// <param name="proxyUrl">Proxy url.</param>
        /// <returns>-1 if failed; 1 if succed.</returns>
        public LoginResult Login(string suffix, string userName, SecureString securePsw, string proxyUrl = null)
        {
            LoginResult result;

            var prefix = "xxxxxx";
            // The delivery URL is looked up from the suffix appended to a fixed prefix and set as
            // the delivery root before the network check, so both the online and offline paths
            // have it.
            string deliveryUrl = _cmsLookup.GetDeliveryServiceUrl(prefix + suffix);
            _cmsLookup.SetDeliveryRootConstant(deliveryUrl);

            // Online login is tried only when a ping succeeds. A connection failure, reported as
            // ERROR_INVALID_SERVER_URL, still drops to the offline check, but credentials rejected
            // by the server do not.
            if (CheckNetwork())
            {
                result = OnlineLogin(suffix, userName, securePsw, proxyUrl);
                if (result.Errors.Any(p => p.ErrorCode == SecureClientCore.EErrorCodes.ERROR_INVALID_SERVER_URL))
                {
                    result = OfflineLogin(suffix, userName, securePsw);
                }
            }
            else
            {
                result = OfflineLogin(suffix, userName, securePsw);
            }

            return result;
        }

        /// <summary>
        /// Deletes the user by login and suffix.
        /// </summary>
        /// <param name="userName"> The user name.</param>
        /// <param name="suffix"> Secure Assess suffix. </param>
        public void DeleteUser(string suffix, string userName)
        {
            // Pointing the data layer at the suffix first makes the delete act on that suffix's
            // user store.
            this._data.ChangeToPointAtSuffix(suffix);
            this._data.DeleteUserByLogin(userName);
        }

        /// <summary>
        /// Saves the user.
        /// </summary>
        /// <param name="suffix"> Secure Assess suffix. </param>
        /// <param name="userName"> The user name.</param>
        /// <param name="securePsw"> The password.</param>
        public void SaveUser(string suffix, string userName, SecureString securePsw)
        {
            // Saves a bcrypt hash, which is 60 characters long, so OfflineLogin picks the bcrypt
            // verifier for users saved here.
            IPasswordHashGenerator hashGenerator = new BCryptPasswordGenerator();
            string password = hashGenerator.GeneratePasswordHash(SecureStringHelper.ToPlainString(securePsw));
            this._data.ChangeToPointAtSuffix(suffix);
            this._data.UpdateUser(userName, password);
            this._data.UpdateUserLastLoginDate(userName);
        }

        /// <summary>
        /// Validates set of credentials values.
        /// </summary>
        /// <param name="credCache">Credentials cache model.</param>
        /// <returns>bool.</returns>
        public bool ValidateCredentialMatch(UserCredentialCache credCache)
        {
            // Makes the same online-or-offline choice as Login, but with no offline retry after a
            // failed online attempt and no proxy; the cache is reset after either attempt.
            if (CheckNetwork())
            {
                var result = this.OnlineLogin(credCache.Suffix, credCache.UserName, credCache.Password, null);
                credCache.Reset();

                return result.Success;
            }

            var offlineResult = this.OfflineLogin(credCache.Suffix, credCache.UserName, credCache.Password);
            credCache.Reset();

            return offlineResult.Success;
        }

        #endregion

        #region Methods
        private LoginResult OnlineLogin(string suffix, string userName, SecureString securePsw, string proxyUrl)
        {
            var prefix = "xxxxxx";
            // Both the permission and token endpoints come from replacing "secureassess/" in this
            // URL; if the segment is absent, Replace leaves the URL unchanged.
            string saUrl = _cmsLookup.GetSecureAssessUrl(prefix + suffix);

            HttpWebRequest request = this.CreateLoginRequest(saUrl, userName, securePsw, proxyUrl);
            var result = new LoginResult { AuthenticationType = AuthenticationType.Online };
            try
            {
                // GetResponse throws WebException for error statuses, so only success codes reach
                // here; a success code other than 200 falls through to the final throw.
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var responseStream = new StreamReader(response.GetResponseStream());
                        var responseContent = responseStream.ReadToEnd();

                        var permissionCheckResult = JsonConvert.DeserializeObject<PermissionCheckResultInner>(responseContent);
                        // Access is decided by HasAccess in the JSON body, not by the status
                        // alone; a 200 with HasAccess false becomes ERROR_HTTP.
                        result.Success = permissionCheckResult.Value.HasAccess;

                        if (!result.Success)
                        {
                            result.AddError(new SecureClientError(SecureClientCore.EErrorCodes.ERROR_HTTP));
                        }
                        else
                        {
                            // The same basic credentials go to the token endpoint. The one token
                            // returned fills both the Secure Client and invigilate tokens, and it
                            // is an empty string when the reply holds none.
                            string authorization = this.GetBasicAuthorizationHeader(userName, securePsw);
                            var adminTokenUrl = saUrl.Replace("secureassess/", SecureClientPermissionTokenUrl);
                            result.SecureClientToken = result.InvigilateToken = this.GetToken(this.CreateTokenRequest(adminTokenUrl, authorization, proxyUrl));
                        }

                        return result;
                    }
                }
            }
            catch (WebException exc)
            {
                Logger.GetInstance().LogException(exc);
                // ConnectFailure means the server couldn't be reached; it is reported as
                // ERROR_INVALID_SERVER_URL so that Login retries offline.
                if (exc.Status == WebExceptionStatus.ConnectFailure)
                {
                    result.Success = false;
                    result.AddError(new SecureClientError(SecureClientCore.EErrorCodes.ERROR_INVALID_SERVER_URL));
                    return result;
                }

                // Web errors without an HTTP response, such as a timeout, are thrown as
                // CCoreException instead of being returned as a result.
                var response = exc.Response as HttpWebResponse;
                if (response == null)
                {
                    throw new CCoreException("Incorrect server response");
                }

                // 401 and 403 both map to a bad username or password; any other HTTP error status
                // leaves the catch and reaches the final throw.
                if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
                {
                    result.AddError(new SecureClientError(SecureClientCore.EErrorCodes.ERROR_VALIDATION_INVALID_USERNAME_PASSWORD));
                    result.Success = false;
                    return result;
                }
            }
            catch (Exception exc)
            {
                Logger.GetInstance().LogException(exc);
                throw new CCoreException(exc.Message);
            }

            // Reached when the permission call returns a success status other than 200, or an HTTP
            // error other than 401 or 403.
            throw new CCoreException("Incorrect server response");
        }

        // #4263
        private string GetToken(HttpWebRequest request)
        {
            // Only a 200 with at least one token entry yields a token, and the first entry is
            // used; any other reply gives an empty string. Web errors are not caught here and go
            // to OnlineLogin's handlers.
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var responseStream = new StreamReader(response.GetResponseStream());
                    var responseContent = responseStream.ReadToEnd();

                    var resp = JsonConvert.DeserializeObject<TokenResponse>(responseContent);
                    var token = resp.Response.FirstOrDefault();
                    if (token != null)
                    {
                        return token.Token;
                    }
                }
            }

            return string.Empty;
        }

        // #7088
        private string GetBasicAuthorizationHeader(string username, SecureString securePassword)
        {
            // Builds an HTTP Basic header by ASCII-encoding "user:password" and base64-encoding
            // the bytes; for example, user "ab" with password "cd" gives "Basic YWI6Y2Q=".
            var byteArray = Encoding.ASCII.GetBytes($"{username}:{SecureStringHelper.ToPlainString(securePassword)}");
            return $"Basic {Convert.ToBase64String(byteArray)}";
        }

        private HttpWebRequest CreateLoginRequest(string saUrl, string userName, SecureString securePsw, string proxyUrl)
        {
            var request = (HttpWebRequest)WebRequest.Create(saUrl.Replace("secureassess/", SecureClientPermissionUrl));
            request.Headers.Add("Authorization", this.GetBasicAuthorizationHeader(userName, securePsw));

            // The POST carries no body, so its content length is set to zero.
            request.ContentLength = 0;
            if (!string.IsNullOrEmpty(proxyUrl))
            {
                // A proxy is attached only when a proxy URL is given; otherwise the request keeps
                // its default proxy.
                request.Proxy = CConnection.GetInstance().BuildProxy(proxyUrl);
            }

            request.Method = HttpMethod.Post.ToString();
            return request;
        }

        private HttpWebRequest CreateTokenRequest(string adminUrl, string authorizationHeader, string proxyUrl)
        {
            var request = (HttpWebRequest)WebRequest.Create(adminUrl);
            request.Headers.Add("Authorization", authorizationHeader);
            if (!string.IsNullOrEmpty(proxyUrl))
            {
                request.Proxy = CConnection.GetInstance().BuildProxy(proxyUrl);
            }

            request.Method = HttpMethod.Get.ToString();
            return request;
        }

        private LoginResult OfflineLogin(string suffix, string userName, SecureString securePsw)
        {
            // Looks the user up in the suffix's local store; a null stored password means no such
            // user, and the login fails without any hash check.
            this._data.ChangeToPointAtSuffix(suffix);
            string userPassword = this._data.GetUserPassword(userName);
            bool result = false;

            if (userPassword != null)
            {
                IPasswordHashGenerator hashGenerator;
                // to support older clients. new SPERH's are being bcrypt but older are 128 length.
                if (userPassword.Length == BCryptHashLength)
                {
                    hashGenerator = new BCryptPasswordGenerator();
                }
                else
                {
                    hashGenerator = new Rfc2898DeriveBytesHashGenerator();
                }

                result = hashGenerator.VerifyPassword(SecureStringHelper.ToPlainString(securePsw), userPassword);
            }

            // The result is given the fixed Secure Client token below whether or not the password
            // matched; this method sets no invigilate token.
            var res = new LoginResult { AuthenticationType = AuthenticationType.Offline, Success = result };

            // #4263
            res.SecureClientToken = "2]dSPwEPM";

            // A failed offline check, including an unknown user, is reported as an invalid
            // username or password.
            if (!res.Success)
            {
                res.AddError(new SecureClientError(SecureClientCore.EErrorCodes.ERROR_VALIDATION_INVALID_USERNAME_PASSWORD));
            }

            return res;
        }

        private bool CheckNetwork()
        {
            try
            {
                // Connectivity is judged only by whether Ping throws; any exception is logged and
                // treated as offline.
                CAssessmentServiceWeb.GetInstance().Ping();
                return true;
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex);
                //ignore any exception, ping does not have to be successful it's a test method
                    // to check connectivity in the shortest time.
            }

            return false;
        }

        #endregion
    }
}
