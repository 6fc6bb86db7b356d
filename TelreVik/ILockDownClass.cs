using System.Collections.Generic;
using TelreVik.Models;

namespace TelreVik
{
    /// <summary>Defines an interface that will allow LockDown Cs to lock down system.</summary>
    public interface ILockDownClass
    {
        bool startLockDown();
        bool stopLockDown();
        bool checkCtrlFileAttach();
        void setShortCutsList(System.Collections.Generic.IEnumerable<TelreVik.Models.ShortCut> shortCutList);
        event CtrlAltBLPressedEventHandler CtrlAltBLPressed;
        /// <summary>
        /// Raised with no arguments; subscribers only learn that the sequence occurred.
        /// </summary>
        public delegate void CtrlAltBLPressedEventHandler();
    }
}
