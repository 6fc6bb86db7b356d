using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Provides access to information about file locking.
/// </summary>
public class FileLockInfo
{
    private enum RM_APP_TYPE
    {
        RmUnknownApp = 0,
        RmMainWindow = 1,
        RmOtherWindow = 2,
        RmService = 3,
        RmExplorer = 4,
        RmConsole = 5,
        RmCritical = 1000
    }

    private struct RM_UNIQUE_PROCESS
    {
        public int dwProcessId;
        public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
    }

    // ReSharper disable InconsistentNaming
    private const int CCH_RM_MAX_APP_NAME = 255;
    private const int CCH_RM_MAX_SVC_NAME = 63;

    /// <summary>
    /// Sequential layout with Unicode strings keeps field order and the fixed-length name buffers
    /// in step with the native record that Restart Manager fills.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct RM_PROCESS_INFO
    {
        public RM_UNIQUE_PROCESS Process;

        /// <summary>
        /// SizeConst counts the terminating null as well, so a 255-character limit needs a
        /// 256-character buffer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_APP_NAME + 1)] 
        public string strAppName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_SVC_NAME + 1)]
        public string strServiceShortName;

        public RM_APP_TYPE ApplicationType;
        public uint AppStatus;
        public uint TSSessionId;

        [MarshalAs(UnmanagedType.Bool)]
        public bool bRestartable;
    }
    
    [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
    private static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

    [DllImport("rstrtmgr.dll")]
    private static extern int RmEndSession(uint pSessionHandle);

    [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
    private static extern int RmRegisterResources(uint pSessionHandle,
                                                  uint nFiles,
                                                  string[] rgsFilenames,
                                                  uint nApplications,
                                                  [In] RM_UNIQUE_PROCESS[] rgApplications,
                                                  uint nServices,
                                                  string[] rgsServiceNames);

    [DllImport("rstrtmgr.dll")]
    private static extern int RmGetList(uint dwSessionHandle,
                                        out uint pnProcInfoNeeded,
                                        ref uint pnProcInfo,
                                        [In, Out] RM_PROCESS_INFO[] rgAffectedApps,
                                        ref uint lpdwRebootReasons);

    /// <summary>
    /// Find out what process(es) have a lock on the specified file.
    /// </summary>
    /// <param name="path">Path of the file.</param>
    /// <returns>Processes locking the file</returns>
    /// <remarks>See also:
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa373661(v=vs.85).aspx
    /// http://wyupdate.googlecode.com/svn-history/r401/trunk/frmFilesInUse.cs
    /// 
    /// </remarks>
    public static List<string> GetLockingProcesses(string path)
    {
        uint handle;
        // A new GUID gives each call its own session key, so sessions started at the same time do
        // not share a key.
        string key = Guid.NewGuid().ToString();
        List<string> processes = new List<string>();
        // A failed start leaves no session to end, so the throw comes before the try/finally.
        int res = RmStartSession(out handle, 0, key);
        if (res != 0)
        {
            throw new Exception("Could not begin restart session.  Unable to determine file locker.");
        }

        try
        {
            string[] pathArray = new string[] { path };
            res = RmRegisterResources(handle, (uint)pathArray.Length, pathArray, 0, null, 0, null);
            if (res != 0)
            {
                throw new System.Exception("Could not register resource.");                
            }
            
            //Note this code assumes you have already bumped into a sharing violation or "The requested operation was aborted" type 
            //issue. The architecture of Restart Manager requires you to go through this cycle of "Try(IOException ex)", 
            //Register, and GetList. Essentially you ask Restart Manager which processes are actually using the file.
            //
            //You have a few options for handling this:
            //1) Let the user decide what to do.
            //2) Automatically shut down the processes that are using the file using the RmShutdown API function call.
            //3) Force close the process(es) yourself, using Process.CloseMainWindow() or Process.Kill().
            //Note that Restart Manager doesn't actually close any processes unless you specifically call the RmShutdown API function call.
            
            uint pnProcInfoNeeded = 0, pnProcInfo = 0, lpdwRebootReasons = 0;
            RM_PROCESS_INFO[] processInfo = null;
            // The first call passes no buffer and a capacity of 0 only to learn the count.
            // ERROR_MORE_DATA means locks exist and pnProcInfoNeeded holds the count.
            // ERROR_SUCCESS means nothing holds the file, and an empty list is returned.
            res = RmGetList(handle, out pnProcInfoNeeded, ref pnProcInfo, null, ref lpdwRebootReasons);
            if (res == ERROR_MORE_DATA)
            {

                // Create an array to store the process results, and re-call the function
                // Documentation: http://msdn.microsoft.com/en-us/library/windows/desktop/aa373682(v=vs.85).aspx
                processInfo = new RM_PROCESS_INFO[pnProcInfoNeeded];
                // pnProcInfo goes in as the buffer capacity and comes back as the number of
                // entries filled. The loop reads only that many entries.
                pnProcInfo = pnProcInfoNeeded;
                res = RmGetList(handle, out pnProcInfoNeeded, ref pnProcInfo, processInfo, ref lpdwRebootReasons);

                if (res == ERROR_SUCCESS)
                {
                    for (int i = 0; i < pnProcInfo; i++)
                    {
                        // Process name:
                        processes.Add(string.Format("{0}-{1}", processInfo[i].strAppName, processInfo[i].Process.dwProcessId));
                    }
                }
                else
                {
                    // This is also reached if the second call still returns ERROR_MORE_DATA
                    // because more lockers appeared between the two calls.
                    throw new Exception("Could not list processes locking resource.");
                }
            }
            else if (res != ERROR_SUCCESS)
            {
                throw new Exception("Could not list processes locking resource.");
            }
        }    
        finally
        {
            // Every started session is ended here, including when registration or listing throws.
            RmEndSession(handle);
        }

        return processes;
    }

    private const int ERROR_SUCCESS = 0;
    private const int ERROR_MORE_DATA = 234;
}
