/*
 * Finds a file handle owned by the current process whose path satisfies a caller predicate, and
 * closes it. It first snapshots the system-wide handle table with NtQuerySystemInformation,
 * growing the buffer until the call stops reporting a length mismatch. It then walks the entries
 * and keeps only those that belong to this process, are of type File and have a readable name.
 * Type and name lookups go through HandleTools, which is built from the same factory's kernel32
 * wrapper. At most one handle is closed per call.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Surpass.Common.Windows.UnmanagedDlls;
using Surpass.Common.Windows.UnmanagedDlls.Enums;

namespace ZALNOLIA.Surpass.SecureClient.Utility
{
    public class CloseVisitedLinks
    {
        /// <summary>
        /// Receives the path that HandleTools reads from a file handle; returning true marks that
        /// handle to be closed.
        /// </summary>
        public delegate bool VisitedLinksPredicate(string devicePath);
        private readonly IUnmanagedDllFactory _dllFactory;
        private readonly HandleTools _handleTools;

        public CloseVisitedLinks(IUnmanagedDllFactory dllFactory)
        {
            _dllFactory = dllFactory;
            _handleTools = new HandleTools(dllFactory.GetUnmanagedDll<IKernel32>());
        }

        public bool TryCloseHandle(VisitedLinksPredicate predicate)
        {
            IKernel32 kernel = _dllFactory.GetUnmanagedDll<IKernel32>();
            INtdll ntdll = _dllFactory.GetUnmanagedDll<INtdll>();
            Process currentProcess = Process.GetCurrentProcess();
            // The initial buffer is 64 KB; the loop below enlarges it when the table does not fit.
            int handleInfoSize = 0x10000;
            IntPtr handlePointer = IntPtr.Zero;

            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                // Allocating inside the finally block of an empty try keeps a thread abort from
                // separating the allocation from its assignment to handlePointer, so the outer
                // finally frees what was allocated.
                RuntimeHelpers.PrepareConstrainedRegions();
                try
                {
                }
                finally
                {
                    handlePointer = Marshal.AllocHGlobal(handleInfoSize);
                }

                NTStatus result = ntdll.NtQuerySystemInformation(
                    SystemInformationClass.SystemHandleInformation,
                    handlePointer,
                    handleInfoSize,
                    out int nLength);

                while (result == NTStatus.InfoLengthMismatch)
                {
                    // Adds 4 KB to the reported size and rounds down to a 4 KB multiple. For
                    // example, nLength 70000 gives 70000 + 4096 = 74096, and 74096 & -4096 =
                    // 73728.
                    handleInfoSize = (nLength + 0x1000) & -0x1000;
                    RuntimeHelpers.PrepareConstrainedRegions();
                    try
                    {
                    }
                    finally
                    {
                        // Freeing and reallocating in one finally block means an abort cannot
                        // leave handlePointer pointing at freed memory.
                        Marshal.FreeHGlobal(handlePointer);
                        handlePointer = Marshal.AllocHGlobal(handleInfoSize);
                    }

                    result = ntdll.NtQuerySystemInformation(
                        SystemInformationClass.SystemHandleInformation,
                        handlePointer,
                        handleInfoSize,
                        out nLength);
                }

                if (result == NTStatus.Success)
                {
                    // The buffer starts with the entry count, and the entries follow from offset
                    // 8, one SystemHandleEntry after another.
                    int handleCount = Marshal.ReadInt32(handlePointer);
                    long offset = 8;
                    int structSize = Marshal.SizeOf(typeof(SystemHandleEntry));

                    for (long i = 0; i < handleCount; ++i)
                    {
                        SystemHandleEntry handleEntry =
                            (SystemHandleEntry)
                            Marshal.PtrToStructure(new IntPtr((long)handlePointer + offset),
                                typeof(SystemHandleEntry));
                        offset += structSize;
                        IntPtr objHandle = (IntPtr)handleEntry.HandleValue;

                        // The table lists handles of every process; only those owned by this
                        // process are usable with CloseHandle here.
                        if (handleEntry.OwnerPid != currentProcess.Id)
                        {
                            continue;
                        }

                        if (!_handleTools.GetHandleType(objHandle, out SystemHandleType type))
                        {
                            continue;
                        }

                        if (type != SystemHandleType.File)
                        {
                            continue;
                        }

                        if (!_handleTools.GetFileNameFromHandle(objHandle, out string name)
                            || string.IsNullOrEmpty(name))
                        {
                            continue;
                        }

                        if (!predicate(name))
                        {
                            continue;
                        }

                        // Returns as soon as one handle closes; if CloseHandle fails, the scan
                        // moves on to the next match.
                        if (kernel.CloseHandle(objHandle))
                        {
                            return true;
                        }
                    }
                }
            }
            finally
            {
                // Frees the last buffer on every exit path, including the early return true.
                Marshal.FreeHGlobal(handlePointer);
            }

            // Reached when the query ends with any status other than success or a length mismatch,
            // or when no matching handle was closed.
            return false;
        }
    }
}
