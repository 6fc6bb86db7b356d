using System;
using System.Collections.Generic;
using SecureClientCore.Enums;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// Locks an authentication type (keycode, PIN) for a while once too many attempts in a row have failed.
    /// A successful attempt clears the count.
    /// </summary>
    public static class BruteForcePrevention
    {
        public const int MaximumFailedAttempts = 5;
        public const int LockoutSeconds = 60;

        private static readonly object Lock = new object();
        private static readonly Dictionary<AuthType, int> FailedAttempts = new Dictionary<AuthType, int>();
        private static readonly Dictionary<AuthType, DateTime> LockedUntil = new Dictionary<AuthType, DateTime>();

        /// <summary>The time source (UTC); tests may set it.</summary>
        internal static Func<DateTime> UtcNow = () => DateTime.UtcNow;

        public static bool IsLockedOut(AuthType authType)
        {
            return LockedOutDuration(authType) > 0;
        }

        /// <summary>
        /// The whole seconds left of the lockout (0 when not locked).
        /// </summary>
        public static int LockedOutDuration(AuthType authType)
        {
            lock (Lock)
            {
                DateTime until;
                if (!LockedUntil.TryGetValue(authType, out until))
                {
                    return 0;
                }

                var left = until - UtcNow();
                return left > TimeSpan.Zero ? (int)Math.Ceiling(left.TotalSeconds) : 0;
            }
        }

        public static void HandleFailedLogin(AuthType authType)
        {
            lock (Lock)
            {
                int failed;
                FailedAttempts.TryGetValue(authType, out failed);
                failed++;
                if (failed >= MaximumFailedAttempts)
                {
                    LockedUntil[authType] = UtcNow().AddSeconds(LockoutSeconds);
                    failed = 0;
                }

                FailedAttempts[authType] = failed;
            }
        }

        public static void HandleSuccessfulLogin(AuthType authType)
        {
            lock (Lock)
            {
                FailedAttempts.Remove(authType);
                LockedUntil.Remove(authType);
            }
        }
    }
}
