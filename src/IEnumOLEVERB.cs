/*
 * COM enumerator over OLEVERB records. Because it is declared as an IUnknown-based interface, its
 * method order must match the native vtable.
 */
using System;
using System.Runtime.InteropServices;

namespace ECMCommander.UI.Preview
{
    [ComImport(), GuidAttribute("00000104-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IEnumOLEVERB
	{
		/// <summary>
		/// PreserveSig hands back the HRESULT as an int rather than throwing. Clone has no
		/// PreserveSig, so its failures throw instead.
		/// </summary>
		[PreserveSig]
		int Next([In] UInt32 elementCount, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] OLEVERB[] rgelt, out UInt32 elementCountFetched);
		[PreserveSig]
		int Skip([In] UInt32 elementCount);
		[PreserveSig]
		int Reset();
        void Clone([Out, MarshalAs(UnmanagedType.Interface)] out IEnumOLEVERB enumUnknown);
	} 
}
