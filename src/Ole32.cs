/*
 * Declares the Ole32 StgOpenStorage import, which opens a compound file and returns its root
 * storage.
 */
using System;
using System.Runtime.InteropServices;

namespace ECMCommander.UI.Preview
{
    public class Ole32
    {
        [DllImport("Ole32.dll")]
        public static extern int StgOpenStorage([MarshalAs(UnmanagedType.LPWStr)]string wcsName, IStorage pstgPriority, STGM grfMode, IntPtr snbExclude, int reserved, out IStorage storage);
    }
}
