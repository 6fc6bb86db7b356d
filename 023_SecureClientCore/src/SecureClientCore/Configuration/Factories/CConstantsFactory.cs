/*
 * Hands out one lazily created CConstants; the cached field is static, so every factory instance
 * shares the same object.
 */
using SecureClientCore.Utility;

namespace SecureClientCore.Configuration.Factories
{
    public class CConstantsFactory : IConstantsFactory
    {
        private static IConstants m_constants;

        public IConstants GetConstants()
        {
            if (m_constants == null)
                m_constants = new CConstants();

            return m_constants;
        }
    }
}
