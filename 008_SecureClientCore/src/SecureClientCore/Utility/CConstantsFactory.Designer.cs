namespace SecureClientCore.Utility
{
    /// <summary>
    /// Creates a singleton constants factory
    /// </summary>
    public class CConstantsFactory : IConstantsFactory
    {
        private static IConstants m_constants;

        /// <summary>
        /// Constructs a new Constants instance
        /// </summary>
        /// <returns></returns>
        public IConstants GetConstants()
        {
            if (m_constants == null)
            {
                m_constants = new CConstants();
            }

            return m_constants;
        }
    }
}
