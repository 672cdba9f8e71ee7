/*
 * Loads mapi32.dll at run time, binds its exported functions to delegates, initializes MAPI and
 * obtains MAPI's default allocator. The constructor does this in a fixed order: load, bind,
 * MAPIInitialize, MAPIGetDefaultMalloc, and only then record the library handle. Dispose reverses
 * it, releasing the allocator, uninitializing and freeing the library. The non-null handle in
 * DLLHandle is what marks the object as initialized, so teardown happens at most once, whether
 * Dispose or the finalizer calls it.
 */
using System;
using System.Runtime.InteropServices;

namespace ECMCommander.UI.Preview
{
    public class MAPISystem : IDisposable
    {
        /// <summary>
        /// Stays zero until initialization fully succeeds, so Dispose does nothing on an object
        /// whose setup failed.
        /// </summary>
        private IntPtr DLLHandle = IntPtr.Zero;

        #region Wrapped Kernel32.dll API calls
        /// <summary>
        /// Each of these imports is the same GetProcAddress entry point declared with a different
        /// delegate return type, so marshaling turns the returned function pointer into that
        /// delegate. GetProcAddress takes an ANSI name and has no A or W variant, hence
        /// ExactSpelling.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        private static extern MAPIGetDefaultMallocDelegate GetProcAddressMAPIGetDefault(IntPtr hModule, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        private static extern MAPIAllocateBufferDelegate GetProcAddressMAPIAllocateBuffer(IntPtr hModule, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        private static extern MAPIAllocateMoreDelegate GetProcAddressMAPIAllocateMore(IntPtr hModule, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        private static extern MAPIFreeBufferDelegate GetProcAddressMAPIFreeBuffer(IntPtr hModule, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        private static extern OpenIMsgOnIStgDelegate GetProcAddressOpenIMsgOnIStg(IntPtr hModule, string procName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        private static extern MAPIInitializeDelegate GetProcAddressMAPIInitialize(IntPtr hModule, string procName);
        
        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        private static extern MAPIUninitializeDelegate GetProcAddressMAPIUninitialize(IntPtr hModule, string procName);
        
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr LoadLibrary(string libName);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern int FreeLibrary(IntPtr handle);
        #endregion

        #region Public Delegates
        /// <summary>
        /// Assigned only in the constructor, from export names that must match mapi32.dll exactly,
        /// decorated suffixes included.
        /// </summary>
        public readonly MAPIGetDefaultMallocDelegate MAPIGetDefaultMalloc = null;
        public readonly MAPIAllocateBufferDelegate MAPIAllocateBuffer = null;
        public readonly MAPIAllocateMoreDelegate MAPIAllocateMore = null;
        public readonly MAPIFreeBufferDelegate MAPIFreeBuffer = null;
        public readonly MAPIInitializeDelegate MAPIInitialize = null;
        public readonly MAPIUninitializeDelegate MAPIUninitialize = null;
        public readonly OpenIMsgOnIStgDelegate OpenIMsgOnIStg = null;
        #endregion

        /// <summary>
        /// MAPI's default allocator, set after MAPIInitialize succeeds and released in Dispose.
        /// </summary>
        public IMalloc Malloc = null;

        public MAPISystem()
        {
            IntPtr libHandle = LoadLibrary("mapi32.dll");
            MAPIGetDefaultMalloc = GetProcAddressMAPIGetDefault(libHandle, "MAPIGetDefaultMalloc@0");
            MAPIAllocateBuffer = GetProcAddressMAPIAllocateBuffer(libHandle, "MAPIAllocateBuffer@8");
            MAPIAllocateMore = GetProcAddressMAPIAllocateMore(libHandle, "MAPIAllocateMore");
            MAPIFreeBuffer = GetProcAddressMAPIFreeBuffer(libHandle, "MAPIFreeBuffer");
            OpenIMsgOnIStg = GetProcAddressOpenIMsgOnIStg(libHandle, "OpenIMsgOnIStg@44");
            MAPIInitialize = GetProcAddressMAPIInitialize(libHandle, "MAPIInitialize@4");
            MAPIUninitialize = GetProcAddressMAPIUninitialize(libHandle, "MAPIUninitialize");
            int result = 0;
            // Any nonzero HRESULT is fatal. DLLHandle is not yet set, so the library is freed here
            // rather than by Dispose.
            if ((result = MAPIInitialize(IntPtr.Zero)) != 0)
            {
                FreeLibrary(libHandle);
                throw new Exception(string.Format("Error initializing the MAPI System: {0}", result));
            }
            // Requested only after MAPIInitialize succeeds.
            Malloc = MAPIGetDefaultMalloc();
            // Set last, so Dispose only uninitializes and frees a library whose initialization
            // succeeded.
            DLLHandle = libHandle;
        }

        /// <summary>
        /// Lets an undisposed instance still uninitialize MAPI and free the library when it is
        /// collected.
        /// </summary>
        ~MAPISystem()
        {
            Dispose();
        }


        #region IDisposable Members
        public void Dispose()
        {
            // The zero check makes a second call, or a call after failed setup, do nothing.
            if (!DLLHandle.Equals(IntPtr.Zero))
            {
                if (Malloc != null)
                {
                    Marshal.ReleaseComObject(Malloc);
                    Malloc = null;
                }
                // Runs before FreeLibrary because the MAPIUninitialize delegate points into the
                // library being freed.
                MAPIUninitialize();
                FreeLibrary(DLLHandle);
                DLLHandle = IntPtr.Zero;
            }
        }
        #endregion
    }
}
