/*
 * Authenticates admin-console users for a keycode suffix, first against a remote permission
 * service and otherwise against a local per-suffix user store, and also saves and deletes local
 * users. Login resolves a delivery URL and sets it as root before any remote call, then pings the
 * service. If the ping fails, or the remote permission call reports a connection failure, the same
 * credentials are checked locally instead. A successful remote check triggers a second GET that
 * fetches a token, stored as both InvigilateToken and SecureClientToken. Each local operation
 * first calls ChangeToPointAtSuffix on _data, whose target suffix is state shared by all these
 * methods.
 */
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

namespace SecureClient.AdminConsole
{
    public class AdminConsoleUserService: IAdminConsoleUserService
    {
        /// <summary>
        /// LoginToCms builds the token URL by replacing every occurrence of this segment in the
        /// resolved permission URL with InviligateTokenUrl.
        /// </summary>
        private const string SecureClientPermissionUrl = @"api/v2/SecureClientPermission/";
        private const string InviligateTokenUrl = @"api/v2/ProductToken/";
        private const string SecureClientPermissionTokenUrl = @"api/v2/SecureClientPermission/Token/";
        /// <summary>
        /// A stored hash of exactly this length is verified with BCryptPasswordGenerator in
        /// LocalLogin, since BCrypt output is 60 characters; any other length goes to
        /// Rfc2898DeriveBytesHashGenerator.
        /// </summary>
        private const int BCryptHashLength = 60;
        private readonly IData _data;
        private readonly IKeycodeCmsLookup _cmsLookup;

        public AdminConsoleUserService(IData data, IKeycodeCmsLookup cmsLookup)
        {
            this._data = data;
            _cmsLookup = cmsLookup;
        }

        /// <summary>
        /// Login: Attempts to authenticate the user with the given suffix, username and password against
        /// the license CMS, falling back to the local user store when the CMS cannot be reached
        /// </summary>
        /// <param name="suffix">The current users suffix/keycode who is logging in</param>
        /// <param name="userName">The username they are login in with</param>
        /// <param name="securePsw">The password they are logging in with</param>
        /// <param name="proxyUrl">The proxy url used for communicating with esacservices</param>
        /// <returns>Login result of whether this user can login to this console or not.</returns>
        public LoginResult Login(string suffix, string userName, SecureString securePsw, string proxyUrl = null)
        {
            // The suffix is prefixed with KC_ to form the lookup key, so suffix ABC looks up
            // KC_ABC.
            var deliveryUrl = _cmsLookup.GetDeliveryServiceUrl("KC_" + suffix);
            _cmsLookup.SetDeliveryRootConstant(deliveryUrl);

            // First fallback: with no ping response, the credentials are checked only against the
            // local store, and the tokens come back empty.
            if (!CanConnectLicenseService())
                return LocalLogin(suffix, userName, securePsw);

            var result = LoginToCms(suffix, userName, securePsw, proxyUrl);
            // Second fallback: the ping succeeded but the permission POST could not connect. Other
            // errors, such as AuthenticationRejected or CmsPermissionsIssue, are returned as they
            // are, with no local retry.
            if (result.Errors.Any(w => w.ErrorCode == EErrorCodes.CouldNotConnectToCms))
                return LocalLogin(suffix, userName, securePsw);

            return result;
        }

        public void DeleteUser(string suffix, string userName)
        {
            // The suffix switch comes first, so the delete runs against that suffix's store.
            _data.ChangeToPointAtSuffix(suffix);
            _data.DeleteUserByLogin(userName);
        }

        public void SaveUser(string suffix, string userName, SecureString securePsw)
        {
            // SaveUser always stores a fresh BCrypt hash, so a user saved here later verifies
            // through the 60-character branch of LocalLogin.
            IPasswordHashGenerator hashGenerator = new BCryptPasswordGenerator();
            string hash = hashGenerator.GeneratePasswordHash(SecureStringHelper.ToPlainString(securePsw));

            _data.ChangeToPointAtSuffix(suffix);
            _data.UpdateUser(userName, hash);
            _data.UpdateUserLastLoginDate(userName);
        }

