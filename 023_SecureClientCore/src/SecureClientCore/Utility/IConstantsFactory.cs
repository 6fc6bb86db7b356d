using Autofac;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// IConstantsFactory contract
    /// </summary>
    public interface IConstantsFactory
    {
        /// <summary>
        /// Supplies the IConstants instance that callers read settings from.
        /// </summary>
        IConstants GetConstants();
    }
}
