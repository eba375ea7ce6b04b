using System;
using System.IO;
using System.Reflection;

namespace InEBank.Tests {
	/* The tests' host: the stand-in OFX server on a free port, and the engine a component holds. */
	internal static class StandIn {
		public static OfxServer.Server Start(string pfxPath = null, string pfxPassword = null) {
			return OfxServer.Server.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bank.xml"), 0, pfxPath, pfxPassword);
		}

		/* Sets a component's sign-on for the stand-in at url: a user of its data file, and the FI and application
		   fields the engines' validation asks for. */
		public static T SignOn<T>(T component, string url, string user = "alice", string password = "alice123") {
			string[,] fields = { { "FIUrl", url }, { "FIOrganization", "InEBankTest" }, { "FIId", "9999" }, { "OFXUser", user },
				{ "OFXPassword", password }, { "OFXAppId", "QWIN" }, { "OFXAppVersion", "2500" } };
			for (int index = 0; index < fields.GetLength(0); index++) {
				component.GetType().GetProperty(fields[index, 0]).SetValue(component, fields[index, 1], null);
			}
			return component;
		}

		/* The engine in the component's obj field, whose methods the component's methods call after their licence check. */
		public static T Engine<T>(object component) {
			return (T)component.GetType().GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(component);
		}
	}
}
