using SecureClientCore.RegistryAbstraction;
using System.Management;

namespace SecureClientCore.Local.AntiCheat
{
    /// <summary>
    /// Start and Stop are the only members; any thread lifetime is owned by the implementation.
    /// </summary>
    public interface IAntiCheatController
    {
        /// <summary>
        /// Starts AntiCheat Monitor and Killer Threads
        /// </summary>
        void Start();

        /// <summary>
        /// Stops AntiCheat Monitor and Killer Threads
        /// This will need to be called when stopping the Service by Timeout or Finish\Problems
        /// </summary>
        void Stop();
    }
}
