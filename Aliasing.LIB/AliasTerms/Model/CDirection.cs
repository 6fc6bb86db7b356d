namespace Aliasing.LIB.AliasTerms.Model
{
    /// <summary>
    /// Class to hold directions terms/definitions
    /// </summary>
    internal static class CDirection
    {
        /// <summary>
        /// Constant for Right to Left directions
        /// </summary>
        public const string RTL = "1";

        /// <summary>
        /// Constant for Left to Right directions
        /// </summary>
        public const string LTR = "0";
    }

}