        /// <summary>
        /// Rechecks cached credentials, remotely when the ping succeeds and locally otherwise. Only
        /// the local path calls credCache.Reset, after the check. Unlike Login, a remote
        /// CouldNotConnectToCms result is not retried locally, and no proxy is passed.
        /// </summary>
        public bool ValidateCredentialMatch(UserCredentialCache credCache)
        {
            if (CanConnectLicenseService()) return LoginToCms(credCache.Suffix, credCache.UserName, credCache.Password, null).Success;

            var result = LocalLogin(credCache.Suffix, credCache.UserName, credCache.Password);
            credCache.Reset();
            return result.Success;
        }

        /// <summary>
        /// POSTs Basic credentials to the permission endpoint for the suffix. It returns a result
        /// on a 200 response, on a connection failure (CouldNotConnectToCms) and on 404 or 400
        /// (CmsPermissionsIssue). Every other outcome ends in a CCoreException, including a non-200
        /// success status that leaves the using block.
        /// </summary>
        private LoginResult LoginToCms(string suffix, string userName, SecureString securePsw, string proxyUrl)
        {
            HttpWebRequest request;
            
            var securePermissionUrl = _cmsLookup.GetSecureAssessUrl($"{SecureClientPermissionUrl}{suffix}");

            request = BuildPermissionWebRequest(securePermissionUrl, userName, securePsw, proxyUrl);

            var result = new LoginResult {AuthenticationType = AuthenticationType.Login};

            try
            {
                using (var response = (HttpWebResponse) request.GetResponse())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var responseData = new StreamReader(response.GetResponseStream()).ReadToEnd();
                        // The JSON body's Value.HasAccess decides Success. A null Value throws
                        // here and is wrapped by the general catch below.
                        var inner = JsonConvert.DeserializeObject<PermissionCheckResultInner>(responseData);
                    
                        result.Success = inner.Value.HasAccess;

                        if (result.Success == false)
                        {
                            result.AddError(new SecureClientError(EErrorCodes.AuthenticationRejected));
                        }
                        else
                        {
                            // passing and getting ProductTokenSecret as token
                            var productTokenSecret = GenerateBasicAuthorization(userName, securePsw);
                            // For example, a permission URL ending in
                            // api/v2/SecureClientPermission/ABC becomes one ending in
                            // api/v2/ProductToken/ABC, requested with the same Basic header.
                            var newWebRequest = BuildProductTokenWebRequest(securePermissionUrl.Replace(SecureClientPermissionUrl, InviligateTokenUrl), productTokenSecret, proxyUrl);

                            // Both token fields get the same value, or String.Empty when the token
                            // response has no entries. A WebException from this second request
                            // lands in the catch blocks below.
                            result.InvigilateToken = result.SecureClientToken = GetResponseInvigilateToken(newWebRequest);
                        }
                        return result;
                    }
                }
            }
            catch (WebException ex)
            {
                Logger.GetInstance().LogException(ex, "AdminConsoleUserService.cs", "LoginToCms", 420);
                // ConnectFailure is the only status that Login turns into a local fallback.
                if (ex.Status == WebExceptionStatus.ConnectFailure)
                {
                    result.Success = false;
                    result.AddError(new SecureClientError(EErrorCodes.CouldNotConnectToCms));
                    return result;
                }

                // Other network failures carry no HTTP response and are thrown as CCoreException
                // with the connection message.
                var response = ex.Response as HttpWebResponse;
                if (response == null)
                {
                    throw new CCoreException(ConstantStrings.CouldNotConnectToCms, EErrorCodes.None);
                }

                // A status other than 404 or 400 falls out of the catch to the final throw.
                if (response.StatusCode == HttpStatusCode.NotFound || response.StatusCode == HttpStatusCode.BadRequest)
                {
                    result.AddError(new SecureClientError(EErrorCodes.CmsPermissionsIssue));
                    result.Success = false;
                    return result;
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "AdminConsoleUserService.cs", "LoginToCms", 434);
                // Any non-web exception, such as a JSON parse failure, is wrapped, and only its
                // message is kept.
                throw new CCoreException(ex.Message, EErrorCodes.None);
            }

