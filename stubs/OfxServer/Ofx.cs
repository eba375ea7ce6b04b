// OFX text handling for the stand-in server: a small tree, a tolerant reader for
// OFX 1.x (SGML: header lines, end tags optional for elements holding text) and
// OFX 2.x (XML with <?xml?> and <?OFX?> declarations), a writer for both, and OFX dates.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace OfxServer
{
    /// <summary>One OFX element: an aggregate (children) or an element holding text.</summary>
    public sealed class Node
    {
        public string Name;
        public string Text = "";
        public bool Aggregate;
        public Node Parent;
        public readonly List<Node> Children = new List<Node>();

        public Node(string name, bool aggregate) { Name = name; Aggregate = aggregate; }

        public static Node Agg(string name, params Node[] children)
        {
            var n = new Node(name, true);
            foreach (var c in children) n.Add(c);
            return n;
        }

        public static Node Leaf(string name, string text) { return new Node(name, false) { Text = text ?? "" }; }

        /// <summary>Adds a child (null is skipped) and returns this node.</summary>
        public Node Add(Node child)
        {
            if (child != null) { child.Parent = this; Children.Add(child); }
            return this;
        }

        /// <summary>Adds a text element unless the text is null or empty.</summary>
        public Node Add(string name, string text)
        {
            if (!string.IsNullOrEmpty(text)) Add(Leaf(name, text));
            return this;
        }

        /// <summary>Child element by path "A/B/C" (first match at each step), or null.</summary>
        public Node Get(string path)
        {
            Node cur = this;
            foreach (var part in path.Split('/'))
            {
                Node next = null;
                foreach (var c in cur.Children) if (c.Name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        /// <summary>Trimmed text at a path, or "" when missing.</summary>
        public string Val(string path)
        {
            var n = Get(path);
            return n == null ? "" : n.Text.Trim();
        }

        public List<Node> All(string name)
        {
            var list = new List<Node>();
            foreach (var c in Children) if (c.Name == name) list.Add(c);
            return list;
        }

        /// <summary>First descendant (depth first, this node excluded) with the name, or null.</summary>
        public Node Find(string name)
        {
            foreach (var c in Children)
            {
                if (c.Name == name) return c;
                var f = c.Find(name);
                if (f != null) return f;
            }
            return null;
        }

        public Node Clone()
        {
            var n = new Node(Name, Aggregate) { Text = Text };
            foreach (var c in Children) n.Add(c.Clone());
            return n;
        }
    }

    /// <summary>A parsed OFX request: its major version (1 or 2), the version text and the OFX root.</summary>
    public sealed class OfxDocument
    {
        public int Major = 1;
        public string Version = "102";
        public string NewFileUid = "NONE";
        public string OldFileUid = "NONE";
        public Node Root;

        // Aggregates of the OFX specification (request side mostly). In SGML an element that is
        // not one of these, and that has not got children, ends where the next tag starts.
        static readonly HashSet<string> Aggregates = new HashSet<string>(
            ("OFX SIGNONMSGSRQV1 SIGNONMSGSRQV2 SONRQ FI MFACHALLENGEANSWER MFACHALLENGETRNRQ MFACHALLENGERQ PINCHTRNRQ PINCHRQ " +
             "CHALLENGETRNRQ CHALLENGERQ SIGNUPMSGSRQV1 SIGNUPMSGSRQV2 ACCTINFOTRNRQ ACCTINFORQ ENROLLTRNRQ ENROLLRQ ACCTTRNRQ ACCTRQ " +
             "BANKMSGSRQV1 BANKMSGSRQV2 STMTTRNRQ STMTRQ STMTENDTRNRQ STMTENDRQ INCTRAN INCPOS BANKACCTFROM BANKACCTTO CCACCTFROM CCACCTTO " +
             "LOANACCTFROM LOANACCTTO INVACCTFROM INVACCTTO CREDITCARDMSGSRQV1 CREDITCARDMSGSRQV2 CCSTMTTRNRQ CCSTMTRQ CCSTMTENDTRNRQ CCSTMTENDRQ " +
             "LOANMSGSRQV1 LOANSTMTTRNRQ LOANSTMTRQ LOANSTMTENDTRNRQ LOANSTMTENDRQ INVSTMTMSGSRQV1 INVSTMTMSGSRQV2 INVSTMTTRNRQ INVSTMTRQ " +
             "INVSTMTENDTRNRQ INVSTMTENDRQ SECLISTMSGSRQV1 SECLISTMSGSRQV2 SECLISTTRNRQ SECLISTRQ SECRQ SECID " +
             "INTRATRNRQ INTRARQ INTRAMODRQ INTRACANRQ INTRASYNCRQ XFERINFO INTERXFERMSGSRQV1 INTERTRNRQ INTERRQ INTERMODRQ INTERCANRQ INTERSYNCRQ " +
             "BILLPAYMSGSRQV1 BILLPAYMSGSRQV2 PMTTRNRQ PMTRQ PMTMODRQ PMTCANCRQ PMTINFO PAYEE EXTDPAYEE BILLREFINFO PMTINQTRNRQ PMTINQRQ " +
             "PAYEETRNRQ PAYEERQ PAYEEMODRQ PAYEEDELRQ PMTSYNCRQ PAYEESYNCRQ PROFMSGSRQV1 PROFMSGSRQV2 PROFTRNRQ PROFRQ " +
             "IMAGEMSGSRQV1 IMAGETRNRQ IMAGERQ EMAILMSGSRQV1 MAILTRNRQ MAILRQ").Split(' '));

        /// <summary>Reads OFX 1.x or 2.x text. Throws FormatException when there is no OFX element.</summary>
        public static OfxDocument Parse(string text)
        {
            var doc = new OfxDocument();
            int first = text.IndexOf('<');
            if (first < 0) throw new FormatException("no OFX element");
            string header = text.Substring(0, first);
            bool xml = false;
            if (header.Contains("OFXHEADER"))
            {
                foreach (var line in header.Split('\n'))
                {
                    int c = line.IndexOf(':');
                    if (c < 0) continue;
                    string k = line.Substring(0, c).Trim().ToUpperInvariant(), v = line.Substring(c + 1).Trim();
                    if (k == "VERSION") doc.Version = v;
                    else if (k == "NEWFILEUID") doc.NewFileUid = v;
                    else if (k == "OLDFILEUID") doc.OldFileUid = v;
                }
            }
            var root = new Node("#document", true);
            var stack = new List<Node> { root };
            int i = first;
            while (i < text.Length)
            {
                int lt = text.IndexOf('<', i);
                string between = (lt < 0 ? text.Substring(i) : text.Substring(i, lt - i));
                if (between.Trim().Length > 0)
                {
                    var top = stack[stack.Count - 1];
                    if (top != root) top.Text += Unescape(between.Trim());
                }
                if (lt < 0) break;
                if (string.CompareOrdinal(text, lt, "<?", 0, 2) == 0)
                {
                    int e = text.IndexOf("?>", lt, StringComparison.Ordinal);
                    if (e < 0) break;
                    string pi = text.Substring(lt + 2, e - lt - 2);
                    if (pi.StartsWith("xml", StringComparison.OrdinalIgnoreCase)) xml = true;
                    if (pi.StartsWith("OFX", StringComparison.OrdinalIgnoreCase))
                    {
                        xml = true;
                        doc.Version = Attr(pi, "VERSION") ?? doc.Version;
                        doc.NewFileUid = Attr(pi, "NEWFILEUID") ?? doc.NewFileUid;
                        doc.OldFileUid = Attr(pi, "OLDFILEUID") ?? doc.OldFileUid;
                    }
                    i = e + 2;
                    continue;
                }
                if (string.CompareOrdinal(text, lt, "<!--", 0, 4) == 0)
                {
                    int e = text.IndexOf("-->", lt, StringComparison.Ordinal);
                    i = e < 0 ? text.Length : e + 3;
                    continue;
                }
                int gt = text.IndexOf('>', lt);
                if (gt < 0) break;
                string tag = text.Substring(lt + 1, gt - lt - 1).Trim();
                i = gt + 1;
                if (tag.Length == 0) continue;
                if (tag[0] == '/')
                {
                    string name = tag.Substring(1).Trim().ToUpperInvariant();
                    for (int k = stack.Count - 1; k > 0; k--)
                        if (stack[k].Name == name) { stack.RemoveRange(k, stack.Count - k); break; }
                    continue;
                }
                bool selfClosing = tag.EndsWith("/");
                if (selfClosing) tag = tag.Substring(0, tag.Length - 1);
                int sp = tag.IndexOfAny(new[] { ' ', '\t', '\r', '\n' });
                string tname = (sp < 0 ? tag : tag.Substring(0, sp)).ToUpperInvariant();
                // The element on top ends here if it holds text (SGML element), or, in SGML, if it is
                // no aggregate and has nothing in it yet (an element left empty).
                var cur = stack[stack.Count - 1];
                if (cur != root && cur.Children.Count == 0 &&
                    (cur.Text.Length > 0 || (!xml && !Aggregates.Contains(cur.Name))))
                {
                    cur.Aggregate = false;
                    stack.RemoveAt(stack.Count - 1);
                }
                var node = new Node(tname, true);
                stack[stack.Count - 1].Add(node);
                if (!selfClosing) stack.Add(node);
            }
            MarkLeaves(root);
            doc.Root = root.Get("OFX") ?? root.Find("OFX");
            if (doc.Root == null) throw new FormatException("no OFX element");
            doc.Major = xml || doc.Version.StartsWith("2") ? 2 : 1;
            if (doc.Version.Length == 0) doc.Version = doc.Major == 2 ? "211" : "102";
            return doc;
        }

        static void MarkLeaves(Node n)
        {
            if (n.Children.Count == 0 && !Aggregates.Contains(n.Name)) n.Aggregate = false;
            foreach (var c in n.Children) MarkLeaves(c);
        }

        static string Attr(string pi, string name)
        {
            int p = pi.IndexOf(name + "=", StringComparison.OrdinalIgnoreCase);
            if (p < 0) return null;
            p += name.Length + 1;
            if (p >= pi.Length) return null;
            char q = pi[p];
            if (q == '"' || q == '\'')
            {
                int e = pi.IndexOf(q, p + 1);
                return e < 0 ? null : pi.Substring(p + 1, e - p - 1);
            }
            int end = pi.IndexOf(' ', p);
            return end < 0 ? pi.Substring(p) : pi.Substring(p, end - p);
        }

        public static string Unescape(string s)
        {
            if (s.IndexOf('&') < 0) return s;
            return s.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'")
                    .Replace("&nbsp;", " ").Replace("&amp;", "&");
        }

        public static string Escape(string s)
        {
            return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        /// <summary>Writes an OFX answer in the request's form: 1.x SGML (elements holding text
        /// have no end tag, as OFX 1.x allows) or 2.x XML.</summary>
        public static string Write(Node ofx, int major, string version, string oldUid, string newUid)
        {
            var sb = new StringBuilder();
            if (major == 1)
            {
                sb.Append("OFXHEADER:100\r\nDATA:OFXSGML\r\nVERSION:").Append(version)
                  .Append("\r\nSECURITY:NONE\r\nENCODING:USASCII\r\nCHARSET:1252\r\nCOMPRESSION:NONE\r\nOLDFILEUID:")
                  .Append(oldUid).Append("\r\nNEWFILEUID:").Append(newUid).Append("\r\n\r\n");
            }
            else
            {
                sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"no\"?>\r\n");
                sb.Append("<?OFX OFXHEADER=\"200\" VERSION=\"").Append(version).Append("\" SECURITY=\"NONE\" OLDFILEUID=\"")
                  .Append(oldUid).Append("\" NEWFILEUID=\"").Append(newUid).Append("\"?>\r\n");
            }
            WriteNode(sb, ofx, major);
            return sb.ToString();
        }

        static void WriteNode(StringBuilder sb, Node n, int major)
        {
            if (n.Aggregate)
            {
                sb.Append('<').Append(n.Name).Append(">\r\n");
                foreach (var c in n.Children) WriteNode(sb, c, major);
                sb.Append("</").Append(n.Name).Append(">\r\n");
            }
            else
            {
                sb.Append('<').Append(n.Name).Append('>').Append(Escape(n.Text));
                if (major == 2) sb.Append("</").Append(n.Name).Append('>');
                sb.Append("\r\n");
            }
        }
    }

    /// <summary>OFX dates: YYYYMMDD[HHMMSS[.XXX]][[+-h[.mm]][:TZ]], without an offset taken as GMT.</summary>
    public static class OfxDate
    {
        public static bool TryParse(string s, out DateTime utc)
        {
            utc = DateTime.MinValue;
            if (s == null) return false;
            s = s.Trim();
            string main = s, zone = null;
            int br = s.IndexOf('[');
            if (br >= 0)
            {
                main = s.Substring(0, br);
                int end = s.IndexOf(']', br);
                zone = end < 0 ? s.Substring(br + 1) : s.Substring(br + 1, end - br - 1);
            }
            string digits = main, frac = "";
            int dot = main.IndexOf('.');
            if (dot >= 0) { digits = main.Substring(0, dot); frac = main.Substring(dot + 1); }
            if (digits.Length < 8) return false;
            foreach (char ch in digits) if (ch < '0' || ch > '9') return false;
            try
            {
                int y = Num(digits, 0, 4), mo = Num(digits, 4, 2), d = Num(digits, 6, 2);
                int h = digits.Length >= 10 ? Num(digits, 8, 2) : 0;
                int mi = digits.Length >= 12 ? Num(digits, 10, 2) : 0;
                int se = digits.Length >= 14 ? Num(digits, 12, 2) : 0;
                int ms = 0;
                if (frac.Length > 0)
                {
                    string f = (frac + "000").Substring(0, 3);
                    int.TryParse(f, NumberStyles.Integer, CultureInfo.InvariantCulture, out ms);
                }
                var t = new DateTime(y, mo, d, h, mi, se, ms, DateTimeKind.Unspecified);
                double offset = 0;
                if (!string.IsNullOrEmpty(zone))
                {
                    string off = zone.Split(':')[0].Trim();
                    if (off.Length > 0) double.TryParse(off, NumberStyles.Float, CultureInfo.InvariantCulture, out offset);
                }
                utc = DateTime.SpecifyKind(t.AddHours(-offset), DateTimeKind.Utc);
                return true;
            }
            catch (ArgumentException) { return false; }
        }

        /// <summary>Parsed date, or the fallback when the text is missing or not a date.</summary>
        public static DateTime Parse(string s, DateTime fallback)
        {
            DateTime d;
            return TryParse(s, out d) ? d : fallback;
        }

        static int Num(string s, int at, int len) { return int.Parse(s.Substring(at, len), CultureInfo.InvariantCulture); }

        public static string Format(DateTime utc)
        {
            return utc.ToUniversalTime().ToString("yyyyMMddHHmmss.fff", CultureInfo.InvariantCulture) + "[0:GMT]";
        }

        public static string Now() { return Format(DateTime.UtcNow); }
    }
}
