/*
 * Handler signature for cleanup-on-exit events, taking a sender and plain EventArgs.
 */
using System;

namespace SecureClientCore.Sync.JobRunner
{
    public delegate void CleanupOnExitEventHandler(object sender, EventArgs args);
}
