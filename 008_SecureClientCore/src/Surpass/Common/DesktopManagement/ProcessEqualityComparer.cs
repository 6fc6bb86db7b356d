/*
 * Compares processes only by Id, so separate wrappers around one process count as equal in sets
 * and lookups. A null argument, even on both sides, makes them unequal.
 */
using System.Collections.Generic;

namespace Surpass.Common.DesktopManagement
{
    public class ProcessEqualityComparer : IEqualityComparer<IProcess>
    {
        /// <inheritdoc />
        public bool Equals(IProcess x, IProcess y)
        {
            if (x == null || y == null)
            {
                return false;
            }

            return x.Id == y.Id;
        }

        /// <inheritdoc />
        public int GetHashCode(IProcess obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
