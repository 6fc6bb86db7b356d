/*
 * Product tab identifiers with explicit numbers that do not follow declaration order; casting to
 * int gives these exact values.
 */
namespace SecureClient.AdminConsole.Models
{
	public enum ProductTabType
    {
		Schedule = 6,
		Invigilate = 7,
		Mark = 8,
		Moderate = 9,
		Results = 18,
		ReMark = 33,
		Audit = 25,
		Tests = 3,
		TestForms = 4
	}
}
