/*
 * Declares an empty internal class that has no members or behavior.
 */
using SecureClient.Common;
using SecureClient.Common.Localization;

internal class Module1
{
}
