using System;
using System.Configuration;
using System.IO;
using System.Linq;
using ExamServer;
using SecureClient.AdminConsole;
using SecureClient.AdminConsole.Responses;
using SecureClient.AdminConsole.Utility;
using SecureClientCore;
using SecureClientCore.Data;
using SecureClientCore.Utility;
using SecureClientCore.Web;
using Xunit;

namespace SecureClient.Tests
{
    /// <summary>
    /// The admin console's log in through 018's AdminConsoleUserService, as the console form joins it, against the
    /// exam-server stand-in started here at the server address of the program's settings: the CMS look-up, the
    /// network check, the permission and token calls; offline against the saved hash once the server is gone.
    /// </summary>
    public class AdminConsoleLoginTests
    {
        private const string Suffix = "SC";

        private static readonly Lazy<ClientAdminConsole> Client = new Lazy<ClientAdminConsole>(ClientAdminConsole.Create);

        [Fact]
        public void A_user_with_access_gets_a_token_online_and_later_logs_in_offline_against_the_saved_hash()
        {
            string user = "invigilator" + Guid.NewGuid().ToString("N").Substring(0, 8);

            using (StartServer(new ExamServerHost.User(user, "Pa55word!", true)))
            {
                LoginOutcome online = Client.Value.Login(user, "Pa55word!");
                Assert.True(online.Success);
                Assert.Equal(AuthenticationType.Online, online.AuthenticationType);
                Assert.Empty(online.Errors);
                Assert.False(string.IsNullOrEmpty(online.InvigilateToken));
                Assert.Equal(online.InvigilateToken, online.SecureClientToken);

                // what the console form does next: the centre's settings for the token, then it saves the user
                Assert.True(Client.Value.OfflineDistributionFor(online.InvigilateToken));
                Client.Value.SaveUser(user, "Pa55word!");
            }

            LoginOutcome offline = Client.Value.Login(user, "Pa55word!");
            Assert.True(offline.Success);
            Assert.Equal(AuthenticationType.Offline, offline.AuthenticationType);

            LoginOutcome wrongOffline = Client.Value.Login(user, "Pa55word?");
            Assert.False(wrongOffline.Success);
            Assert.Equal(AuthenticationType.Offline, wrongOffline.AuthenticationType);
            Assert.Equal(new[] { EErrorCodes.ERROR_VALIDATION_INVALID_USERNAME_PASSWORD }, wrongOffline.Errors);
        }

        [Fact]
        public void Wrong_or_empty_credentials_and_a_user_without_access_are_refused_online()
        {
            using (StartServer(new ExamServerHost.User("admin", "secret", true), new ExamServerHost.User("observer", "observer", false)))
            {
                foreach (var credentials in new[] { new[] { "admin", "Secret" }, new[] { "", "secret" }, new[] { "admin", "" } })
                {
                    LoginOutcome refused = Client.Value.Login(credentials[0], credentials[1]);
                    Assert.False(refused.Success);
                    Assert.Equal(AuthenticationType.Online, refused.AuthenticationType);
                    Assert.Equal(new[] { EErrorCodes.ERROR_VALIDATION_INVALID_USERNAME_PASSWORD }, refused.Errors);
                }

                LoginOutcome noAccess = Client.Value.Login("observer", "observer");
                Assert.False(noAccess.Success);
                Assert.Equal(new[] { EErrorCodes.ERROR_HTTP }, noAccess.Errors);
                Assert.Null(noAccess.InvigilateToken);
            }
        }

        // The stand-in on the host and port of the program's server address, with one centre of these users.
        private static ExamServerHost StartServer(params ExamServerHost.User[] users)
        {
            TestHostConfiguration.KeepAppConfig();
            string url = new Uri(ConfigurationManager.AppSettings["SERVER_ROOT"]).GetLeftPart(UriPartial.Authority) + "/";
            var host = new ExamServerHost(url, new[] { new ExamServerHost.Centre(Suffix, "Test centre", true, users) });
            host.Start();
            return host;
        }

        /// <summary>
        /// The console's services in an application domain set up like the client's: its base directory ends with a
        /// separator, as the exe's does (the CMS look-up reads BaseDirectory + "LocalClients.xml"; the test host's
        /// has none), with the program's settings.
        /// </summary>
        public sealed class ClientAdminConsole : MarshalByRefObject
        {
            private CKeycodeCmsLookup _lookup;
            private AdminConsoleUserService _service;

            public static ClientAdminConsole Create()
            {
                var setup = new AppDomainSetup
                {
                    ApplicationBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + Path.DirectorySeparatorChar,
                    ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile
                };
                AppDomain domain = AppDomain.CreateDomain("client", null, setup);
                var console = (ClientAdminConsole)domain.CreateInstanceAndUnwrap(typeof(ClientAdminConsole).Assembly.FullName, typeof(ClientAdminConsole).FullName);
                console.Open();
                return console;
            }

            public override object InitializeLifetimeService() => null;

            public LoginOutcome Login(string user, string password)
            {
                LoginResult result = _service.Login(Suffix, user, SecureStringHelper.ToSecureString(password));
                return new LoginOutcome
                {
                    Success = result.Success,
                    AuthenticationType = result.AuthenticationType,
                    Errors = result.Errors.Select(e => e.ErrorCode).ToArray(),
                    InvigilateToken = result.InvigilateToken,
                    SecureClientToken = result.SecureClientToken
                };
            }

            public void SaveUser(string user, string password) => _service.SaveUser(Suffix, user, SecureStringHelper.ToSecureString(password));

            public bool OfflineDistributionFor(string token)
            {
                var settings = new SecureAssessSettingsStorage(new CServiceFactory(new CConstantsFactory().GetConstants(), _lookup));
                settings.Initialize("xxxxxx" + Suffix, token);
                return settings.IsOfflineDistributionEnabled == true;
            }

            private void Open()
            {
                TestHostConfiguration.KeepAppConfig();
                _lookup = new CKeycodeCmsLookup(string.Empty);
                _service = new AdminConsoleUserService(DataBaseQueries.GetInstance(), _lookup);
            }
        }

        [Serializable]
        public sealed class LoginOutcome
        {
            public bool Success { get; set; }

            public AuthenticationType AuthenticationType { get; set; }

            public EErrorCodes[] Errors { get; set; }

            public string InvigilateToken { get; set; }

            public string SecureClientToken { get; set; }
        }
    }
}
