using System;
using Microsoft.Win32;

namespace Sysworx.Runtime.InteropServices.MAPI
{
    public static class PreviewTools
    {
        private const string PreviewHandlerKey = @"\shellex\{8895b1c6-b41f-4c1c-a562-0d564250836f}";

        /// <summary>
        /// The CLSID of the preview handler registered for the extension, directly or under its
        /// ProgID; Guid.Empty when none is registered.
        /// </summary>
        public static Guid GetPreviewHandlerClassID(string extension)
        {
            string clsid = readDefaultValue(extension + PreviewHandlerKey);
            if (clsid == null)
            {
                string progId = readDefaultValue(extension);
                if (!string.IsNullOrEmpty(progId))
                    clsid = readDefaultValue(progId + PreviewHandlerKey);
            }
            return clsid == null ? Guid.Empty : new Guid(clsid);
        }

        private static string readDefaultValue(string keyName)
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(keyName))
            {
                return key?.GetValue(null) as string;
            }
        }
    }
}
