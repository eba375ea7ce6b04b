using System;

namespace App.Banking {
	/* The licence checks the components open with. No licence is installed with this library, so
	   every check but IsUnixLike answers false. */
	internal abstract partial class IEngineAccess {
		/* True on Unix-like hosts, where Account runs without a licence check. */
		public static bool IsUnixLike() {
			PlatformID platform = Environment.OSVersion.Platform;
			return platform == PlatformID.Unix || platform == PlatformID.MacOSX;
		}

		/* Whether a licence is installed for the engines: none is. */
		public static bool CheckInstall() {
			return false;
		}

		public static bool IsLicensed() { return CheckInstall(); }
		public static bool J() { return CheckInstall(); }
		public static bool IsRuntimeLicensed() { return CheckInstall(); }
		public static bool IsLicenseValid() { return CheckInstall(); }
		public static bool IsCoreRuntime() { return CheckInstall(); }
	}
}
