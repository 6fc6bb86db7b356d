/*
 * Holds nine string fields for one item node as plain text, with no parsing or validation, so each
 * value stays a string until a caller converts it.
 */
namespace SecureClientCore.Sync.JobRunner.Jobs
{
	using Data;
	using Data.ODataActions;
	using IO;
	using Logging;
	using Networking;
	using Parsers;
	using Surpass.Common.Encryption;
	using Surpass.Common.RSA;
	using System.Security.Cryptography;
	using Utility;

	/// <summary>
	/// The fields are public, mutable and given no initial values, so any field left unassigned
	/// reads as null.
	/// </summary>
	internal class CItemAttributesOfItemNode
    {
        public string ItemIdString;

        public string UserAttemptedString;

        public string ViewingTimeString;

        public string UserMarkString;

        public string FlaggedString;

        public string ItemVersionString;

        public string MediaPlaysString;

        public string SessionIndexString;

        public string CallIndexString;
    }
}
