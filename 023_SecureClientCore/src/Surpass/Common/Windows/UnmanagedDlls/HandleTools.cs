/*
 * Looks up kernel object information for a handle through the injected IKernel32's NtQueryObject:
 * either the object's name, such as a file path, or its type name, which is mapped to a
 * SystemHandleType. Every method allocates an unmanaged buffer inside the finally block of an
 * empty try within a constrained region, so the allocation cannot be interrupted before the
 * pointer is stored, and frees it in an outer finally. Passing IKernel32 through the constructor
 * lets the native calls be replaced.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using Surpass.Common.Windows.UnmanagedDlls.Enums;
using static Surpass.Common.Windows.UnmanagedDlls.Kernel32.Kernel32;

using SystemHandleType = Surpass.Common.Windows.UnmanagedDlls.Enums.SystemHandleType;
using NTStatus = Surpass.Common.Windows.UnmanagedDlls.Enums.NTStatus;

// ReSharper disable InconsistentNaming

namespace Surpass.Common.Windows.UnmanagedDlls
{
    public class HandleTools
    {
        private const int HandleTypeTokenCount = 27;

        /// <summary>
        /// The array position is cast directly to SystemHandleType, so the order must follow that
        /// enum; the explicit size of 27 forces the initializer to contain exactly 27 entries, and
        /// slots 0 and 1 are never matched.
        /// </summary>
        private static readonly string[] HandleTypeTokens =
            new string[HandleTypeTokenCount]
            {
                "",
                "",
                "Process",
                "Timer",
                "Type",
                "Thread",
                "KeyedEvent",
                "Mutant",
                "Section",
                "Event",
                "WaitablePort",
                "Semaphore",
                "WindowStation",
                "Desktop",
                "File",
                "Token",
                "Job",
                "ALPC Port",
                "EtwRegistration",
                "TpWorkerFactory",
                "IoCompletion",
                "UserApcReserve",
                "IRTimer",
                "DebugObject",
                "TmTx",
                "TmRM",
                "Session"
            };

        private readonly IKernel32 _kernel32;

        public HandleTools(IKernel32 kernel32)
        {
            _kernel32 = kernel32;
        }


        /// <summary>
        /// Returns true with the object's name when NtQueryObject succeeds and the name is
        /// non-empty; any other status gives false and an empty fileName.
        /// </summary>
        public bool GetFileNameFromHandle(IntPtr handle, out string fileName)
        {
            fileName = string.Empty;

            IntPtr pnileNameInfo = IntPtr.Zero;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                // The size of the name information varies, so we allocate a block
                // of memory for it...

                int dwSize = 0x268;

                NTStatus ntResult;
                RuntimeHelpers.PrepareConstrainedRegions();

                // To handle situation where execution may be aborted between the next
                // two lines, and the memory will leak 
                try
                {
                }
                finally
                {
                    pnileNameInfo = Marshal.AllocHGlobal(dwSize);
                }

                // The query starts with a 0x268-byte (616) buffer; on a length mismatch dwSize
                // receives the size required for the retry.
                ntResult = _kernel32.NtQueryObject(
                    handle,
                    ObjectInformationClass.ObjectNameInformation,
                    pnileNameInfo,
                    dwSize,
                    out dwSize);

                // Only one retry is made: freeing and reallocating inside the same finally block
                // means the pointer is never left referring to freed memory if execution is
                // aborted between the two steps.
                if (ntResult == StatusInfoLengthMismatch)
                {
                    // Free memory of initial allocation within a CER, 
                    // then create a new buffer and call NtQueryObject again.
                    RuntimeHelpers.PrepareConstrainedRegions();
                    try
                    {
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(pnileNameInfo);
                        pnileNameInfo = Marshal.AllocHGlobal(dwSize);
                    }

                    ntResult = _kernel32.NtQueryObject(
                        handle,
                        ObjectInformationClass.ObjectNameInformation,
                        pnileNameInfo,
                        dwSize,
                        out dwSize);
                }

                if (ntResult == NTStatus.StatusSuccess)
                {
                    // Characters are read from 8 bytes past the buffer start; for example a
                    // returned dwSize of 90 gives (90 - 9) / 2 = 40 characters.
                    fileName = Marshal.PtrToStringUni(
                        IntPtr.Add(pnileNameInfo, 8),
                        (dwSize - 9) / 2);

                    // File was not found if length is 0
                    return
                        (uint)fileName.Length > 0;
                }
            }
            finally
            {
                // FreeHGlobal does nothing for IntPtr.Zero, so this is also correct when the
                // allocation never happened.
                Marshal.FreeHGlobal(pnileNameInfo);
            }

            fileName = string.Empty;
            return false;
        }


        /// <summary>
        /// Fails when the type name cannot be read or does not appear in HandleTypeTokens.
        /// </summary>
        public bool GetHandleType(IntPtr handle, out SystemHandleType handleType)
        {
            var handleTypeToken = GetHandleTypeToken(handle);
            return GetHandleTypeByToken(handleTypeToken, out
                handleType);
        }

        private string GetHandleTypeToken(IntPtr handle)
        {
            // This call, with no buffer, is made only to learn the required length, and its status
            // is ignored.
            _kernel32.NtQueryObject(
                handle, ObjectInformationClass.ObjectTypeInformation, IntPtr.Zero, 0, out
                    int length);

            IntPtr buffer = IntPtr.Zero;

            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                try
                {
                }
                finally
                {
                    buffer = Marshal.AllocHGlobal(length);
                }

                if (_kernel32.NtQueryObject(
                        handle, ObjectInformationClass.ObjectTypeInformation, buffer, length, out length)
                    == NTStatus.StatusSuccess)
                {
                    // The buffer starts with a counted string: a 16-bit byte length at offset 0
                    // and a pointer to the characters at offset IntPtr.Size, so a length of 8
                    // bytes yields 4 characters, such as "File".
                    return Marshal.PtrToStringUni(
                        Marshal.ReadIntPtr(buffer, IntPtr.Size),
                        (ushort)Marshal.ReadInt16(buffer) / 2);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }

            // The empty string returned on failure never matches, because the search in
            // GetHandleTypeByToken starts at index 2.
            return string.Empty;
        }

        /// <summary>
        /// Linear, case-sensitive search over indexes 2 to 26; for example "File" is found at index
        /// 14 and returned as (SystemHandleType)14, while no match gives the default value and
        /// false.
        /// </summary>
        private bool GetHandleTypeByToken(string token, out SystemHandleType handleType)
        {
            int index = 2;
            while (index < HandleTypeTokenCount)
            {
                if (HandleTypeTokens[index] == token)
                {
                    handleType = (SystemHandleType)index;
                    return true;
                }

                index += 1;
            }

            handleType = default(SystemHandleType);
            return false;
        }
    }
}
