/*
 * Contract for awarding organisation records: listing those for the current machine, adding one
 * from a suffix and instance URL, and reading a deferred instance by file name.
 */
using SecureClient.AdminConsole.Models;

using System.Collections.Generic;

namespace SecureClient.AdminConsole.Interfaces
{
	public interface IAwardingOrganisationService
	{
		IEnumerable<AwardingOrganisationDto> GetListOfOrganisationsForCurrentMachine();
		AwardingOrganisationDto AddAwardingOrganisation(string suffix, string instanceUrl);
		AwardingOrganisationDto GetDeferredInstance(string filename);
	}
}
