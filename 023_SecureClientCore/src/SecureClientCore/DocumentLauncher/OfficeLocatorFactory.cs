/*
 * Creates an OfficeLocator wired to a new concrete registry key factory.
 */
namespace SecureClientCore.DocumentLauncher
{
    internal class OfficeLocatorFactory : IOfficeLocatorFactory
    {
        public IOfficeLocator GetOfficeLocator() => 
            new OfficeLocator(new RegistryAbstraction.RegistryKeyFactory());
    }
}
