/*
 * Creates OfficeLocator instances backed by the concrete RegistryKeyFactory.
 */
using SecureClientCore.RegistryAbstraction;

namespace SecureClientCore.DocumentLauncher
{
    internal class OfficeLocatorFactory : IOfficeLocatorFactory
    {


        public IOfficeLocator GetOfficeLocator()
        {
            return new OfficeLocator(new RegistryKeyFactory());
        }

    }
}
