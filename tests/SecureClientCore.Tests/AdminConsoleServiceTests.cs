using System;
using System.Linq;
using System.Security;
using SecureClient.AdminConsole;
using SecureClient.AdminConsole.Responses;
using SecureClientCore.Data;
using SecureClientCore.Utility;
using Surpass.Common.Hashing;
using Xunit;

namespace SecureClientCore.Tests
{
    /// <summary>
    /// The admin console logs an invigilator in against the secure assess server, or, with no server,
    /// against the password hash the client stored at the last successful login.
    /// Needs the local database (the schema the core ships) and no server at the configured addresses.
    /// </summary>
    public class AdminConsoleServiceTests
    {
        private const string Suffix = "";

        private static AdminConsoleUserService CreateService()
        {
            return new AdminConsoleUserService(DataBaseQueries.GetInstance(), new CKeycodeCmsLookup("http://127.0.0.1:9/secureassess/"));
        }

        [Fact]
        public void SavedUserLogsInOfflineWithTheirPasswordOnly()
        {
            var service = CreateService();
            string user = "invigilator" + Guid.NewGuid().ToString("N").Substring(0, 8);

            service.SaveUser(Suffix, user, Secure("Correct#Horse1"));

            LoginResult login = service.Login(Suffix, user, Secure("Correct#Horse1"));
            Assert.True(login.Success);
            Assert.Equal(AuthenticationType.Offline, login.AuthenticationType);
            Assert.Empty(login.Errors);

            LoginResult wrongPassword = service.Login(Suffix, user, Secure("correct#horse1"));
            Assert.False(wrongPassword.Success);
            Assert.Equal(EErrorCodes.ERROR_VALIDATION_INVALID_USERNAME_PASSWORD, wrongPassword.Errors.Single().ErrorCode);

            service.DeleteUser(Suffix, user);
            Assert.False(service.Login(Suffix, user, Secure("Correct#Horse1")).Success);
        }

        [Fact]
        public void PasswordHashedByAnOlderClientWithPbkdf2StillLogsInOffline()
        {
            string user = "legacy" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var data = DataBaseQueries.GetInstance();
            data.ChangeToPointAtSuffix(Suffix);
            data.UpdateUser(user, new Rfc2898DeriveBytesHashGenerator().GeneratePasswordHash("Pa55word!"));

            var service = CreateService();

            Assert.True(service.Login(Suffix, user, Secure("Pa55word!")).Success);
            Assert.False(service.Login(Suffix, user, Secure("Pa55word")).Success);
        }

        private static SecureString Secure(string text)
        {
            var secure = new SecureString();
            foreach (char c in text)
            {
                secure.AppendChar(c);
            }

            secure.MakeReadOnly();
            return secure;
        }
    }
}
