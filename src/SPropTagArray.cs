/*
 * Copies a MAPI property tag array out of unmanaged memory laid out as a 32-bit count followed by
 * that many 32-bit tags.
 */
using System;
using System.Runtime.InteropServices;

// MAPI structures that have been reproduced

namespace ECMCommander.UI.Preview
{
	public class SPropTagArray
	{
		public uint cValues = 0;
		public uint[] aulPropTag = new uint[0];

		public static SPropTagArray FromPtr(IntPtr ptr)
		{
			SPropTagArray result = new SPropTagArray();
			result.cValues = (uint)Marshal.ReadInt32(ptr);
			result.aulPropTag = new uint[result.cValues];
			for(int i = 0; i < result.cValues; i++)
			{
				// The tags sit after the count, so tag i is at byte 4*(i+1): tag 0 at 4, tag 2 at
				// 12.
				int offset = Marshal.SizeOf(typeof(int)) * (i+1);
				result.aulPropTag[i] = (uint)Marshal.ReadInt32(ptr, offset);
			}

			return result;
		}
	}
}
