using TelreVik;
using TelreVik.Models;
using Xunit;

namespace Libraries.Tests
{
    public class LockDownTests
    {
        [Fact]
        public void EscapeSequenceReachesSubscribersAndCallsWithoutALockDownAreHarmless()
        {
            ILockDownClass lockDown = new LockDownClass();
            var pressed = 0;
            lockDown.CtrlAltBLPressed += () => pressed++;

            ((LockDownClass)lockDown).RaiseCtrlAltBLPressed();
            lockDown.setShortCutsList(new[] { new ShortCut() });

            Assert.Equal(1, pressed);
            Assert.False(lockDown.checkCtrlFileAttach());
            Assert.False(lockDown.stopLockDown());
        }
    }
}
