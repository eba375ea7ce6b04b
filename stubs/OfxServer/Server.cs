// The stand-in server's network side: a TcpListener on 127.0.0.1, a small hand-written HTTP/1.1
// reader (POST with Content-Length or chunked body, GET), and TLS through SslStream when a PFX is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace OfxServer
{
    public sealed class Server : IDisposable
    {
        readonly TcpListener listener;
        readonly Bank bank;
        readonly X509Certificate2 certificate;
        volatile bool stopped;

        public int Port { get; private set; }
        public string Url { get; private set; }

        Server(Bank bank, int port, X509Certificate2 certificate)
        {
            this.bank = bank;
            this.certificate = certificate;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Url = (certificate != null ? "https" : "http") + "://127.0.0.1:" + Port + "/ofx";
            var t = new Thread(AcceptLoop) { IsBackground = true, Name = "OfxServer accept" };
            t.Start();
        }

        /// <summary>Loads the data file and listens on 127.0.0.1 (port 0: a free port). With a PFX, over TLS.</summary>
        public static Server Start(string dataFile, int port, string pfxPath = null, string pfxPassword = null)
        {
            if (string.IsNullOrEmpty(dataFile))
                dataFile = Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "bank.xml");
            var bank = Bank.Load(dataFile);
            X509Certificate2 cert = null;
            if (!string.IsNullOrEmpty(pfxPath))
                cert = new X509Certificate2(pfxPath, pfxPassword ?? "", X509KeyStorageFlags.Exportable);
            return new Server(bank, port, cert);
        }

        public void Dispose()
        {
            if (stopped) return;
            stopped = true;
            try { listener.Stop(); } catch (SocketException) { }
        }

        void AcceptLoop()
        {
            while (!stopped)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (SocketException) { if (stopped) return; continue; }
                catch (ObjectDisposedException) { return; }
                var t = new Thread(() => Serve(client)) { IsBackground = true, Name = "OfxServer connection" };
                t.Start();
            }
        }

        void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    client.ReceiveTimeout = 30000;
                    client.SendTimeout = 30000;
                    Stream stream = client.GetStream();
                    string clientCert = null;
                    if (certificate != null)
                    {
                        // Ask for a client certificate but take the connection with or without one.
                        var ssl = new SslStream(stream, false, (s, cert, chain, errors) => true);
                        ssl.AuthenticateAsServer(certificate, true, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
                        if (ssl.RemoteCertificate != null) clientCert = ssl.RemoteCertificate.Subject;
                        stream = ssl;
                    }
                    using (stream) Exchange(stream, clientCert);
                }
            }
            catch (Exception e)
            {
                if (!stopped && !(e is IOException) && !(e is AuthenticationException) && !(e is SocketException) && !(e is ObjectDisposedException))
                    Console.Error.WriteLine("OfxServer: " + e);
            }
        }

        void Exchange(Stream stream, string clientCert)
        {
            string head = ReadHead(stream);
            if (head == null) return;
            var lines = head.Split(new[] { "\r\n" }, StringSplitOptions.None);
            var first = lines[0].Split(' ');
            if (first.Length < 2) { Send(stream, Reply.Text(400, "Bad request line"), clientCert); return; }
            string method = first[0].ToUpperInvariant(), path = first[1];
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 1; i < lines.Length; i++)
            {
                int c = lines[i].IndexOf(':');
                if (c > 0) headers[lines[i].Substring(0, c).Trim()] = lines[i].Substring(c + 1).Trim();
            }
            string v;
            if (headers.TryGetValue("Expect", out v) && v.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
            {
                var cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                stream.Write(cont, 0, cont.Length);
                stream.Flush();
            }
            byte[] body = ReadBody(stream, headers);
            Reply reply;
            if (method == "POST") reply = bank.Handle(body, Url);
            else if (method == "GET" || method == "HEAD") reply = Get(path);
            else reply = Reply.Text(405, "Method not allowed");
            if (method == "HEAD") reply.Body = new byte[0];
            Send(stream, reply, clientCert);
        }

        /// <summary>GET: images by name (/images/NAME), else a short text.</summary>
        Reply Get(string path)
        {
            int q = path.IndexOf('?');
            if (q >= 0) path = path.Substring(0, q);
            if (path.StartsWith("/images/", StringComparison.Ordinal))
            {
                string name = Uri.UnescapeDataString(path.Substring(8));
                if (name.IndexOfAny(new[] { '/', '\\' }) < 0 && !name.Contains(".."))
                {
                    string file = Path.Combine(Path.Combine(bank.BaseDir, "images"), name);
                    if (File.Exists(file)) return new Reply { ContentType = Bank.ContentType(file), Body = File.ReadAllBytes(file) };
                }
                return Reply.Text(404, "Not found");
            }
            return Reply.Text(200, "Stand-in OFX server: POST OFX requests to " + Url + "\r\n");
        }

        static string ReadHead(Stream s)
        {
            var buf = new List<byte>();
            while (true)
            {
                int b = s.ReadByte();
                if (b < 0) return buf.Count == 0 ? null : Encoding.ASCII.GetString(buf.ToArray());
                buf.Add((byte)b);
                int n = buf.Count;
                if (n >= 4 && buf[n - 4] == '\r' && buf[n - 3] == '\n' && buf[n - 2] == '\r' && buf[n - 1] == '\n')
                    return Encoding.ASCII.GetString(buf.ToArray(), 0, n - 4);
                if (n == 2 && buf[0] == '\r' && buf[1] == '\n') buf.Clear();     // stray empty line before a request
                if (n > 65536) throw new IOException("header too long");
            }
        }

        static byte[] ReadBody(Stream s, Dictionary<string, string> headers)
        {
            string v;
            if (headers.TryGetValue("Transfer-Encoding", out v) && v.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                var all = new MemoryStream();
                while (true)
                {
                    string line = ReadLine(s);
                    int semi = line.IndexOf(';');
                    int size = Convert.ToInt32((semi >= 0 ? line.Substring(0, semi) : line).Trim(), 16);
                    if (size == 0) { while (ReadLine(s).Length > 0) { } break; }
                    var chunk = ReadExactly(s, size);
                    all.Write(chunk, 0, chunk.Length);
                    ReadLine(s);
                }
                return all.ToArray();
            }
            int length;
            if (headers.TryGetValue("Content-Length", out v) && int.TryParse(v, out length) && length > 0) return ReadExactly(s, length);
            return new byte[0];
        }

        static string ReadLine(Stream s)
        {
            var sb = new StringBuilder();
            while (true)
            {
                int b = s.ReadByte();
                if (b < 0) throw new IOException("connection closed");
                if (b == '\n') return sb.ToString().TrimEnd('\r');
                sb.Append((char)b);
            }
        }

        static byte[] ReadExactly(Stream s, int count)
        {
            var data = new byte[count];
            int got = 0;
            while (got < count)
            {
                int n = s.Read(data, got, count - got);
                if (n <= 0) throw new IOException("connection closed");
                got += n;
            }
            return data;
        }

        static void Send(Stream s, Reply r, string clientCert)
        {
            string reason = r.Status == 200 ? "OK" : r.Status == 400 ? "Bad Request" : r.Status == 404 ? "Not Found" : r.Status == 405 ? "Method Not Allowed" : "Error";
            var head = new StringBuilder();
            head.Append("HTTP/1.1 ").Append(r.Status).Append(' ').Append(reason).Append("\r\n");
            head.Append("Date: ").Append(DateTime.UtcNow.ToString("R")).Append("\r\n");
            head.Append("Content-Type: ").Append(r.ContentType).Append("\r\n");
            head.Append("Content-Length: ").Append(r.Body.Length).Append("\r\n");
            if (clientCert != null) head.Append("X-Client-Cert: ").Append(clientCert.Replace("\r", " ").Replace("\n", " ")).Append("\r\n");
            // Each reply carries Connection: close and one request is served per connection, where
            // HTTP/1.1 would keep the connection open by default.
            head.Append("Connection: close\r\n\r\n");
            var h = Encoding.ASCII.GetBytes(head.ToString());
            s.Write(h, 0, h.Length);
            s.Write(r.Body, 0, r.Body.Length);
            s.Flush();
        }
    }
}
