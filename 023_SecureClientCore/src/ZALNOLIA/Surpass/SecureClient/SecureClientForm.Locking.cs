using ZALNOLIA.Surpass.SecureClient.Enums;
using ZALNOLIA.Surpass.SecureClient.ExternalTools.Extensions;

namespace ZALNOLIA.Surpass.SecureClient
{
    public partial class SecureClientForm
    {
        /// <summary>Whether the exam has the machine locked down.</summary>
        public bool IsLockedDown => _lockedDown == LockingMode.Locked;

        /// <summary>
        /// The delivery page's lockMode / unlockMode for the window this form works for (HTML delivery):
        /// starts or stops the lockdown and switches the window with it.
        /// </summary>
        public void SetLockingModeFromPage(LockingMode mode)
        {
            if (mode == LockingMode.Locked)
            {
                StartLockDown();
            }
            else
            {
                StopLockDown();
            }

            SecureClientExtensions.LockdownModeSwitcher(_popUpOwner, _helperMethods, mode, LockingState.Hard, _commsLayerHandler);
        }

        /// <summary>Ends the lockdown when the window this form works for closes.</summary>
        public void StopLockDownOnClose()
        {
            if (IsLockedDown)
            {
                StopLockDown();
            }
        }

        /// <summary>
        /// Switches the window in or out of lockdown as the delivery layer asks.
        /// </summary>
        private void SetSecureClientLockingMode(LockingMode mode, LockingState state)
        {
            SecureClientExtensions.LockdownModeSwitcher(this, _helperMethods, mode, state, _commsLayerHandler);
        }
    }
}
