/*
 * Declares kernel32 imports for getting the current process handle, setting its working-set size
 * limits and closing handles. SetLastError lets callers read the Win32 error after a false return.
 */
using System;
using System.Runtime.InteropServices;

namespace SoltaRel.Extensions.Native
{
    public static class Win32
    {
        [DllImport("KERNEL32.DLL", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetProcessWorkingSetSize(IntPtr pProcess, int dwMinimumWorkingSetSize, int dwMaximumWorkingSetSize);

        [DllImport("KERNEL32.DLL", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetCurrentProcess();

        [DllImport("Kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool CloseHandle(IntPtr handle);
    }
}
