namespace SecureClient.AdminConsole.Services
{
    using Newtonsoft.Json;
    using SecureClient.AdminConsole.Interfaces;
    using SecureClient.AdminConsole.Models;
    using SecureClient.Common;
    using SecureClientCore;
    using SecureClientCore.Data;
    using SecureClientCore.Logging;
    using SecureClientCore.Utility;
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Lists and adds awarding organisations. Each is identified by a suffix whose prefixed keycode
    /// is resolved through the CMS lookup.
    /// </summary>
    public class AwardingOrganisationService : IAwardingOrganisationService
    {
        #region Constants

        public const string ClientsFolder = "clients";

        #endregion

        private readonly ILogger _logger;
        private readonly IKeycodeCmsLookup _cmsLookup;
        private readonly IData _data;
        private readonly IFileSystemHelper _fileSystem;

        #region Constructors

        public AwardingOrganisationService(ILogger logger, IKeycodeCmsLookup cmsLookup, IData data, IFileSystemHelper fileSystem)
        {
            _logger = logger;
            _cmsLookup = cmsLookup;
            _data = data;
            _fileSystem = fileSystem;
        }

        #endregion

        #region IAwardingOrganisationService Implementation

        public IEnumerable<AwardingOrganisationDto> GetListOfOrganisationsForCurrentMachine()
        {
            List<string> clientsList = new List<string>();
            List<AwardingOrganisationDto> aoFriendlyNamesWithSuffix = new List<AwardingOrganisationDto>();
            try
            {
                // get the path to the clients folder for the current computer
                string pathToSuffixesFolder = AppDomain.CurrentDomain.BaseDirectory + $"\\{ClientsFolder}\\";

                // get the list of directories from the clients folder. Each directory is considered to be a suffix
                foreach (string dirPath in _fileSystem.GetDirectories(pathToSuffixesFolder))
                {
                    // The folder name is the suffix; "...\clients\AB" gives "AB".
                    clientsList.Add(_fileSystem.GetFileName(dirPath));
                }

                // since each suffix could have more than one AO config via the keycodes table, we need to get the friendly names from each suffix
                aoFriendlyNamesWithSuffix = GetAOFriendlyNamesWithSuffix(clientsList);
            }
            catch (Exception ex)
            {
                // Any failure here is logged and the method returns an empty list.
                _logger.LogCriticalError("Unable to get list of suffixes from folder structure " + ex.Message);
            }

            return aoFriendlyNamesWithSuffix;
        }

        /// <summary>
        /// Add an instance of a awarding organisation.
        /// </summary>
        /// <param name="suffix">Secure assess suffix. <example>XX</example></param>
        /// <param name="instanceUrl">Secure assess instance URL.</param>
        /// <returns>AwardingOrganisationDto.</returns>
        public AwardingOrganisationDto AddAwardingOrganisation(string suffix, string instanceUrl)
        {
            // The suffix must be exactly two characters. Null is returned for bad input, a host
            // mismatch or a failed lookup.
            if (string.IsNullOrEmpty(instanceUrl) || string.IsNullOrEmpty(suffix) || suffix.Length != 2)
            {
                return null;
            }

            var prefix = "xxxxxx";
            string clientName;
            try
            {
                var instance = _cmsLookup.GetSecureAssessUrl(prefix + suffix);

                var instanceUri = new Uri(instanceUrl);
                var subscribedInstanceUri = new Uri(instance);
                // Only hosts are compared, so a different scheme, port or path still matches.
                if (instanceUri.Host != subscribedInstanceUri.Host)
                {
                    return null;
                }
            }
            catch (CCoreException exception)
            {
                Logger.GetInstance().LogException(exception);

                return null;
            }

            _data.ChangeToPointAtSuffixIgnoreUnifiedClientMode(suffix);
            // ClientName is read after GetSecureAssessUrl ran for this suffix, as in
            // GetAOFriendlyNamesWithSuffix.
            clientName = _cmsLookup.ClientName;

            return new AwardingOrganisationDto
            {
                Name = clientName,
                Suffix = suffix,
            };
        }

        /// <summary>
        /// Attempts to find and load a customiser from file.
        /// </summary>
        /// <param name="filename">Name of the file to load.</param>
        /// <returns><see cref="AwardingOrganisationDto"/>; or <c>null</c> if no file was found.</returns>
        public AwardingOrganisationDto GetDeferredInstance(string filename)
        {
            AwardingOrganisationDto awardingOrganisation = null;

            try
            {
                // The file name is appended directly to the application base directory.
                var fullFilePath = AppDomain.CurrentDomain.BaseDirectory + filename;

                if (File.Exists(fullFilePath))
                {
                    var content = File.ReadAllText(fullFilePath);

                    var parameters = JsonConvert.DeserializeObject<CustomClientParameters>(content);
                    // Name, Url and Suffix are all required; otherwise null is returned. Read or
                    // parse errors are logged and also give null.
                    if (!string.IsNullOrEmpty(parameters.Name)
                        && !string.IsNullOrEmpty(parameters.Url)
                        && !string.IsNullOrEmpty(parameters.Suffix))
                    {
                        awardingOrganisation = new AwardingOrganisationDto
                        {
                            Instance = parameters.Url,
                            Name = parameters.Name,
                            Suffix = parameters.Suffix,
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.GetInstance().LogCriticalError(ex.Message);
            }

            return awardingOrganisation;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A suffix whose lookup throws is logged and skipped, and the remaining suffixes are still
        /// listed.
        /// </summary>
        private List<AwardingOrganisationDto> GetAOFriendlyNamesWithSuffix(List<string> suffixes)
        {
            List<AwardingOrganisationDto> aoFriendlyNamesWithSuffix = new List<AwardingOrganisationDto>();
            foreach (string suffix in suffixes)
            {
                try
                {
                    var prefix = "xxxxxx";
                    // gets the friendly name if a keyomatic call is successful, there could be more than one instance of keyomatic at a suffix level - handled in binder page
                     _cmsLookup.GetSecureAssessUrl(prefix + suffix);
                    string clientName = _cmsLookup.ClientName;
                   
                    aoFriendlyNamesWithSuffix.Add(new AwardingOrganisationDto { Name = clientName, Suffix = suffix });
                }
                catch (Exception ex)
                {
                    _logger.LogCriticalError("error while adding  AwardingOrganisation" + ex.ToString());
                }
            }

            return aoFriendlyNamesWithSuffix;
        }
        #endregion
    }
}
