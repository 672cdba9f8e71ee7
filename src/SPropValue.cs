/*
 * Overlays a 16-byte MAPI property value, with the tag in the first four bytes and the value union
 * from byte 8, read through the typed field that matches the tag's type. AsObject returns a value
 * only for Unicode strings; every other type yields null.
 */
using System;
using System.Runtime.InteropServices;

namespace ECMCommander.UI.Preview
{
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	public struct SPropValue
	{
		[FieldOffset(0)]
		int ulPropTag;
		/// <summary>
		/// Reads the low 16 bits of ulPropTag, where a MAPI tag keeps its property type.
		/// </summary>
		[FieldOffset(0)]
		public PropType propType;
		/// <summary>
		/// The padding places the value union at byte 8, so 8-byte values such as double and long
		/// stay aligned.
		/// </summary>
		[FieldOffset(4)]
		int dwAlignPad;
		[FieldOffset(8)]
		short i;
		[FieldOffset(8)]
		int l;
		[FieldOffset(8)]
		uint ul;
		[FieldOffset(8), MarshalAs(UnmanagedType.R4)]
		float flt;
		[FieldOffset(8), MarshalAs(UnmanagedType.R8)]
		double dbl;
		[FieldOffset(8)]
		IntPtr ptr;
		[FieldOffset(8)]
		long li;
		[FieldOffset(12)]
		public IntPtr ptr2;

		public string lpszA
		{
			get
			{
				return Marshal.PtrToStringAnsi(this.ptr);
			}
		}
		public string lpszW
		{
			get
			{
				return Marshal.PtrToStringUni(this.ptr);
			}
		}

		public object AsObject
		{
			get
			{
				switch(this.propType)
				{
					case PropType.PT_UNICODE:
						return this.lpszW;
				}
				return null;
			}
		}
	}
}
