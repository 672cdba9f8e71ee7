/*
 * Declares managed counterparts of COM structured storage and Extended MAPI types, so a message
 * kept in a compound file can be opened and its properties and attachments read. The delegate
 * types match native MAPI entry points, so function pointers can be called through them.
 * OpenIMsgOnIStg takes an IStorage, the three allocator delegates and an IMalloc, and yields an
 * IMessage. From the IMessage, GetAttachmentTable and OpenAttach lead to IAttach objects, and
 * IMAPIProp supplies the property calls. Shell image list enums complete the set.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace ECMCommander.UI.Preview
{
    /// <summary>
    /// Origin for a stream seek: the start of the stream, the current position, or the end.
    /// </summary>
    public enum STREAM_SEEK
    {
        STREAM_SEEK_SET = 0x0,
        STREAM_SEEK_CUR = 0x1,
        STREAM_SEEK_END = 0x2
    }

    /// <summary>
    /// Declares no methods, so it serves only to pass a storage object as an interface pointer, as
    /// OpenIMsgOnIStg does; nothing is called through it.
    /// </summary>
    [ComImport]
    [Guid("0000000B-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IStorage
    {
    }

    /// <summary>
    /// STGM_DIRECT and STGM_READ are both zero, so they are the defaults and a HasFlag test on
    /// either is always true. The share modes are values in one field, not independent bits:
    /// SHARE_EXCLUSIVE | SHARE_DENY_WRITE gives 0x10 | 0x20 = 0x30, which is SHARE_DENY_READ.
    /// </summary>
    [Flags]
    public enum STGM
    {
        STGM_DIRECT = 0x00000000,
        STGM_READ = 0x00000000,
        STGM_WRITE = 0x00000001,
        STGM_READWRITE = 0x00000002,
        STGM_SHARE_EXCLUSIVE = 0x00000010,
        STGM_SHARE_DENY_WRITE = 0x00000020,
        STGM_SHARE_DENY_READ = 0x00000030,
        STGM_SHARE_DENY_NONE = 0x00000040,
        STGM_TRANSACTED = 0x00010000
    }

    /// <summary>
    /// Only the stream type is declared; its value 2 is compared against the type field of a
    /// STATSTG entry.
    /// </summary>
    public enum STGTY
    {
        STGTY_STREAM = 2
    }

    public enum LOCKTYPE
    {
        LOCK_EXCLUSIVE = 2
    }

    /// <summary>
    /// The property type that a MAPI tag keeps in its low 16 bits.
    /// </summary>
    public enum PropType : ushort
    {
        /// <summary>
        /// A full property tag is the property ID shifted left 16 bits, OR'd with this type; for
        /// example, ID 0x0037 becomes tag 0x0037001F.
        /// </summary>
        PT_UNICODE = 0x001F
    }

    /// <summary>
    /// Sequential layout with the default packing gives the field offsets native code expects, on
    /// 32 and 64 bits; reordering fields changes the layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OLEVERB
    {
        public int Verb;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string VerbName;
        public uint Flags;
        public uint Attributes;
    }

    /// <summary>
    /// Next, Skip and Reset return their HRESULT directly, so a count shortfall is not treated as
    /// an exception. Next returns S_FALSE (1) when it fetches fewer than elementCount entries, so a
    /// loop continues only while the result is S_OK (0). Clone has no PreserveSig, so a failing
    /// HRESULT surfaces as an exception.
    /// </summary>
    [ComImport]
    [Guid("0000000D-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumSTATSTG
    {
        [PreserveSig]
        int Next(
            [In, MarshalAs(UnmanagedType.U4)] UInt32 elementCount,
            [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)]
            System.Runtime.InteropServices.ComTypes.STATSTG[] rgelt,
            out UInt32 elementCountFetched);

        [PreserveSig]
        int Skip([In, MarshalAs(UnmanagedType.U4)] UInt32 elementCount);


        [PreserveSig]
        int Reset();

        void Clone([MarshalAs(UnmanagedType.Interface)] out IEnumSTATSTG enumUnknown);
    }

    /// <summary>
    /// The pointer may be IntPtr.Zero or point to a MAPIINIT_0 structure.
    /// </summary>
    public delegate int MAPIInitializeDelegate(IntPtr ptr);
    public delegate int MAPIUninitializeDelegate();
    public delegate IMalloc MAPIGetDefaultMallocDelegate();

    public delegate int MAPIAllocateBufferDelegate(int cbSize, ref IntPtr lppBuffer);
    /// <summary>
    /// Memory from MAPIAllocateMore is linked to lpObject, and it is freed when that parent buffer
    /// is passed to MAPIFreeBuffer.
    /// </summary>
    public delegate int MAPIAllocateMoreDelegate(int cbSize, IntPtr lpObject, out IntPtr lppBuffer);
    public delegate int MAPIFreeBufferDelegate(IntPtr lpBuffer);
    /// <summary>
    /// The three allocator delegates are marshaled to native function pointers. The caller must
    /// keep the delegate instances referenced for as long as the returned message may call them, or
    /// the garbage collector can reclaim them.
    /// </summary>
    public delegate int OpenIMsgOnIStgDelegate(
      IntPtr ptrMapiSession,
      MAPIAllocateBufferDelegate ptrAllocateBuffer,
      MAPIAllocateMoreDelegate ptrAllocateMore,
      MAPIFreeBufferDelegate ptrFreeBuffer,
      IMalloc mapiMalloc,
      IntPtr ptrSupportObj,
      [MarshalAs(UnmanagedType.Interface)] IStorage storage,
      IntPtr lpfMsgCallRelease,
      uint ulCallerData,
      uint ulFlags,
      [MarshalAs(UnmanagedType.Interface)] out IMessage lppMessage);

    /// <summary>
    /// The order of the methods here sets the vtable slots, so reordering or inserting a method
    /// makes every later call reach the wrong native method. Each method returns the raw HRESULT,
    /// which the caller has to check.
    /// </summary>
    [ComImport]
    [Guid("00020303-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMAPIProp
    {
        [PreserveSig]
        int GetLastError(
         uint hResult,
         [In, MarshalAs(UnmanagedType.U4)] uint ulFlags,
         out MAPIERROR lppMapiError);

        [PreserveSig]
        int SaveChanges([In, MarshalAs(UnmanagedType.U4)] uint ulFlags);

        /// <summary>
        /// Passing IntPtr.Zero for lpPropTagArray requests every property; lppPropArray points to a
        /// MAPI-allocated array that is released with MAPIFreeBuffer.
        /// </summary>
        [PreserveSig]
        int GetProps(IntPtr lpPropTagArray, [In, MarshalAs(UnmanagedType.U4)] uint ulFlags, out uint lpcValues, out IntPtr lppPropArray);

        [PreserveSig]
        int GetPropList([In, MarshalAs(UnmanagedType.U4)] uint ulFlags, out IntPtr lppPropTagArray);

        /// <summary>
        /// lppUnk comes back as a raw interface pointer, so the caller holds one COM reference and
        /// has to release it.
        /// </summary>
        [PreserveSig]
        int OpenProperty([In, MarshalAs(UnmanagedType.U4)] uint ulPropTag, [In] ref Guid lpiid, [In, MarshalAs(UnmanagedType.U4)] uint ulFlags, out IntPtr lppUnk);

        [PreserveSig]
        int SetProps([In, MarshalAs(UnmanagedType.U4)] uint cValues, IntPtr lpPropArray, [In, Out] IntPtr lppProblemArray);

        [PreserveSig]
        int DeleteProps( IntPtr lpPropArray, [In, Out] IntPtr lppProblemArray);

        [PreserveSig]
        int CopyTo(
          [In, MarshalAs(UnmanagedType.U4)] uint ciidExclude,
          ref Guid rgiidExclude,
          IntPtr lpExcludeProps,
          [In, MarshalAs(UnmanagedType.U4)] uint ulUIParam,
          IntPtr mapiProgress,
          ref Guid lpInterface,
          IntPtr lpDestObj,
          [In, MarshalAs(UnmanagedType.U4)] uint ulFlags,
          [In, Out] IntPtr lppProblemArray);

        [PreserveSig]
        int CopyProps(
          IntPtr lpIncludeProps,
          [In, MarshalAs(UnmanagedType.U4)] uint ulUIParam,
          IntPtr lpProgress,
          ref Guid lpInterface,
          IntPtr lpDestObj,
          [In, MarshalAs(UnmanagedType.U4)] uint ulFlags,
          [In, Out] IntPtr lppProblemArray);

        [PreserveSig]
        int GetNamesFromIDs(
          IntPtr lppPropTags,
          ref Guid lpPropSetGuid,
          [In, MarshalAs(UnmanagedType.U4)] uint ulFlags,
          out uint lpcPropNames,
          out IntPtr lpppPropNames);

        [PreserveSig]
        int GetIDsFromNames(
          uint cPropNames,
          IntPtr lppPropNames,
          [In, MarshalAs(UnmanagedType.U4)] uint ulFlags,
          out IntPtr lpppPropTags);
    }

    /// <summary>
    /// The default sequential struct layout follows the native field order; the two string fields
    /// are kept as raw pointers rather than marshaled strings.
    /// </summary>
    public struct MAPIERROR
    {
        private uint ulVersion;
        private IntPtr lpszError;
        private IntPtr lpszComponent;
        private uint ulLowLevelError;
        private uint ulContext;
    }

    /// <summary>
    /// PreserveSig on every method means each return value comes back as declared, instead of being
    /// read as an HRESULT that could throw.
    /// </summary>
    [ComImport]
    [Guid("00000002-0000-0000-C000-000000000046")]
    [InterfaceType( ComInterfaceType.InterfaceIsIUnknown )]
    public interface IMalloc
    {
        [PreserveSig]
        IntPtr Alloc(
                        [In] UInt32 cb
                    );

        [PreserveSig]
        IntPtr Realloc(
                        [In] IntPtr pv,
                        [In] UInt32 cb
                      );

        [PreserveSig]
        void Free([In] IntPtr pv);

        [PreserveSig]
        UInt32 GetSize([In] IntPtr pv);

        [PreserveSig]
        Int16 DidAlloc([In] IntPtr pv);

        [PreserveSig]
        void HeapMinimize();
    }

    /// <summary>
    /// The parameterless void methods only keep vtable slots in order, so that GetRowCount and
    /// QueryRows land at their native offsets; only these two have real parameter lists.
    /// </summary>
    [ComImport]
    [Guid("00020301-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMAPITable
    {
        void GetLastError();

        void Advise();

        void Unadvise();

        void GetStatus();

        void SetColumns();

        void QueryColumns();

        int GetRowCount(
          [In, MarshalAs(UnmanagedType.U4)] uint ulFlags,
          out uint ulRowCount);

        void SeekRow();

        void SeekRowApprox();

        void QueryPosition();

        void FindRow();

        void Restrict();

        void CreateBookmark();

        void FreeBookmark();

        void SortTable();

        void QuerySortOrder();

        int QueryRows([In] int lRowCount, [In] int ulFlags, [Out] out IntPtr rows);

        void Abort();

        void ExpandRow();

        void CollapseRow();

        void WaitForCompletion();

        void GetCollapseState();

        void SetCollapseState();
    }

    [ComImport]
    [Guid("00020307-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMessage : IMAPIProp
    {
        /// <summary>
        /// lppTable is a raw IMAPITable pointer; the caller owns that reference.
        /// </summary>
        [PreserveSig]
        int GetAttachmentTable([In, MarshalAs(UnmanagedType.U4)] uint ulFlags, out IntPtr lppTable);

        /// <summary>
        /// ulAttachmentNum selects which attachment to open.
        /// </summary>
        [PreserveSig]
        int OpenAttach(
          [In, MarshalAs(UnmanagedType.U4)] uint ulAttachmentNum,
          [In] ref Guid lpInterface,
          [In, MarshalAs(UnmanagedType.U4)] uint ulFlags,
          [Out, MarshalAs(UnmanagedType.Interface)] out IAttach lppAttach);
    }

    /// <summary>
    /// Declares nothing of its own; instances come from IMessage.OpenAttach.
    /// </summary>
    [ComImport]
    [Guid("00020308-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAttach : IMAPIProp
    {
    }

    /// <summary>
    /// Flags that combine with |; ILS_NORMAL is zero, so it adds nothing to a combination.
    /// </summary>
    [Flags]
    public enum ImageListDrawStateConstants
    {
        ILS_NORMAL = 0x00000000,
        ILS_GLOW = 0x00000001,
        ILS_SHADOW = 0x00000002,
        ILS_SATURATE = 0x00000004,
        ILS_ALPHA = 0x00000008
    }

    /// <summary>
    /// Bit flags combined with |; ShellIconStateNormal is zero, so it is the absence of every other
    /// flag.
    /// </summary>
    [Flags]
    public enum ShellIconStateConstants
    {
        ShellIconStateNormal = 0x00000000,
        ShellIconStateLinkOverlay = 0x00008000,
        ShellIconStateSelected = 0x00010000,
        ShellIconStateOpen = 0x00000002,
        ShellIconAddOverlays = 0x00000020
    }

    /// <summary>
    /// The values are the implicit 0, 1 and 2, in declaration order.
    /// </summary>
    public enum SysImageListSize
    {
        largeIcons,
        smallIcons,
        extraLargeIcons
    }
}
