/*
 * Exposes a .NET Stream to COM callers as an IStream. Read, Seek, SetSize and Stat act on the
 * wrapped stream directly, while Write only appends to a private memory buffer. Commit copies that
 * buffer into the stream at its current position, flushes it and empties the buffer, and Revert
 * drops the buffer instead. Until Commit, written bytes can't be read back and aren't counted in
 * the size Stat reports.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace ECMCommander.UI.Preview
{
	[Guid("C5CD8AB5-DFF6-4186-A63C-5D70BCEB26B0")]
	public class ManagedIStream : IStream, IDisposable
	{
		#region Disposable

		/// <summary>
		/// Dispose closes the wrapped stream, including one passed in by the caller, but a clone
		/// leaves the stream it shares open.
		/// </summary>
		~ManagedIStream()
		{
			this.Dispose();
		}

		public void Dispose()
		{
			if (m_stream != null && !m_isClone)
			{
				m_stream.Close();
			}
			// Clearing the reference makes a second call, such as the finalizer's after an
			// explicit Dispose, skip Close; a clone clears only its own reference.
			m_stream = null;
		}

		#endregion

		#region Constructors
		public ManagedIStream(String fileName)
		{
			// FileMode.Open throws if the file does not exist, and the stream is opened for
			// reading only.
			FileStream fs = File.Open(fileName, FileMode.Open, FileAccess.Read);
			this.m_stream = fs;
		}

		public ManagedIStream(Stream stm)
		{
			this.m_stream = stm;
		}
		#endregion

		/// <summary>
		/// The clone shares the wrapped stream and its position but starts with its own empty write
		/// buffer, and does not close the stream when it is disposed.
		/// </summary>
		public void Clone(out IStream ppstm)
		{
			ppstm = new ManagedIStream(this.m_stream) { m_isClone = true };
		}

		public void Commit(int grfCommitFlags)
		{
			// Buffered writes land at the wrapped stream's current position, and the buffer is
			// then emptied so a later Commit does not write them again.
			this.m_buffer.WriteTo(this.m_stream);
			this.m_stream.Flush();
			this.m_buffer.SetLength(0);
			this.m_buffer.Position = 0;
		}

		public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void LockRegion(long libOffset, long cb, int dwLockType)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void Read(byte[] pv, int cb, IntPtr pcbRead)
		{
			// Near the end of the stream fewer than cb bytes may come back; the count actually
			// read is what gets reported.
			int count = m_stream.Read(pv, 0, cb);
			if (pcbRead != IntPtr.Zero)
				Marshal.WriteInt32(pcbRead, count);
		}

		public void Revert()
		{
			this.m_buffer.SetLength(0);
		}

		public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
		{
			STREAM_SEEK seekOrigin = (STREAM_SEEK)dwOrigin;

			if (seekOrigin == STREAM_SEEK.STREAM_SEEK_SET)
				this.m_stream.Seek(dlibMove, SeekOrigin.Begin);
			else if (seekOrigin == STREAM_SEEK.STREAM_SEEK_CUR)
				this.m_stream.Seek(dlibMove, SeekOrigin.Current);
			else if (seekOrigin == STREAM_SEEK.STREAM_SEEK_END)
				this.m_stream.Seek(dlibMove, SeekOrigin.End);

			// An origin outside the three known values moves nothing, but the current position is
			// still reported.
			if (plibNewPosition != IntPtr.Zero)
				Marshal.WriteInt64(plibNewPosition, this.m_stream.Position);
		}

		public void SetSize(long libNewSize)
		{
			this.m_stream.SetLength(libNewSize);
		}

		public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
		{
			System.Runtime.InteropServices.ComTypes.STATSTG stat = new System.Runtime.InteropServices.ComTypes.STATSTG();

			stat.cbSize = this.m_stream.Length;
			stat.type = (int)STGTY.STGTY_STREAM;
			stat.clsid = System.Guid.Empty;
			stat.grfLocksSupported = (int)LOCKTYPE.LOCK_EXCLUSIVE;

			pstatstg = stat;
		}

		public void UnlockRegion(long libOffset, long cb, int dwLockType)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void Write(byte[] pv, int cb, IntPtr pcbWritten)
		{
			this.m_buffer.Write(pv, 0, cb);
			if (pcbWritten != IntPtr.Zero)
				Marshal.WriteInt32(pcbWritten, cb);
		}

		private Stream m_stream = null;
		private MemoryStream m_buffer = new MemoryStream();
		private bool m_isClone = false;
	}
}
