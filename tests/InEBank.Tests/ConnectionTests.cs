using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using App.Banking;
using Xunit;

namespace InEBank.Tests {
	/* The component side of an engine: records its events; Accept, when set, answers SSLServerAuthentication. */
	internal class RecordingOwner : IAccountComponent {
		public readonly List<string> Events = new List<string>();
		/// <summary>
		/// Null leaves accept[0] as the engine set it.
		/// </summary>
		public bool? Accept;
		public int AuthCount;
		public string AuthSubject;

		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { Events.Add(connectionEvent); }
		public void FireError(int errorCode, string description) { Events.Add("Error " + errorCode); }
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			AuthCount++;
			AuthSubject = certSubject;
			// accept is a one-element array that carries the owner's answer back.
			if (Accept.HasValue) accept[0] = Accept.Value;
		}
		public void FireSSLStatus(string message) { Events.Add("SSL"); }
	}

	/* A one-request HTTP(S) server on 127.0.0.1: keeps the request and sends the given answer (none for a null status). */
	internal class OneShotServer : IDisposable {
		/// <summary>
		/// Port 0 lets the system pick a free port. The URL is built after Start, so it holds the
		/// real one.
		/// </summary>
		private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		public string Head = "";
		public string Body = "";
		public readonly string Url;

		public OneShotServer(string status, string contentType, string answer, X509Certificate2 certificate = null) {
			listener.Start();
			Url = (certificate != null ? "https" : "http") + "://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/ofx";
			new Thread(delegate () {
				try {
					using (TcpClient client = listener.AcceptTcpClient()) {
						Stream stream = client.GetStream();
						if (certificate != null) {
							SslStream tls = new SslStream(stream);
							tls.AuthenticateAsServer(certificate);
							stream = tls;
						}
						// A null status accepts the connection and stays silent for 5 s, so the
						// client's own timeout ends the exchange.
						if (status == null) { Thread.Sleep(5000); return; }
						int length = 0;
						for (string line = ReadLine(stream); line.Length > 0; line = ReadLine(stream)) {
							Head += line + "\n";
							// Matched case-sensitively. "Content-Length:" is 15 characters, so
							// Substring(15) is the number.
							if (line.StartsWith("Content-Length:")) length = int.Parse(line.Substring(15).Trim());
						}
						byte[] body = new byte[length];
						// Read may return fewer bytes than asked, so it loops until length bytes
						// have arrived.
						for (int done = 0; done < length; ) done += stream.Read(body, done, length - done);
						Body = Encoding.ASCII.GetString(body);
						// answer.Length is its byte count only while the answer is ASCII.
						byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + contentType + "\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n" + answer);
						stream.Write(reply, 0, reply.Length);
						stream.Flush();
					}
				} catch (Exception) {
				}
			}) { IsBackground = true }.Start();
		}

		internal static string ReadLine(Stream stream) {
			StringBuilder line = new StringBuilder();
			// Stops at \n or at the end of the stream. \r is dropped, so lines compare without it.
			for (int next = stream.ReadByte(); next >= 0 && next != '\n'; next = stream.ReadByte()) if (next != '\r') line.Append((char)next);
			return line.ToString();
		}

		public void Dispose() { listener.Stop(); }
	}

	/* A CONNECT proxy for one tunnel: keeps the CONNECT line and relays both ways. */
	internal class TunnelProxy : IDisposable {
		private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		public string ConnectLine = "";
		public readonly int Port;

		public TunnelProxy() {
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			new Thread(delegate () {
				try {
					TcpClient client = listener.AcceptTcpClient();
					NetworkStream inside = client.GetStream();
					ConnectLine = OneShotServer.ReadLine(inside);
					// Skips the rest of the CONNECT headers, up to the blank line.
					while (OneShotServer.ReadLine(inside).Length > 0) { }
					string[] target = ConnectLine.Split(' ')[1].Split(':');
					TcpClient server = new TcpClient(target[0], int.Parse(target[1]));
					byte[] ok = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
					inside.Write(ok, 0, ok.Length);
					NetworkStream outside = server.GetStream();
					// Server-to-client runs on its own thread and closes the client when the
					// server closes. Client-to-server runs here.
					new Thread(delegate () { try { outside.CopyTo(inside); client.Close(); } catch (Exception) { } }) { IsBackground = true }.Start();
					inside.CopyTo(outside);
				} catch (Exception) {
				}
			}) { IsBackground = true }.Start();
		}

		public void Dispose() { listener.Stop(); }
	}

	/* A self-signed server certificate in a PFX file, made with openssl in a form Mono reads. */
	public class ServerPfx : PfxFile {
		public const string Password = "server-secret";
		public const string Subject = "CN=InEBank Test Server";
		public readonly X509Certificate2 Certificate;

		public ServerPfx() : base(Subject, Password) {
			Certificate = new X509Certificate2(Pfx, Password);
		}
	}

	public class ConnectionTests : IClassFixture<ServerPfx> {
		/// <summary>
		/// An OFX 1.02 SGML header and a successful signon answer, all ASCII.
		/// </summary>
		private const string Answer = "OFXHEADER:100\r\nDATA:OFXSGML\r\nVERSION:102\r\nSECURITY:NONE\r\nENCODING:USASCII\r\nCHARSET:1252\r\nCOMPRESSION:NONE\r\nOLDFILEUID:NONE\r\nNEWFILEUID:NONE\r\n\r\n"
			+ "<OFX><SIGNONMSGSRSV1><SONRS><STATUS><CODE>0<SEVERITY>INFO</STATUS><DTSERVER>20240102120000<LANGUAGE>ENG<FI><ORG>Test Bank<FID>1234</FI></SONRS></SIGNONMSGSRSV1></OFX>";
		private readonly ServerPfx pfx;
		private readonly RecordingOwner owner = new RecordingOwner();

		public ConnectionTests(ServerPfx pfx) { this.pfx = pfx; }

		/* An engine set up as the components set it up, posting to url. */
		private OfxConnection Engine(string url) {
			// The owner records events. The second argument is a plain new object.
			OfxConnection engine = new OfxConnection(owner, new object());
			engine.SetTimeout(10);
			engine.SetRequestUrl(url);
			engine.SetUserId("alice");
			engine.SetUserPass("alice123");
			engine.SetFiOrganization("Test Bank");
			engine.SetAppId("QWIN");
			engine.SetAppVersion("2500");
			return engine;
		}

		/* SendRequest as the components call it. The engine goes on to process the answer; where that
		   stops after the exchange (see the report on hidden strings), the answer is still what was read. */
		private static void Post(OfxConnection engine) {
			try {
				engine.SendRequest();
			} catch (EngineException) when (engine.ReadResponseText().Length > 0) {
			}
		}

		[Fact]
		public void PostsTheRequestAndReadsTheAnswer_WritingTheOfxLog() {
			string log = Path.GetTempFileName();
			using (OneShotServer server = new OneShotServer("200 OK", "application/x-ofx", Answer)) {
				OfxConnection engine = Engine(server.Url);
				engine.Config("OFXLog=" + log);
				Post(engine);
				Assert.Contains("POST /ofx HTTP/1.1\n", server.Head);
				Assert.Contains("Content-Type: application/x-ofx\n", server.Head);
				Assert.Equal(engine.RequestBody.GetText(), server.Body);
				Assert.Contains("<USERID>alice", server.Body);
				Assert.Equal(Answer, engine.ReadResponseText());
				Assert.Equal("application/x-ofx", engine.GetResponseContentType());
				// One plain-http exchange fires exactly these three events, with no SSL or Error.
				Assert.Equal(new[] { "CONNECTING", "CONNECTED", "DISCONNECTED" }, owner.Events.ToArray());
			}
			string written = File.ReadAllText(log);
			File.Delete(log);
			Assert.Contains("BEGIN OFX REQUEST", written);
			// The log masks the user id, so "alice" does not appear after USERID.
			Assert.Contains("<USERID>******anon", written);
			Assert.Contains("<ORG>Test Bank<FID>1234", written);
		}

		[Fact]
		public void ATimeoutEndsTheExchange() {
			using (OneShotServer server = new OneShotServer(null, null, null)) {
				OfxConnection engine = Engine(server.Url);
				// One second against a server that stays silent for five. The 4 s bound leaves
				// slack for connecting. The error code is 301.
				engine.SetTimeout(1);
				DateTime start = DateTime.UtcNow;
				EngineException error = Assert.Throws<EngineException>(() => engine.SendRequest());
				Assert.Equal(301, error.GetCode());
				Assert.True(DateTime.UtcNow - start < TimeSpan.FromSeconds(4));
			}
		}

		[Fact]
		public void AnHttpErrorStatusOrARefusedConnectionIsAnError() {
			using (OneShotServer server = new OneShotServer("500 Internal Server Error", "text/plain", "down")) {
				EngineException error = Assert.Throws<EngineException>(() => Engine(server.Url).SendRequest());
				// An HTTP error status becomes the error's code, here 500.
				Assert.Equal(500, error.GetCode());
			}
			TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
			closed.Start();
			int port = ((IPEndPoint)closed.LocalEndpoint).Port;
			// The port is released after Start, so connecting to it is refused.
			closed.Stop();
			Assert.Throws<EngineException>(() => Engine("http://127.0.0.1:" + port + "/ofx").SendRequest());
		}

		[Fact]
		public void HttpsAsksTheOwnerAboutTheServerCertificateUnlessItIsTheAcceptedOne() {
			X509Certificate2 certificate = pfx.Certificate;
			owner.Accept = false;
			using (OneShotServer server = new OneShotServer("200 OK", "application/x-ofx", Answer, certificate)) {
				EngineException refused = Assert.Throws<EngineException>(() => Engine(server.Url).SendRequest());
				// The owner's refusal ends the exchange with code 270, after it was asked about
				// the server's subject.
				Assert.Equal(270, refused.GetCode());
				Assert.Equal(ServerPfx.Subject, owner.AuthSubject);
			}
			owner.Accept = true;
			using (OneShotServer server = new OneShotServer("200 OK", "application/x-ofx", Answer, certificate)) {
				OfxConnection engine = Engine(server.Url);
				Post(engine);
				Assert.Equal(Answer, engine.ReadResponseText());
				// Two asks: the refused run and this one. The owner is asked once per connection.
				Assert.Equal(2, owner.AuthCount);
				Assert.Contains("SSL", owner.Events);
				Assert.Equal(ServerPfx.Subject, engine.GetServerCert().GetSubject());
			}
			owner.Accept = false;
			using (OneShotServer server = new OneShotServer("200 OK", "application/x-ofx", Answer, certificate)) {
				OfxConnection engine = Engine(server.Url);
				engine.SetAcceptServerCert(new CertificateHandle(2, pfx.Pfx, ServerPfx.Password, "*"));
				Post(engine);
				Assert.Equal(Answer, engine.ReadResponseText());
				// Still two: the accepted certificate matches the server's, so the owner is not
				// asked.
				Assert.Equal(2, owner.AuthCount);
			}
		}

		[Fact]
		public void ATunnelFirewallConnectsThroughTheProxy() {
			using (OneShotServer server = new OneShotServer("200 OK", "application/x-ofx", Answer))
			using (TunnelProxy proxy = new TunnelProxy()) {
				OfxConnection engine = Engine(server.Url);
				FirewallSettings firewall = engine.GetFirewall();
				// Type "1" makes the engine open a CONNECT tunnel through the proxy.
				firewall.SetFirewallType("1");
				firewall.SetFirewallHost("127.0.0.1");
				firewall.SetFirewallPort(proxy.Port);
				Post(engine);
				// The CONNECT target is the server's host:port, not the proxy's.
				Assert.Equal("CONNECT " + new Uri(server.Url).Authority + " HTTP/1.1", proxy.ConnectLine);
				Assert.Equal(engine.RequestBody.GetText(), server.Body);
				Assert.Equal(Answer, engine.ReadResponseText());
			}
		}

		[Fact]
		public void AnHttpProxyIsSentTheWholeUrl() {
			using (OneShotServer proxy = new OneShotServer("200 OK", "application/x-ofx", Answer)) {
				// bank.example is never resolved here. The proxy gets the absolute URL in the
				// request line and answers itself.
				OfxConnection engine = Engine("http://bank.example:8080/ofx");
				engine.GetProxy().SetServer("127.0.0.1");
				engine.GetProxy().SetPort(new Uri(proxy.Url).Port);
				Post(engine);
				Assert.StartsWith("POST http://bank.example:8080/ofx HTTP/1.1\n", proxy.Head);
				Assert.Equal(Answer, engine.ReadResponseText());
			}
		}
	}
}