            throw new CCoreException(ConstantStrings.CouldNotConnectToCms, EErrorCodes.None);
        }

        /// <summary>
        /// Returns the Token of the first entry in the response list. A non-200 status or an empty
        /// list yields String.Empty.
        /// </summary>
        private string GetResponseInvigilateToken(HttpWebRequest request)
        {
            using (var response = (HttpWebResponse) request.GetResponse())
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var responseData = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    var tokenResponse = JsonConvert.DeserializeObject<TokenResponse>(responseData);

                    var menuItem = tokenResponse.Response.FirstOrDefault();
                    if (menuItem != null)
                    {
                        return menuItem.Token;
                    }
                }
            };
            return String.Empty;
        }

        private string GenerateBasicAuthorization(string userName, SecureString securePsw)
        {
            // Builds a standard HTTP Basic value from user:password encoded as ASCII, where
            // non-ASCII characters become '?', then Base64. For example, user a with password b
            // gives Basic YTpi.
            var cBytes = Encoding.ASCII.GetBytes($"{userName}:{SecureStringHelper.ToPlainString(securePsw)}");
            return $"Basic {Convert.ToBase64String(cBytes)}";
        }


        private HttpWebRequest BuildPermissionWebRequest(string uri, string userName, SecureString securePsw, string proxyUrl)
        {
            var request = (HttpWebRequest) WebRequest.Create(uri);
            request.Headers.Add("Authorization", GenerateBasicAuthorization(userName, securePsw));
            // The POST has no body, so the credentials travel only in the header.
            request.ContentLength = 0;
            if (string.IsNullOrEmpty(proxyUrl) == false)
            {
                // A proxy is set only when proxyUrl is non-empty; otherwise the WebRequest default
                // applies.
                request.Proxy = CConnection.GetInstance().BuildProxy(proxyUrl);
            }
            request.Method = HttpMethod.Post.ToString();
            return request;
        }

        private HttpWebRequest BuildProductTokenWebRequest(string uri, string productTokenSecret, string proxyUrl)
        {
            var request = (HttpWebRequest)WebRequest.Create(uri);
            // The Authorization value is the prebuilt Basic string, passed through unchanged on a
            // GET.
            request.Headers.Add("Authorization", productTokenSecret);
            if (string.IsNullOrEmpty(proxyUrl) == false)
            {
                request.Proxy = CConnection.GetInstance().BuildProxy(proxyUrl);
            }
            request.Method = HttpMethod.Get.ToString();
            return request;
        }

        private LoginResult LocalLogin(string suffix, string userName, SecureString securePsw)
        {
            _data.ChangeToPointAtSuffix(suffix);

            // A null result, meaning no stored password, skips verification, so the login fails
            // with AuthenticationRejected.
            var pass = _data.GetUserPassword(userName);

            bool result = false;
            if (pass != null)
            {
                IPasswordHashGenerator hashGenerator = pass.Length == BCryptHashLength ?
                    (IPasswordHashGenerator)new BCryptPasswordGenerator() :
                    new Rfc2898DeriveBytesHashGenerator();

                result = hashGenerator.VerifyPassword(SecureStringHelper.ToPlainString(securePsw), pass);
            }

            // Tokens are always empty on this path, because no remote token is requested.
            var loginResult = new LoginResult{
                Success = result, AuthenticationType = AuthenticationType.LocalLogin, InvigilateToken = String.Empty, SecureClientToken = String.Empty};

            if (loginResult.Success == false)
            {
                loginResult.AddError(new SecureClientError(EErrorCodes.AuthenticationRejected));
            }

            return loginResult;
        }

        /// <summary>
        /// Any exception from Ping counts as unreachable; it is logged and not rethrown.
        /// </summary>
        private bool CanConnectLicenseService()
        {
            try
            {
                CAssessmentServiceWeb.GetInstance().Ping();

                return true;
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogException(ex, "AdminConsoleUserService.cs", "CanConnectLicenseService", 178);
            }

            return false;
        }
    }
}
