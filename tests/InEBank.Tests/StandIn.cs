using System;
using System.IO;
using System.Reflection;

namespace InEBank.Tests {
	/* The tests' host: the stand-in OFX server on a free port, and the engine a component holds. */
	internal static class StandIn {
		public static OfxServer.Server Start(string pfxPath = null, string pfxPassword = null) {
			return OfxServer.Server.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bank.xml"), 0, pfxPath, pfxPassword);
		}

		/* The engine in the component's obj field, whose methods the component's methods call after their licence check. */
		public static T Engine<T>(object component) {
			return (T)component.GetType().GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(component);
		}
	}
}
