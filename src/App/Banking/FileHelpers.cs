using System;
using System.IO;

namespace App.Banking {
	/* A file open for writing. */
	internal class WritableFile {
		protected FileStream stream;
		public void Write(byte[] data) { stream.Write(data, 0, data.Length); }
		public void Close() { stream.Close(); }
		/* A text writer on the file. */
		public TextWriter GetWriter() { return new StreamWriter(stream, TextBuffer.Latin1); }
	}

	/* A file created anew, or appended to. */
	internal sealed class OutputFile : WritableFile {
		public OutputFile(string path) : this(path, false) { }
		public OutputFile(string path, bool append) { stream = new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write); }
	}

	/* A path on disk. */
	internal sealed class DiskPath {
		private string path;
		public DiskPath(string path) { this.path = path; }
		public bool Exists() { return File.Exists(path); }
	}

	/* The clock. */
	internal static class Clock {
		public static long GetMilliseconds() { return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond; }
	}

	/* Bytes as text, one char a byte. */
	internal static class ByteText {
		public static string GetString(byte[] data) { return data == null ? "" : TextBuffer.Latin1.GetString(data); }
	}

	internal static class ThreadWaiter {
		/* Waits on a locked object for at most the given milliseconds. */
		public static void Wait(object syncObj, int milliseconds) { System.Threading.Monitor.Wait(syncObj, milliseconds); }
	}
}
