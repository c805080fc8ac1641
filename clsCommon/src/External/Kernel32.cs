/*
 * Imports the Win32 CloseHandle function from Kernel32 to close native handles.
 */
using System;
using System.Runtime.InteropServices;

namespace External
{
    class Kernel32
    {
        [DllImport("Kernel32")]
        public static extern bool CloseHandle(IntPtr handle);
    }
}
