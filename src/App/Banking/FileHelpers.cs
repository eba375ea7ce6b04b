using System;
using System.IO;

namespace App.Banking {
	/* A file open for writing. */
	internal class sn {
		protected FileStream stream;
		public void G(byte[] data) { stream.Write(data, 0, data.Length); }
		public void v() { stream.Close(); }
		internal Stream GetStream() { return stream; }
	}

	/* A file created anew, or appended to. */
	internal sealed class IO : sn {
		public IO(string path) : this(path, false) { }
		public IO(string path, bool append) { stream = new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write); }
	}

	/* A path on disk. */
	internal sealed class se {
		private string path;
		public se(string path) { this.path = path; }
		public bool q() { return File.Exists(path); }
	}

	/* The clock. */
	internal static class sq {
		public static long J() { return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond; }
	}

	/* Bytes as text, one char a byte. */
	internal static class B {
		public static string m(byte[] data) { return data == null ? "" : TextBuffer.Latin1.GetString(data); }
	}

	internal static class ThreadWaiter {
		/* Waits on a locked object for at most the given milliseconds. */
		public static void Wait(object syncObj, int milliseconds) { System.Threading.Monitor.Wait(syncObj, milliseconds); }
		public static void a(object syncObj, int milliseconds) { Wait(syncObj, milliseconds); }

		/* A text writer on a file. */
		public static TextWriter V(sn file) { return new StreamWriter(file.GetStream(), TextBuffer.Latin1); }
	}
}
