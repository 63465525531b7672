using System;

namespace AviFile
{
	/// <summary>
	/// Base class of AviFile stream classes.
	/// Stream is a general abstraction of the data handled by the RIFF AVI file format
	/// A stream can contain either video, audio, MIDI events, etc.
	/// </summary>
	public abstract class AviStream
	{
		protected int aviFile;
		protected IntPtr aviStream;
		protected IntPtr compressedStream;
		protected bool writeCompressed;

		internal int FilePointer => aviFile;

		internal virtual IntPtr StreamPointer => aviStream;
		internal bool WriteCompressed => writeCompressed;

		/// <summary>
		/// Releases the compressed stream only when one was written, then always releases the
		/// stream behind the virtual StreamPointer, which subclasses may override.
		/// </summary>
		public virtual void Close()
		{
			if (writeCompressed)
				Avi.AVIStreamRelease(compressedStream);
			// If this is an "empty" stream (doesn't contain data) it might be disposed before an open file is closed also.
			// Ie. vid.AudioStreams[0].Dispose(); could dispose while file open.
			Avi.AVIStreamRelease(StreamPointer);
		}

        public abstract void ExportStream(string fileName);
	}
}
