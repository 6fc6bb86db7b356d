/*
 * Decides whether to open the administration console and, if allowed, builds it on top of the main
 * secure client form. The constructor only stores the injected services. LaunchAdminConsole checks
 * two modes first. Only when neither applies does it create the console form from those services
 * plus the calling form, make that form its owner and show it with Overlay. Dispose later releases
 * whichever console form the latest launch created.
 */
using System;
using SecureClient.AdminConsole.Interfaces;
using SecureClientCore.CommandLineArgs;
using SecureClientCore.Utility;
using System.Windows.Forms;

namespace ZALNOLIA.Surpass.SecureClient
{
    public class AdminConsoleFormCreator : IAdminConsoleFormCreator, IDisposable
    {
        private readonly IAwardingOrganisationService _awardingOrganisationService;
        private readonly ICommandLineArgs _args;
        private readonly IConstants _constants;
        private readonly IAdminConsoleExamsService _adminConsoleExamsService;
        private readonly IKeycodeCmsLookup _cmsLookup;
        private readonly IAdminConsoleUserService _loginService;
        private readonly IAdminConsoleConfigurationService _configurationService;
        private readonly IHelperMethods _helper;
        private readonly IAdminConsoleProductService _productService;
        private readonly ISecureAssessSettingsStorage _secureAssessSettingsStorage;
        private readonly ISecureClientFormDependencies _dependencies;
        /// <summary>
        /// Null until LaunchAdminConsole passes both checks; each successful launch replaces it
        /// with a new form, and Dispose acts on whatever it holds at that point.
        /// </summary>
        private SecureClientAdminConsoleForm _secureClientAdminConsoleForm;

        public AdminConsoleFormCreator(
            IAwardingOrganisationService awardingOrganisationService,
            ICommandLineArgs args,
            IConstants constants,
            IAdminConsoleUserService loginService,
            IAdminConsoleExamsService adminConsoleExamsService,
            IKeycodeCmsLookup cmsLookup,
            IHelperMethods helper,
            IAdminConsoleProductService productService,
            IAdminConsoleConfigurationService configurationService,
            ISecureAssessSettingsStorage secureAssessSettingsStorage,
            ISecureClientFormDependencies dependencies)
        {
            _awardingOrganisationService = awardingOrganisationService;
            _args = args;
            _constants = constants;
            _loginService = loginService;
            _adminConsoleExamsService = adminConsoleExamsService;
            _cmsLookup = cmsLookup;
            _helper = helper;
            _productService = productService;
            _configurationService = configurationService;
            _secureAssessSettingsStorage = secureAssessSettingsStorage;
            _dependencies = dependencies;
        }

        public void LaunchAdminConsole(SecureClientForm scForm)
        {
            // A non-empty local URL argument stops the launch with a message before any form is
            // built.
            if (!string.IsNullOrEmpty(_args.LocalURL))
            {
                MessageBox.Show("Not currently supported in this version.");
                return;
            }

            // Unified client mode is checked second, so the local URL message is the one shown
            // when both conditions apply.
            if (_constants.UNIFIED_CLIENT_MODE)
            {
                MessageBox.Show("This operation is not supported by this ZALNOLIA operation system.");
                return;
            }

            _secureClientAdminConsoleForm = new SecureClientAdminConsoleForm(
                _awardingOrganisationService,
                _loginService,
                _adminConsoleExamsService,
                _cmsLookup,
                scForm,
                _productService,
                _configurationService,
                _secureAssessSettingsStorage,
                _dependencies);

            // Setting the owner keeps the console above the main form and ties its minimising and
            // closing to that form, as Windows Forms does for owned forms.
            _secureClientAdminConsoleForm.Owner = scForm;

            _secureClientAdminConsoleForm.Overlay();
        }

        public void Dispose()
        {
            // The null-conditional call makes Dispose do nothing when no launch ever got past the
            // checks.
            _secureClientAdminConsoleForm?.Dispose();
        }
    }
}
