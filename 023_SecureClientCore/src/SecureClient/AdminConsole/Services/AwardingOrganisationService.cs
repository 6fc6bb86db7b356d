/*
 * Builds awarding organisation entries in three ways: from the folder names under the
 * application's clients directory, from a suffix and instance URL being added, or from a JSON
 * parameter file. For a suffix, the code appends it to a fixed URL prefix and passes the result to
 * the CMS lookup, then reads the organisation's name from the lookup's ClientName, so that read
 * depends on the call just before it. Adding an organisation also repoints the data layer at the
 * new suffix, but only once the looked-up host matches the given instance. Most failures are
 * logged and turned into empty lists or null rather than thrown.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SecureClient.AdminConsole.Interfaces;
using SecureClient.AdminConsole.Models;
using SecureClient.Common;
using SecureClientCore;
using SecureClientCore.Data;
using SecureClientCore.Logging;
using SecureClientCore.Utility;

namespace SecureClient.AdminConsole.Services
{
    public class AwardingOrganisationService : IAwardingOrganisationService
    {
        /// <summary>
        /// Subfolder of the application base directory whose child folders each name one
        /// organisation suffix.
        /// </summary>
        public const string ClientsFolder = "clients";

        private readonly ILogger _logger;

        private readonly IKeycodeCmsLookup _cmsLookup;

        private readonly IData _data;
        private readonly IFileSystemHelper _fileSystem;

        public AwardingOrganisationService(ILogger logger, IKeycodeCmsLookup cmsLookup, IData data, IFileSystemHelper fileSystem)
        {
            _logger = logger;
            _cmsLookup = cmsLookup;
            _fileSystem = fileSystem;
            _data = data;
        }

        public IEnumerable<AwardingOrganisationDto> GetListOfOrganisationsForCurrentMachine()
        {
            var folderNames = new List<string>();
            var organisations = new List<AwardingOrganisationDto>();
            try
            {
                // The path is built by plain string concatenation with a backslash separator.
                var orgDirectory = AppDomain.CurrentDomain.BaseDirectory + $@"\{ClientsFolder}";
                var results = _fileSystem.GetDirectories(orgDirectory);
                for (var i = 0; i < results.Length; i++)
                {
                    var dir = results[i];
                    // Only the last path segment is kept, and it becomes a suffix for the lookup
                    // below.
                    folderNames.Add(_fileSystem.GetFileName(dir));
                }

                organisations = LookUpSuffixes(folderNames);

            }
            catch (Exception e)
            {
                // A failure reading the directory is logged and the empty list is returned, so
                // callers cannot tell it from a machine with no organisation folders.
                _logger.LogCriticalError("Error in GetListOfOrganisationsForCurrentMachine " + e.Message, "D1550AE8-28E6-4CCD-A5E5-367D1E544CEE",
                    "Action");
            }
            return organisations;
        }

        public AwardingOrganisationDto AddAwardingOrganisation(string suffix, string instanceUrl)
        {
            // Suffix must be exactly four characters; for example, a five-character suffix or an
            // empty URL returns null before any lookup.
            if (string.IsNullOrEmpty(instanceUrl) || string.IsNullOrEmpty(suffix) || suffix.Length != 4)
                return null;

            var suffixUrl = $"https://awardingorgs.surpass.eu{suffix}";
            try
            {
                var url = _cmsLookup.GetSecureAssessUrl(suffixUrl);
                var instance = new Uri(instanceUrl);
                var cmsInstance = new Uri(url);
                // Only hosts are compared, so scheme, port and path differences between the two
                // URLs are ignored.
                if (instance.Host != cmsInstance.Host)
                {
                    return null;
                }
            }
            catch (CCoreException e)
            {
                Logger.GetInstance().LogException(e, "14BBFE55-D52B-4954-A158-6CBB5F3AD5EE", "Action");
                return null;
            }

            // The switch happens only after the host check passes, so a rejected suffix leaves the
            // current target unchanged.
            _data.ChangeToPointAtSuffixIgnoreUnifiedClientMode(suffix);

            // The name is read from the lookup object's state after the call above.
            var name = _cmsLookup.ClientName;

            return new AwardingOrganisationDto { Name = name, Suffix = suffix };
        }

        public AwardingOrganisationDto GetDeferredInstance(string filename)
        {
            AwardingOrganisationDto settings = null;
            try
            {
                // filename is joined to the base directory by plain concatenation.
                var filePath = AppDomain.CurrentDomain.BaseDirectory + filename;

                if (System.IO.File.Exists(filePath))
                {
                    var customParams =
                        JsonConvert.DeserializeObject<CustomClientParameters>(System.IO.File.ReadAllText(filePath));
                    // All three values must be non-empty; otherwise, or if the file is missing,
                    // null is returned. A file holding a JSON null leaves customParams null, so
                    // this access throws and the catch below logs it.
                    if (!string.IsNullOrEmpty(customParams.Name) &&
                        !string.IsNullOrEmpty(customParams.Url) &&
                        !string.IsNullOrEmpty(customParams.Suffix))
                    {
                        settings = new AwardingOrganisationDto
                        {
                            Instance = customParams.Url,
                            Name = customParams.Name,
                            Suffix = customParams.Suffix,
                        };
                    }
                }
            }
            catch (Exception e)
            {
                Logger.GetInstance().LogCriticalError(e.Message, "B9C471B9-4DFE-4D08-BBA4-2AEEFDA55EDF", "Action");
            }

            return settings;
        }

        private List<AwardingOrganisationDto> LookUpSuffixes(List<string> suffixes)
        {
            var organisations = new List<AwardingOrganisationDto>();

            // A failing suffix is logged and skipped, so the result can hold fewer entries than
            // there are folders.
            foreach (var suffix in suffixes)
            {
                try
                {
                    var suffixUrl = $"https://awardingorgs.surpass.eu{suffix}";
                    _cmsLookup.GetSecureAssessUrl(suffixUrl);

                    // The URL returned above is discarded; only the name left on the lookup object
                    // is used.
                    var name = _cmsLookup.ClientName;

                    organisations.Add(new AwardingOrganisationDto { Name = name, Suffix = suffix });
                }
                catch (Exception e)
                {
                    _logger.LogCriticalError("Error in GetListOfOrganisationsForCurrentMachine " + e.ToString(), "CFA1EE70-3512-4CEA-B2F4-E1F3D0545037",
                        "Action");
                }
            }
            return organisations;
        }
    }
}
