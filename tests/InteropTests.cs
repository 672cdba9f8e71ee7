/*
 * xUnit tests for the interop layer. They cover the registry lookup of a preview handler's CLSID,
 * the reading of MAPI property structures from raw memory, the ManagedIStream wrapper over a .NET
 * stream, the native layout of OLEVERB, and AcrobatServices' argument checks. The registry test
 * writes real keys under HKEY_CLASSES_ROOT and removes them in finally. Each memory test frees its
 * unmanaged buffers in finally, even when an assertion fails.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using ECMCommander.UI.Preview;
using Microsoft.Win32;
using Sysworx.Runtime.InteropServices.MAPI;
using Xunit;

namespace Tests
{
    public class InteropTests
    {
        private const string HandlerKey = @"\shellex\{8895b1c6-b41f-4c1c-a562-0d564250836f}";

        [Fact]
        public void PreviewHandlerIsFoundForTheExtensionOrItsProgId()
        {
            // A random eight-hex-digit extension has no existing registration, so the first lookup
            // starts from an empty state.
            string ext = ".t" + Guid.NewGuid().ToString("N").Substring(0, 8), progId = "Test" + ext;
            Guid direct = Guid.NewGuid(), viaProgId = Guid.NewGuid();
            try
            {
                Assert.Equal(Guid.Empty, PreviewTools.GetPreviewHandlerClassID(ext));
                // The handler is registered only under the ProgID, and the extension's default
                // value names that ProgID. The lookup must follow that ProgID to find it.
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(progId + HandlerKey)) key.SetValue(null, viaProgId.ToString("B"));
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(ext)) key.SetValue(null, progId);
                Assert.Equal(viaProgId, PreviewTools.GetPreviewHandlerClassID(ext));
                // Once a handler key also exists directly under the extension, it wins over the
                // ProgID route.
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(ext + HandlerKey)) key.SetValue(null, direct.ToString("B"));
                Assert.Equal(direct, PreviewTools.GetPreviewHandlerClassID(ext));
            }
            finally
            {
                // Passing false makes a missing key no error, so cleanup also succeeds when an
                // assertion failed before a key was created.
                Registry.ClassesRoot.DeleteSubKeyTree(ext, false);
                Registry.ClassesRoot.DeleteSubKeyTree(progId, false);
            }
        }

        [Fact]
        public void PropValueGivesTheStringOfAUnicodeTagOnly()
        {
            IntPtr text = Marshal.StringToHGlobalUni("Subject");
            IntPtr buffer = Marshal.AllocHGlobal(16);
            try
            {
                // The tag goes at offset 0 and the value union at offset 8, after the 4-byte tag
                // and 4 bytes of padding. The buffer's 16 bytes hold that offset plus a 64-bit
                // pointer.
                Marshal.WriteInt32(buffer, 0x0037001F);
                Marshal.WriteIntPtr(buffer, 8, text);
                Assert.Equal("Subject", Marshal.PtrToStructure<SPropValue>(buffer).AsObject);
                // Only the tag changes, leaving the string pointer in place, so the null result
                // comes from the tag's type alone.
                Marshal.WriteInt32(buffer, 0x0E080003);
                Assert.Null(Marshal.PtrToStructure<SPropValue>(buffer).AsObject);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
                Marshal.FreeHGlobal(text);
            }
        }

        [Fact]
        public void PropTagArrayReadsTheCountAndTags()
        {
            IntPtr buffer = Marshal.AllocHGlobal(16);
            try
            {
                // The count comes first and is followed by that many tags. With a count of 3,
                // FromPtr reads exactly the next three 32-bit values, which is all 16 bytes.
                int[] values = { 3, 0x0037001F, 0x0E080003, 0x1000001F };
                Marshal.Copy(values, 0, buffer, 4);
                SPropTagArray tags = SPropTagArray.FromPtr(buffer);
                Assert.Equal(3u, tags.cValues);
                Assert.Equal(new uint[] { 0x0037001F, 0x0E080003, 0x1000001F }, tags.aulPropTag);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        [Fact]
        public void ManagedStreamReadsSeeksAndCommitsWrites()
        {
            MemoryStream inner = new MemoryStream();
            // After the write, the inner stream's position is 5.
            inner.Write(new byte[] { 1, 2, 3, 4, 5 }, 0, 5);
            ManagedIStream stream = new ManagedIStream(inner);
            IntPtr number = Marshal.AllocHGlobal(8);
            try
            {
                byte[] read = new byte[2];
                // The new position is written as a 64-bit value into the 8-byte buffer.
                stream.Seek(1, (int)STREAM_SEEK.STREAM_SEEK_SET, number);
                Assert.Equal(1L, Marshal.ReadInt64(number));
                stream.Read(read, 2, number);
                Assert.Equal(new byte[] { 2, 3 }, read);
                // The byte count from Read is written as a 32-bit value.
                Assert.Equal(2, Marshal.ReadInt32(number));

                stream.Clone(out IStream clone);
                // The clone starts at the original's position 3, so it reads 4. Passing
                // IntPtr.Zero asks for no count.
                clone.Read(read, 1, IntPtr.Zero);
                Assert.Equal(4, read[0]);
                ((IDisposable)clone).Dispose();

                // Seeking -1 from the end reaches position 4, so the two 9s overwrite the last
                // byte and grow the stream to 6 bytes.
                stream.Seek(-1, (int)STREAM_SEEK.STREAM_SEEK_END, IntPtr.Zero);
                stream.Write(new byte[] { 9, 9 }, 2, number);
                Assert.Equal(2, Marshal.ReadInt32(number));
                stream.Stat(out System.Runtime.InteropServices.ComTypes.STATSTG stat, 0);
                // Before Commit, Stat still reports the old size of 5, so the write is held back
                // until Commit.
                Assert.Equal(5L, stat.cbSize);
                stream.Commit(0);
                stream.Stat(out stat, 0);
                Assert.Equal(6L, stat.cbSize);
                Assert.Equal((int)STGTY.STGTY_STREAM, stat.type);
                Assert.Equal(new byte[] { 1, 2, 3, 4, 9, 9 }, inner.ToArray());
            }
            finally
            {
                Marshal.FreeHGlobal(number);
            }
        }

        [Fact]
        public void OleVerbIsReadWhereNativeCodeLaysItOut()
        {
            IntPtr name = Marshal.StringToHGlobalUni("Open");
            IntPtr buffer = Marshal.AllocHGlobal(4 * IntPtr.Size);
            try
            {
                Marshal.WriteInt32(buffer, 2);
                Marshal.WriteIntPtr(buffer, IntPtr.Size, name);
                // The name pointer sits at IntPtr.Size, which is padded on 64-bit, and the flags
                // and attributes follow it. The test writes verb 2, flags 8 and attributes 3.
                Marshal.WriteInt32(buffer, 2 * IntPtr.Size, 8);
                Marshal.WriteInt32(buffer, 2 * IntPtr.Size + 4, 3);
                Assert.Equal(IntPtr.Size, Marshal.OffsetOf<OLEVERB>("VerbName").ToInt32());
                OLEVERB verb = Marshal.PtrToStructure<OLEVERB>(buffer);
                Assert.Equal("Open", verb.VerbName);
                Assert.Equal(8u, verb.Flags);
                Assert.Equal(3u, verb.Attributes);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
                Marshal.FreeHGlobal(name);
            }
        }

        [Fact]
        public void AcrobatServicesCheckTheirArguments()
        {
            // A path that does not exist fails in the constructor. An instance built without a
            // file throws when asked for PageCount, and DrawToBitmap rejects -1 as its second
            // argument.
            Assert.Throws<FileNotFoundException>(() => new AcrobatServices(Path.Combine(Path.GetTempPath(), "missing.pdf")));
            AcrobatServices services = new AcrobatServices();
            Assert.Throws<ArgumentNullException>(() => services.PageCount);
            Assert.Throws<ArgumentOutOfRangeException>(() => services.DrawToBitmap(100, -1, IntPtr.Zero));
        }
    }
}
