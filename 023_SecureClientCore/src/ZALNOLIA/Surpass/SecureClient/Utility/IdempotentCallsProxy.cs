/*
 * Runs an action for a key only if no call with an equal key is already running, and silently
 * skips the duplicate otherwise. The key is added under a lock before the action runs and removed
 * in a finally block afterwards, so an action that throws does not leave its key blocked.
 */
using System;
using System.Collections.Generic;

namespace ZALNOLIA.Surpass.SecureClient.Utility
{
    public class IdempotentCallsProxy<TKey>
    {
        private readonly object _hashsetLock = new object();
        private readonly HashSet<TKey> _datas = new HashSet<TKey>();

        public void Call(TKey key, Action call)
        {
            if (call == null)
            {
                throw new ArgumentException("Cannot perform operation on null method");
            }
            object monitor = _hashsetLock;
            lock (monitor)
            {
                if (!_datas.Add(key))
                {
                    return;
                }
            }
            try
            {
                call();
            }
            finally
            {
                monitor = _hashsetLock;
                lock (monitor)
                {
                    _datas.Remove(key);
                }
            }
        }
    }
}
