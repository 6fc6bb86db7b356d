using System.Runtime.CompilerServices;

namespace SecureClientCore.Utility
{
    public partial class CFlashArguments
    {
        /// <summary>
        /// The class name the arguments log under.
        /// </summary>
        private static class ClassNames
        {
            public const string CFlashArguments = nameof(Utility.CFlashArguments);
        }

        /// <summary>
        /// The calling method's name.
        /// </summary>
        private static class MiscHelper
        {
            public static string GetMethodName([CallerMemberName] string memberName = "")
            {
                return memberName;
            }
        }

        /// <summary>
        /// The calling line's number.
        /// </summary>
        private static class LineNumbers
        {
            public static string GetLineNumberString([CallerLineNumber] int lineNumber = 0)
            {
                return lineNumber.ToString();
            }

            public static int GetLineNumberInt([CallerLineNumber] int lineNumber = 0)
            {
                return lineNumber;
            }
        }
    }
}
