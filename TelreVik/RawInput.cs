using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace TelreVik
{
    public class RawInput: IRawInput
    {
        private const ushort UsagePageGeneric = 0x01;
        private const ushort UsageKeyboard = 0x06;
        private const uint RidevRemove = 0x00000001;
        private const int UnregisteringRetryCount = 10;
        private const int UnregisteringRetryInterval = 500; // msec

        //We don't care other members, if you need to use this struct
        //define other members as well
        private struct RawInputDevice
        {
            internal ushort UsagePage;
            internal ushort Usage;
            internal uint Flags;
            internal IntPtr Target;
        }

        [DllImport("user32", EntryPoint = "RegisterRawInputDevices", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool RegisterRawInputDevices(RawInputDevice[] pRawInputDevice, uint uiNumDevices, uint cbSize);

        [DllImport("user32", EntryPoint = "GetRegisteredRawInputDevices", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern uint GetRegisteredRawInputDevices([In, Out] RawInputDevice[] inputDeviceList, [In, Out] ref uint puiNumDevices, [In] uint cbSize);

        public RawInput()
        {
        }

        public void UnregisterKeyborardDevice()
        {
            // A separate thread keeps the caller from blocking during up to ten 500 ms waits.
            Thread thread = new Thread(UnregisterKeyborardThread); // You can also use Task.Factory.StartNew with a 3rd argument that contains option for long-running (that will spawn a new separate thread)
            thread.Start();
        }

        private int GetRegisteredDeviceCount()
        {
            uint count;
            // An empty array with count 0 makes the call report only the number of registrations
            // in count.
            var dummy = new RawInputDevice[0];
            count = 0;

            GetRegisteredRawInputDevices(dummy, ref count, (uint)Marshal.SizeOf(default(RawInputDevice)));

            return checked((int)count);
        }

        private void UnregisterKeyborardThread()
        {
            bool registrationSuccessful = false;
            uint keyboardRawDevice;

            int count = 0;
            do
            {
                // The count covers all registered usages, not just keyboards.
                keyboardRawDevice = (uint)GetRegisteredDeviceCount();
                if (keyboardRawDevice > 0)
                {
                    //Now try to disable keyboard raw device
                    var inputDevice = new RawInputDevice[1];
                    inputDevice[0].UsagePage = UsagePageGeneric;
                    inputDevice[0].Usage = UsageKeyboard;

                    inputDevice[0].Flags = RidevRemove;
                    inputDevice[0].Target = IntPtr.Zero;

                    // RIDEV_REMOVE requires a null target; the return value is kept to tell our
                    // own removal from an empty start.
                    registrationSuccessful = RegisterRawInputDevices(inputDevice, (uint)inputDevice.Length, (uint)Marshal.SizeOf(inputDevice[0]));
                }
                else
                {
                    //If we haven't any keyboard device, check if that's because of own operations, if it's break
                    if (registrationSuccessful == true)
                    {
                        // Stops early only once our removal succeeded and nothing remains;
                        // otherwise it retries until ten passes (about 5 s) are used up.
                        break;
                    }
                }

                Thread.Sleep(UnregisteringRetryInterval);
                count++;
            }
            while (count < UnregisteringRetryCount);
        }


    }
}
