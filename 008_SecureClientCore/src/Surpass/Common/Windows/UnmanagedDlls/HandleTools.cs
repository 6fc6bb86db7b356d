namespace Surpass.Common.Windows.UnmanagedDlls
{
    using Surpass.Common.Windows.UnmanagedDlls.Enums;

    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;

    /// <summary>
    /// Methods for working with handles.   
    /// </summary>
    public partial class HandleTools
    {
        /// <summary>
        /// Must equal the length of HandleTypeTokens. Each token's index is cast straight to
        /// SystemHandleType, so positions must keep that numbering.
        /// </summary>
        private const int HandleTypeTokenCount = 27;

        private static readonly string[] HandleTypeTokens;

        private readonly IKernel32 _kernel32;

        /// <summary>
        /// Initializes a new instance of the <see cref="HandleTools"/> class.   
        /// </summary>
        public HandleTools(IKernel32 kernel32)
        {
            this._kernel32 = kernel32;
        }

        /// <summary>
        /// Static constructor to build up the type token array.   
        /// </summary>
        static HandleTools()
        {
            // Entries 0 and 1 are skipped by the lookup. The "Unknown N" placeholders keep later
            // tokens at their enum positions.
            HandleTypeTokens = new string[HandleTypeTokenCount]
                {
                    string.Empty,
                    string.Empty,
                    "File",
                    "Directory",
                    "SymbolicLink",
                    "Token",
                    "Process",
                    "Thread",
                    "Unknown 8",
                    "Unknown 9",
                    "DebugObject",
                    "Event", 
                    "Mutant", 
                    "Unknown 13", 
                    "Unknown 14",
                    "Semaphore",
                    "Timer",
                    "Unknown 17",
                    "Unknown 18",
                    "Unknown 19",
                    "Unknown 20",
                    "Section",
                    "Key",
                    "Port",
                    "WaitablePort",
                    "Unknown 25",
                    "Unknown 26"
                };
        }

        /// <summary>
        /// Gets the file name from a handle.   
        /// </summary>
        /// <param name="handle">The handle to match back to an open file</param>
        /// <param name="fileName">The name of the file for the given handle</param>
        /// <returns>True if successful, otherwise false</returns>
        [ResourceExposure(ResourceScope.None)]
        public bool GetFileNameFromHandle(IntPtr handle, out string fileName)
        {
            // The loop body always exits on its first pass, by break or return. The query is
            // retried at most once, using the size the first call reported.
            bool success = false;
            IntPtr ptrObjectName = IntPtr.Zero;
            int objectNameBufferSize = PreambleObjectNameBufferSize;
            var status = NTStatus.InfoLengthMismatch;

            while (true)
            {
                // Allocating inside an empty try's finally within a constrained region means an
                // asynchronous abort cannot fall between allocation and assignment. The outer
                // finally can then always free the buffer.
                RuntimeHelpers.PrepareConstrainedRegions();
                try
                {
                    // Allocate some memory ready for the unmanaged call to NtQueryObject
                    RuntimeHelpers.PrepareConstrainedRegions();
                    try
                    {
                    }
                    finally
                    {
                        ptrObjectName = Marshal.AllocHGlobal(objectNameBufferSize);
                    }

                    // Call the function that will provide the name for the handle
                    status = this._kernel32.NtQueryObject(handle, ObjectInformationClass.ObjectNameInformation, ptrObjectName, objectNameBufferSize, out objectNameBufferSize);

                    // Check the return value
                    if (status == NTStatus.InfoLengthMismatch)
                    {
                        RuntimeHelpers.PrepareConstrainedRegions();
                        try
                        {
                            // The buffer was too small, we need a bigger buffer
                        }
                        finally
                        {
                            // Free up any memory we have already allocated for our original call
                            Marshal.FreeHGlobal(ptrObjectName);

                            // Now try again with hopefully some more memory available to us.
                            ptrObjectName = Marshal.AllocHGlobal(objectNameBufferSize);
                        }

                        // If this retry also fails, the method returns false with an empty
                        // fileName.
                        status = this._kernel32.NtQueryObject(handle, ObjectInformationClass.ObjectNameInformation, ptrObjectName, objectNameBufferSize, out objectNameBufferSize);
                    }

                    // objectNameBufferSize now holds the returned length. The name length is the
                    // bytes past the offset divided by 2 for UTF-16, e.g. 100 bytes give 50
                    // characters.
                    if (status != NTStatus.Success) 
                    {
                        break;
                    }

                    // Create a string out of the memory we allocated
                    fileName = Marshal.PtrToStringUni((IntPtr)((long)ptrObjectName + PreambleObjectNameLocationOffset), (objectNameBufferSize - PreambleObjectNameLocationOffset) / 2);

                    // The string will be an FQ name to a file, e.g \Device\HarddiskVolume5\Windows\System32\en-US\notepad.exe.mui
                    success = fileName.Length > 1;
                    // The name was copied into a managed string, so the finally below may free the
                    // buffer after returning. Names of one character or fewer count as failure.
                    return success;
                }
                finally
                {
                    // Free up the memory we allocated to make the call
                    Marshal.FreeHGlobal(ptrObjectName);
                }
            }

            // Some error occurred and we were not able to do anything
            fileName = string.Empty;

            return success;
        }

        /// <summary>
        /// Gets the handle type.   
        /// </summary>
        /// <param name="handle">The handle to get the type for</param>
        /// <param name="handleType">The type of handle that is required</param>
        /// <returns>True if successful, else false</returns>
        public bool GetHandleType(IntPtr handle, out SystemHandleType handleType)
        {
            // Returns false with Unknown when the query fails or the token is not in the table.
            string token = this.GetHandleTypeToken(handle);
            return GetHandleTypeFromToken(token, out handleType);
        }

        /// <summary>
        /// Given a file handle this method will return the token for the type of handle it is.   
        /// </summary>
        /// <param name="handle">The file handle, same as could be returned from the CreateFile method</param>
        /// <returns>The handle toke, e.g. File, Directory, Key etc</returns>
        private string GetHandleTypeToken(IntPtr handle)
        {
            int returnLength;

            var query = this._kernel32.NtQueryObject(handle, 
                ObjectInformationClass.ObjectTypeInformation, 
                IntPtr.Zero, 
                0, 
                out returnLength);

            // This call will always return an error, but what we need is the return Length.
            // Now create a buffer big enough to hold the data we actually want to get.
            var ptrHandleTokenName = IntPtr.Zero;
            // Same constrained-region allocation pattern as in GetFileNameFromHandle.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                try
                {
                }
                finally
                {
                    ptrHandleTokenName = Marshal.AllocHGlobal(returnLength);
                }

                // Do the query
                if (this._kernel32.NtQueryObject(handle, 
                    ObjectInformationClass.ObjectTypeInformation, 
                    ptrHandleTokenName, 
                    returnLength, 
                    out returnLength) == NTStatus.Success)
                {
                    // Reads a null-terminated UTF-16 string at HandleNameTokenOffset. It is copied
                    // before the finally frees the buffer.
                    return Marshal.PtrToStringUni((IntPtr)((long)ptrHandleTokenName + HandleNameTokenOffset));
                }
            }
            finally
            {
                // Need to free up the memory we allocated 
                Marshal.FreeHGlobal(ptrHandleTokenName);
            }

            return string.Empty;
        }

        /// <summary>
        /// Given a handle token string e.g. File this method will return the enum that best
        /// describes this e.g. SystemHandleType.OB_TYPE_FILE
        /// </summary>
        /// <param name="token">The string token for the handle type, e.g. File</param>
        /// <param name="handleType">The matching enum that describes the string token</param>
        /// <returns>True if found, otherwise false</returns>
        private bool GetHandleTypeFromToken(string token, out SystemHandleType handleType)
        {
            // Starts at 2 to skip the two empty entries, so an empty token never matches. The
            // first match wins.
            for (var index = 2; index < HandleTypeTokenCount; index++)
            {
                if (HandleTypeTokens[index] != token)
                {
                    continue;
                }

                handleType = (SystemHandleType)index;
                return true;
            }

            handleType = SystemHandleType.Unknown;
            return false;
        }
    }
}
