using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace App.Banking {
	/* The engine as the components see it. Its static licence checks are in IEngineAccess.Licensing.cs. */
	internal abstract partial class IEngineAccess {
		/* The length of a text; 0 for none. */
		public int GetTextLength(string text) { return text == null ? 0 : text.Length; }

		/* The leading integer of a text; 0 when there is none. */
		public int ParseInt(string text) { return new TextBuffer(text).ToInt(); }

		/* The charset the event args decode byte fields with. The engine sets none, so they show as base64. */
		public string GetCharset() { return null; }

		/* The object that callers lock on to synchronize with the component. */
		public abstract object GetSyncRoot();

		/* A setting, "name" to read it or "name=value" to set it. */
		public abstract string Config(string setting);
	}

	internal interface ISyncRootSetter {
		void SetSyncRoot(object value);
	}

	internal interface ITimeoutSettings {
		/* The timeout in seconds; 0 for none. */
		int GetTimeout();
	}

	/* Posts the request data to a URL and keeps the answer. */
	internal interface IRequestPoster {
		void Post(string url);
	}

	/* A Config string taken apart: a name, with an optional index ("Name[3]"), and a value when it sets. */
	internal class RequestContext {
		private string name;
		private string value;
		private int index = -1;

		public RequestContext(string setting) {
			setting = setting ?? "";
			int equals = setting.IndexOf('=');
			name = (equals < 0 ? setting : setting.Substring(0, equals)).Trim();
			value = equals < 0 ? null : setting.Substring(equals + 1);
			int open = name.IndexOf('[');
			if (open > 0 && name.EndsWith("]")) {
				index = new TextBuffer(name.Substring(open + 1, name.Length - open - 2)).ToInt();
				name = name.Substring(0, open).Trim();
			}
		}

		/* Whether the setting has this name (case ignored). */
		public bool IsNamed(string settingName) { return string.Equals(name, settingName, StringComparison.OrdinalIgnoreCase); }

		/* Whether the setting is read (no "="). */
		public bool IsGet() { return value == null; }

		/* The value, as text, as a number and as a boolean. */
		public string GetValue() { return value ?? ""; }
		public int GetIntValue() {
			int number;
			if (!int.TryParse(GetValue().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number)) throw new EngineException(202, "Invalid value for " + name + ": " + GetValue());
			return number;
		}
		public bool GetBoolValue() {
			string text = GetValue().Trim();
			return string.Equals(text, "True", StringComparison.OrdinalIgnoreCase) || (text.Length > 0 && text != "0" && char.IsDigit(text[0]));
		}

		/* The index in brackets; -1 for none. */
		public int GetIndex() { return index; }
	}

	/* The firewall a connection goes through. FirewallType: "0" none (direct), "1" an HTTP tunnel (CONNECT),
	   "2" SOCKS 4, "3" SOCKS 5. Port 0 takes the kind's usual port (80 for a tunnel, 1080 for SOCKS). */
	internal class FirewallSettings {
		private string firewallType = "0";
		private string host = "";
		private int port = 0;
		private string user = "";
		private string password = "";

		public string GetFirewallType() { return firewallType; }
		public void SetFirewallType(string value) {
			if (value != "0" && value != "1" && value != "2" && value != "3") throw new EngineException(202, "Invalid firewall type: " + value);
			firewallType = value;
		}
		public string GetFirewallHost() { return host; }
		public void SetFirewallHost(string value) { host = value ?? ""; }
		public int GetFirewallPort() { return port; }
		public void SetFirewallPort(int value) { port = value; }
		public string GetFirewallUser() { return user; }
		public void SetFirewallUser(string value) { user = value ?? ""; }
		public string GetFirewallPassword() { return password; }
		public void SetFirewallPassword(string value) { password = value ?? ""; }
	}

	/*
	 * The connection engine: posts the request data with its content type to a URL over HTTP or HTTPS
	 * (through a firewall or an HTTP proxy if set) and keeps the answer's bytes and content type.
	 * Errors: the HTTP status for an error answer, the socket error for a failed connection,
	 * 301 timeout, 270 TLS failure, 151 an answer or firewall reply that is not HTTP/SOCKS, 155 a bad URL.
	 */
	internal class HttpConnection : IEngineAccess, ISyncRootSetter, ITimeoutSettings, IRequestPoster {
		private IEventSink owner;
		private object syncRoot;
		private int timeout = 0;
		private bool guiAvailable = true;
		private FirewallSettings firewall = new FirewallSettings();
		private IProxySettings proxy = new ProxySettings();
		private CertificateHandle acceptServerCert;
		private CertificateHandle clientCert;
		private CertificateHandle serverCert;
		private byte[] postData = new byte[0];
		private string requestContentType = "";
		private byte[] responseData = new byte[0];
		private string responseContentType = "";
		private long bytesTransferred;
		private TcpClient connection;
		private EngineException reported;

		public HttpConnection(object component, object context) {
			owner = component as IEventSink;
			syncRoot = context;
		}

		public override object GetSyncRoot() { return syncRoot; }
		public void SetSyncRoot(object value) { syncRoot = value; }

		public override string Config(string setting) {
			RequestContext property = new RequestContext(setting);
			string result = HandleProperty(property);
			if (result == null) throw new EngineException(101, "Unknown configuration setting: " + setting);
			return result;
		}

		/* The settings this engine answers; null for a setting it does not know. */
		protected internal virtual string HandleProperty(RequestContext property) {
			if (property.IsNamed("GuiAvailable")) {
				if (property.IsGet()) return guiAvailable ? "True" : "False";
				guiAvailable = property.GetBoolValue();
				return "";
			}
			return null;
		}

		/* Connection status reaches the owner here; engines that keep their own sink override it. */
		public virtual void OnConnectionStatus(string connectionEvent, int statusCode, string description, string detail) {
			if (owner != null) owner.FireConnectionStatus(connectionEvent, statusCode, description);
		}

		/* An error raised in an event handler: kept, and thrown when the engine next takes control. */
		public void ReportError(EngineException error) {
			if (reported == null) reported = error;
		}

		private void ThrowReported() {
			EngineException error = reported;
			reported = null;
			if (error != null) throw error;
		}

		/* Text compare, case ignored: 0 when equal. */
		public int CompareText(string first, string second) { return string.Compare(first, second, StringComparison.OrdinalIgnoreCase); }

		public int GetTimeout() { return timeout; }
		public void SetTimeout(int seconds) { timeout = seconds; }

		public FirewallSettings GetFirewall() { return firewall; }
		public void SetFirewall(FirewallSettings value) { firewall = value ?? new FirewallSettings(); }

		public IProxySettings GetProxy() { return proxy; }
		public void SetProxy(IProxySettings value) { proxy = value ?? new ProxySettings(); }

		/* A server certificate equal to this one is accepted without asking. */
		public CertificateHandle GetAcceptServerCert() { return acceptServerCert; }
		public void SetAcceptServerCert(CertificateHandle value) { acceptServerCert = value; }

		/* The client certificate sent when the server asks for one. */
		public CertificateHandle GetClientCert() { return clientCert; }
		public void SetClientCert(CertificateHandle value) { clientCert = value; }

		/* The certificate the server presented in the last exchange. */
		public CertificateHandle GetServerCert() { return serverCert; }

		/* The answer's bytes and content type; the request's content type and data. */
		public byte[] GetResponseData() { return responseData; }
		public string GetResponseContentType() { return responseContentType; }
		public void SetRequestContentType(string contentType) { requestContentType = contentType ?? ""; }
		public void SetPostData(byte[] data) { postData = data ?? new byte[0]; }

		/* The count of bytes moved in the last exchange. */
		public void SetBytesTransferred(long count) { bytesTransferred = count; }

		/* Clears what the last exchange left: request and answer data, content types, server certificate. */
		public void ClearExchange(int parts) {
			Disconnect();
			postData = new byte[0];
			requestContentType = "";
			responseData = new byte[0];
			responseContentType = "";
			serverCert = null;
			SetBytesTransferred(0L);
		}

		/* The connection state: false closes a connection still open. */
		public void SetConnected(bool connected) {
			if (!connected) Disconnect();
		}

		public virtual void Dispose() {
			Disconnect();
		}

		private void Disconnect() {
			TcpClient open = connection;
			connection = null;
			if (open != null) open.Close();
		}

		public void Post(string url) {
			Uri uri;
			if (!Uri.TryCreate(url ?? "", UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https")) throw new EngineException(155, "Invalid URL: " + url);
			bool secure = uri.Scheme == "https";
			responseData = new byte[0];
			responseContentType = "";
			serverCert = null;
			Disconnect();
			bool timedOut = false;
			bool connected = false;
			TcpClient client = new TcpClient();
			connection = client;
			Timer timer = timeout > 0 ? new Timer(delegate { timedOut = true; client.Close(); }, null, timeout * 1000L, Timeout.Infinite) : null;
			try {
				OnConnectionStatus("CONNECTING", 0, "Connecting to " + uri.Host + ":" + uri.Port + ".", "");
				ThrowReported();
				bool viaProxy = proxy.GetServer().Length > 0;
				Stream stream = Open(client, viaProxy ? proxy.GetServer() : uri.Host, viaProxy ? proxy.GetPort() : uri.Port);
				if (viaProxy && secure) Tunnel(stream, uri.Host, uri.Port, proxy.GetUser(), proxy.GetPassword());
				connected = true;
				OnConnectionStatus("CONNECTED", 0, "Connected to " + uri.Host + ":" + uri.Port + ".", "");
				ThrowReported();
				if (secure) stream = StartTls(stream, uri.Host);
				Exchange(stream, uri, viaProxy && !secure);
			} catch (EngineException) {
				if (timedOut) throw new EngineException(301, "Timeout.");
				throw;
			} catch (Exception ex) {
				if (timedOut) throw new EngineException(301, "Timeout.");
				if (ex is SocketException) throw new EngineException(ex, ((SocketException)ex).ErrorCode, ex.Message);
				if (ex is AuthenticationException) throw new EngineException(ex, 270, "TLS handshake failed: " + ex.Message);
				throw new EngineException(ex, 151, "Connection failed: " + ex.Message);
			} finally {
				if (timer != null) timer.Dispose();
				if (connection == client) connection = null;
				client.Close();
				if (connected) OnConnectionStatus("DISCONNECTED", 0, "Disconnected from " + uri.Host + ".", "");
			}
			ThrowReported();
		}

		/* A TCP connection to host:port, through the firewall if one is set. */
		private Stream Open(TcpClient client, string host, int port) {
			string kind = firewall.GetFirewallType();
			string firewallHost = firewall.GetFirewallHost();
			int firewallPort = firewall.GetFirewallPort();
			if (kind == "0" || firewallHost.Length == 0) {
				client.Connect(host, port);
				return client.GetStream();
			}
			client.Connect(firewallHost, firewallPort > 0 ? firewallPort : (kind == "1" ? 80 : 1080));
			Stream stream = client.GetStream();
			if (kind == "1") Tunnel(stream, host, port, firewall.GetFirewallUser(), firewall.GetFirewallPassword());
			else if (kind == "2") Socks4(stream, host, port);
			else Socks5(stream, host, port);
			return stream;
		}

		/* An HTTP CONNECT tunnel to host:port. */
		private static void Tunnel(Stream stream, string host, int port, string user, string password) {
			StringBuilder request = new StringBuilder();
			request.Append("CONNECT ").Append(host).Append(':').Append(port).Append(" HTTP/1.1\r\nHost: ").Append(host).Append(':').Append(port).Append("\r\n");
			request.Append(ProxyAuthorization(user, password));
			request.Append("\r\n");
			Write(stream, TextBuffer.Latin1.GetBytes(request.ToString()));
			string statusLine = ReadLine(stream);
			int status = StatusOf(statusLine);
			while (ReadLine(stream).Length > 0) { }
			if (status < 200 || status > 299) throw new EngineException(status, "Tunnel refused: " + statusLine);
		}

		/* The header that logs on to a proxy or tunnel with basic authentication; none without a user. */
		private static string ProxyAuthorization(string user, string password) {
			if (user.Length == 0) return "";
			return "Proxy-Authorization: Basic " + Convert.ToBase64String(TextBuffer.Latin1.GetBytes(user + ":" + password)) + "\r\n";
		}

		private void Socks4(Stream stream, string host, int port) {
			byte[] address = null;
			foreach (IPAddress candidate in Dns.GetHostAddresses(host)) {
				if (candidate.AddressFamily == AddressFamily.InterNetwork) { address = candidate.GetAddressBytes(); break; }
			}
			if (address == null) throw new EngineException(151, "SOCKS 4 needs an IPv4 address for " + host);
			MemoryStream request = new MemoryStream();
			request.WriteByte(4);
			request.WriteByte(1);
			request.WriteByte((byte)(port >> 8));
			request.WriteByte((byte)port);
			request.Write(address, 0, 4);
			byte[] user = TextBuffer.Latin1.GetBytes(firewall.GetFirewallUser());
			request.Write(user, 0, user.Length);
			request.WriteByte(0);
			Write(stream, request.ToArray());
			byte[] reply = ReadExactly(stream, 8);
			if (reply[1] != 90) throw new EngineException(151, "SOCKS 4 request refused (" + reply[1] + ").");
		}

		private void Socks5(Stream stream, string host, int port) {
			string user = firewall.GetFirewallUser();
			Write(stream, user.Length > 0 ? new byte[] { 5, 2, 0, 2 } : new byte[] { 5, 1, 0 });
			byte[] choice = ReadExactly(stream, 2);
			if (choice[1] == 2) {
				byte[] name = TextBuffer.Latin1.GetBytes(user);
				byte[] secret = TextBuffer.Latin1.GetBytes(firewall.GetFirewallPassword());
				MemoryStream login = new MemoryStream();
				login.WriteByte(1);
				login.WriteByte((byte)name.Length);
				login.Write(name, 0, name.Length);
				login.WriteByte((byte)secret.Length);
				login.Write(secret, 0, secret.Length);
				Write(stream, login.ToArray());
				if (ReadExactly(stream, 2)[1] != 0) throw new EngineException(151, "SOCKS 5 authentication failed.");
			} else if (choice[1] != 0) {
				throw new EngineException(151, "SOCKS 5 server accepts no offered authentication.");
			}
			byte[] hostName = TextBuffer.Latin1.GetBytes(host);
			MemoryStream request = new MemoryStream();
			request.Write(new byte[] { 5, 1, 0, 3, (byte)hostName.Length }, 0, 5);
			request.Write(hostName, 0, hostName.Length);
			request.WriteByte((byte)(port >> 8));
			request.WriteByte((byte)port);
			Write(stream, request.ToArray());
			byte[] reply = ReadExactly(stream, 4);
			if (reply[1] != 0) throw new EngineException(151, "SOCKS 5 request refused (" + reply[1] + ").");
			int addressLength = reply[3] == 1 ? 4 : reply[3] == 4 ? 16 : ReadExactly(stream, 1)[0];
			ReadExactly(stream, addressLength + 2);
		}

		/* TLS over the connection: the server's certificate goes to the owner's SSLServerAuthentication
		   event unless it equals the accepted one; the client certificate goes when the server asks. */
		private Stream StartTls(Stream stream, string host) {
			X509CertificateCollection clientCertificates = new X509CertificateCollection();
			if (clientCert != null) clientCertificates.Add(clientCert.GetCertificate());
			SslStream tls = new SslStream(stream, false, ValidateServer, delegate(object sender, string targetHost, X509CertificateCollection local, X509Certificate remote, string[] issuers) {
				if (local == null || local.Count == 0) return null;
				FireSslStatus("Sending client certificate: " + local[0].Subject);
				return local[0];
			});
			FireSslStatus("Starting TLS handshake with " + host + ".");
			try {
				tls.AuthenticateAsClient(host, clientCertificates, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false);
			} catch (Exception) {
				ThrowReported();
				throw;
			}
			ThrowReported();
			FireSslStatus("TLS handshake complete: " + tls.SslProtocol + ", " + tls.CipherAlgorithm + ".");
			ThrowReported();
			return tls;
		}

		private bool ValidateServer(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) {
			if (certificate == null) return false;
			byte[] encoded = certificate.GetRawCertData();
			serverCert = new CertificateHandle(encoded);
			FireSslStatus("Server certificate received: " + certificate.Subject);
			if (acceptServerCert != null && TextBuffer.Latin1.GetString(acceptServerCert.GetEncoded()) == Convert.ToBase64String(encoded)) return true;
			bool[] accept = new bool[] { errors == SslPolicyErrors.None };
			if (owner != null) owner.FireSSLServerAuthentication(serverCert.GetEncoded(), certificate.Subject, certificate.Issuer, errors == SslPolicyErrors.None ? "OK" : errors.ToString(), accept);
			return accept[0] && reported == null;
		}

		private void FireSslStatus(string message) {
			if (owner != null) owner.FireSSLStatus(message);
		}

		/* Sends the request and reads the answer. */
		private void Exchange(Stream stream, Uri uri, bool viaProxy) {
			StringBuilder head = new StringBuilder();
			head.Append("POST ").Append(viaProxy ? uri.AbsoluteUri : uri.PathAndQuery).Append(" HTTP/1.1\r\n");
			head.Append("Host: ").Append(uri.Authority).Append("\r\n");
			if (requestContentType.Length > 0) head.Append("Content-Type: ").Append(requestContentType).Append("\r\n");
			head.Append("Content-Length: ").Append(postData.Length).Append("\r\n");
			if (viaProxy) head.Append(ProxyAuthorization(proxy.GetUser(), proxy.GetPassword()));
			head.Append("Connection: close\r\n\r\n");
			Write(stream, TextBuffer.Latin1.GetBytes(head.ToString()));
			Write(stream, postData);
			string statusLine;
			int status;
			string contentType = "";
			long length = -1;
			bool chunked = false;
			do {
				statusLine = ReadLine(stream);
				status = StatusOf(statusLine);
				for (string header = ReadLine(stream); header.Length > 0; header = ReadLine(stream)) {
					int colon = header.IndexOf(':');
					if (colon < 0) continue;
					string name = header.Substring(0, colon).Trim();
					string value = header.Substring(colon + 1).Trim();
					if (CompareText(name, "Content-Type") == 0) contentType = value;
					else if (CompareText(name, "Content-Length") == 0) long.TryParse(value, out length);
					else if (CompareText(name, "Transfer-Encoding") == 0) chunked = value.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0;
				}
			} while (status >= 100 && status < 200);
			MemoryStream body = new MemoryStream();
			if (chunked) {
				for (int size = ChunkSize(ReadLine(stream)); size > 0; size = ChunkSize(ReadLine(stream))) {
					body.Write(ReadExactly(stream, size), 0, size);
					ReadLine(stream);
				}
				while (ReadLine(stream).Length > 0) { }
			} else if (length >= 0) {
				body.Write(ReadExactly(stream, (int)length), 0, (int)length);
			} else {
				stream.CopyTo(body);
			}
			responseData = body.ToArray();
			responseContentType = contentType;
			SetBytesTransferred(postData.Length + responseData.Length);
			if (status < 200 || status > 299) throw new EngineException(status, "HTTP protocol error. " + statusLine.Substring(Math.Min(statusLine.Length, 9)));
		}

		private static int StatusOf(string statusLine) {
			string[] parts = statusLine.Split(' ');
			int status;
			if (!statusLine.StartsWith("HTTP/") || parts.Length < 2 || !int.TryParse(parts[1], out status)) throw new EngineException(151, "Not an HTTP answer: " + statusLine);
			return status;
		}

		private static int ChunkSize(string line) {
			int end = line.IndexOf(';');
			return int.Parse((end < 0 ? line : line.Substring(0, end)).Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
		}

		private static void Write(Stream stream, byte[] data) {
			stream.Write(data, 0, data.Length);
			stream.Flush();
		}

		/* A line of the answer, without its end; one byte at a time, so nothing past it is read. */
		private static string ReadLine(Stream stream) {
			StringBuilder line = new StringBuilder();
			while (true) {
				int next = stream.ReadByte();
				if (next < 0) {
					if (line.Length == 0) throw new EngineException(151, "Connection closed by the server.");
					break;
				}
				if (next == '\n') break;
				if (next != '\r') line.Append((char)next);
			}
			return line.ToString();
		}

		private static byte[] ReadExactly(Stream stream, int count) {
			byte[] data = new byte[count];
			for (int done = 0; done < count; ) {
				int read = stream.Read(data, done, count - done);
				if (read <= 0) throw new EngineException(151, "Connection closed by the server.");
				done += read;
			}
			return data;
		}
	}
}
