// Answers to OFX requests, all computed from the data (Data.cs) and the changes made during the run.
// Request aggregates are found wherever they stand under <OFX>: the message set wrappers
// (BANKMSGSRQV1 ...) and transaction wrappers (STMTTRNRQ ...) may be missing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace OfxServer
{
    /// <summary>An HTTP answer body with its content type.</summary>
    public sealed class Reply
    {
        public int Status = 200;
        public string ContentType = "application/x-ofx";
        public byte[] Body;
        public static Reply Text(int status, string text)
        {
            return new Reply { Status = status, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes(text) };
        }
    }

    partial class Bank
    {
        // Request aggregates this server answers.
        static readonly HashSet<string> Requests = new HashSet<string>(
            ("MFACHALLENGERQ ACCTINFORQ PROFRQ STMTRQ STMTENDRQ CCSTMTRQ CCSTMTENDRQ LOANSTMTRQ LOANSTMTENDRQ INVSTMTRQ INVSTMTENDRQ " +
             "SECLISTRQ INTRARQ INTRAMODRQ INTRACANRQ INTRASYNCRQ INTERRQ INTERMODRQ INTERCANRQ INTERSYNCRQ " +
             "PMTRQ PMTMODRQ PMTCANCRQ PMTINQRQ PMTSYNCRQ PAYEERQ PAYEEMODRQ PAYEEDELRQ PAYEESYNCRQ IMAGERQ").Split(' '));

        // Order of the message sets in an OFX answer.
        static readonly string[] SetOrder = ("SIGNON SIGNUP BANK CREDITCARD LOAN INVSTMT INTERXFER WIREXFER BILLPAY EMAIL SECLIST " +
                                             "PRESDIR PRESDLV PROF IMAGE").Split(' ');

        /// <summary>Status texts for the codes this server sends (OFX specification, status codes).</summary>
        static string Describe(int code)
        {
            switch (code)
            {
                case 0: return "Success";
                case 1: return "Client is up-to-date";
                case 2000: return "General error";
                case 2003: return "Account not found";
                case 2006: return "Source account not found";
                case 2009: return "Destination account not found";
                case 2012: return "Invalid amount";
                case 2017: return "Already canceled";
                case 2018: return "Unknown server ID";
                case 2020: return "Invalid date";
                case 3000: return "MFA Challenge authentication required";
                case 3001: return "MFA Challenge information is invalid";
                case 10501: return "Invalid payee";
                case 10502: return "Invalid payee address";
                case 10503: return "Invalid payee account number";
                case 10504: return "Insufficient funds";
                case 10510: return "Invalid payee ID";
                case 10511: return "Invalid payee city";
                case 10512: return "Invalid payee state";
                case 10513: return "Invalid payee postal code";
                case 10517: return "Invalid payee name";
                case 10519: return "Invalid payee list ID";
                case 12500: return "One or more securities not found";
                case 15500: return "Signon invalid";
                case 16512: return "Image Reference Identifier not found";
                case 16513: return "Image server is not available";
                default: return "Error";
            }
        }

        static Node Status(int code, string message = null)
        {
            string sev = code == 0 || code == 1 ? "INFO" : "ERROR";
            return Node.Agg("STATUS", Node.Leaf("CODE", code.ToString()), Node.Leaf("SEVERITY", sev))
                       .Add("MESSAGE", code == 0 ? null : (message ?? Describe(code)));
        }

        /// <summary>Thrown by a handler to answer its transaction with an OFX error status.</summary>
        class OfxError : Exception
        {
            public readonly int Code;
            public OfxError(int code, string message = null) : base(message ?? Describe(code)) { Code = code; }
        }

        /// <summary>What one request of the run needs besides the data.</summary>
        class Ctx
        {
            public OfxDocument Doc;
            public User User;
            public string Url;
            public readonly Dictionary<string, Node> Sets = new Dictionary<string, Node>();
            public readonly List<Rec> SecList = new List<Rec>();
        }

        public Reply Handle(byte[] raw, string url)
        {
            string text = Encoding.GetEncoding("iso-8859-1").GetString(raw);
            if (text.Contains("<?xml") || text.Contains("OFXHEADER=\"200\"")) text = Encoding.UTF8.GetString(raw);
            OfxDocument doc;
            try { doc = OfxDocument.Parse(text); }
            catch (FormatException e) { return Reply.Text(400, "Not an OFX request: " + e.Message); }
            lock (this)
            {
                var ctx = new Ctx { Doc = doc, Url = url };
                var rqs = new List<Node>();
                Collect(doc.Root, rqs);
                var son = doc.Root.Find("SONRQ");
                bool mfaPhase;
                string accessKey;
                int code = Signon(son, rqs, ctx, out mfaPhase, out accessKey);

                var image = rqs.FirstOrDefault(r => r.Name == "IMAGERQ");
                if (image != null) return Image(image, code, ctx);

                var sonrs = Node.Agg("SONRS", Status(code), Node.Leaf("DTSERVER", OfxDate.Now()))
                    .Add("LANGUAGE", son != null && son.Val("LANGUAGE").Length > 0 ? son.Val("LANGUAGE") : Fi["language"]);
                if (code == 0) sonrs.Add("DTPROFUP", Fi["dtprofup"]).Add("DTACCTUP", Fi["dtacctup"]);
                if (son != null && son.Get("FI") != null) sonrs.Add(son.Get("FI").Clone());
                if (son != null) sonrs.Add("SESSCOOKIE", son.Val("SESSCOOKIE"));
                sonrs.Add("ACCESSKEY", accessKey);
                string signonSet = son != null && son.Parent != null && son.Parent.Name.EndsWith("V2") ? "SIGNONMSGSRSV2" : "SIGNONMSGSRSV1";
                SetFor(ctx, signonSet).Add(sonrs);

                if (code == 0)
                {
                    foreach (var rq in rqs)
                    {
                        if (mfaPhase && rq.Name != "MFACHALLENGERQ") continue;   // only the questions until answered
                        Answer(rq, ctx);
                    }
                    if (ctx.SecList.Count > 0)
                    {
                        var list = Node.Agg("SECLIST");
                        foreach (var s in ctx.SecList) list.Add(SecInfo(s));
                        SetFor(ctx, "SECLISTMSGSRSV1").Add(list);
                    }
                }
                var ofx = Node.Agg("OFX");
                foreach (var set in ctx.Sets.OrderBy(kv => Rank(kv.Key))) ofx.Add(set.Value);
                string version = doc.Version;
                string body = OfxDocument.Write(ofx, doc.Major, version, doc.OldFileUid, doc.NewFileUid);
                var enc = doc.Major == 2 ? (Encoding)new UTF8Encoding(false) : Encoding.GetEncoding("iso-8859-1");
                return new Reply { Body = enc.GetBytes(body) };
            }
        }

        static int Rank(string set)
        {
            string name = set;
            int p = name.IndexOf("MSGSRS", StringComparison.Ordinal);
            if (p > 0) name = name.Substring(0, p);
            int i = Array.IndexOf(SetOrder, name);
            return (i < 0 ? SetOrder.Length : i) * 2 + (set.EndsWith("V2") ? 1 : 0);
        }

        /// <summary>Request aggregates anywhere under the node, in document order (not looking inside one found).</summary>
        static void Collect(Node n, List<Node> found)
        {
            foreach (var c in n.Children)
            {
                if (Requests.Contains(c.Name)) found.Add(c);
                else if (c.Name != "SONRQ") Collect(c, found);
            }
        }

        static Node SetFor(Ctx ctx, string name)
        {
            Node set;
            if (!ctx.Sets.TryGetValue(name, out set)) ctx.Sets[name] = set = Node.Agg(name);
            return set;
        }

        /// <summary>The answer's message set: the request's own wrapper (…MSGSRQVn to …MSGSRSVn) when it has one.</summary>
        static string SetName(Node rq, string fallback)
        {
            for (var p = rq.Parent; p != null; p = p.Parent)
            {
                int i = p.Name.IndexOf("MSGSRQV", StringComparison.Ordinal);
                if (i > 0) return p.Name.Substring(0, i) + "MSGSRSV" + p.Name.Substring(i + 7);
            }
            return fallback;
        }

        // ---------------------------------------------------------------- signon and MFA

        int Signon(Node son, List<Node> rqs, Ctx ctx, out bool mfaPhase, out string accessKey)
        {
            mfaPhase = false;
            accessKey = null;
            if (son == null) return 15500;
            string id = son.Val("USERID"), pass = son.Val("USERPASS");
            // The profile may be asked for anonymously (OFX: USERID anonymous000...).
            if (id.StartsWith("anonymous", StringComparison.OrdinalIgnoreCase) && rqs.Count > 0 && rqs.All(r => r.Name == "PROFRQ"))
                return 0;
            var user = Users.FirstOrDefault(u => u.Id == id);
            if (user == null || user.Password != pass) return 15500;
            ctx.User = user;
            if (!user.Mfa) return 0;
            string key = son.Val("ACCESSKEY");
            if (key.Length > 0 && user.AccessKeys.Contains(key)) return 0;
            var answers = son.All("MFACHALLENGEANSWER");
            if (answers.Count > 0)
            {
                foreach (var q in user.Challenges)
                {
                    var a = answers.FirstOrDefault(x => x.Val("MFAPHRASEID") == q["id"]);
                    if (a == null || !string.Equals(a.Val("MFAPHRASEA"), q["answer"].Trim(), StringComparison.OrdinalIgnoreCase))
                        return 3001;
                }
                accessKey = "AK" + Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
                user.AccessKeys.Add(accessKey);
                return 0;
            }
            if (rqs.Any(r => r.Name == "MFACHALLENGERQ")) { mfaPhase = true; return 0; }
            return 3000;
        }

        Node MfaChallenges(Ctx ctx)
        {
            var rs = Node.Agg("MFACHALLENGERS");
            if (ctx.User != null)
                foreach (var q in ctx.User.Challenges)
                    rs.Add(Node.Agg("MFACHALLENGE", Node.Leaf("MFAPHRASEID", q["id"])).Add("MFAPHRASELABEL", q["label"]));
            return rs;
        }

        // ---------------------------------------------------------------- dispatch

        void Answer(Node rq, Ctx ctx)
        {
            string trn, set;
            switch (rq.Name)
            {
                case "MFACHALLENGERQ": trn = "MFACHALLENGETRNRS"; set = "SIGNONMSGSRSV1"; break;
                case "ACCTINFORQ": trn = "ACCTINFOTRNRS"; set = "SIGNUPMSGSRSV1"; break;
                case "PROFRQ": trn = "PROFTRNRS"; set = "PROFMSGSRSV1"; break;
                case "STMTRQ": trn = "STMTTRNRS"; set = "BANKMSGSRSV1"; break;
                case "STMTENDRQ": trn = "STMTENDTRNRS"; set = "BANKMSGSRSV1"; break;
                case "CCSTMTRQ": trn = "CCSTMTTRNRS"; set = "CREDITCARDMSGSRSV1"; break;
                case "CCSTMTENDRQ": trn = "CCSTMTENDTRNRS"; set = "CREDITCARDMSGSRSV1"; break;
                case "LOANSTMTRQ": trn = "LOANSTMTTRNRS"; set = "LOANMSGSRSV1"; break;
                case "LOANSTMTENDRQ": trn = "LOANSTMTENDTRNRS"; set = "LOANMSGSRSV1"; break;
                case "INVSTMTRQ": trn = "INVSTMTTRNRS"; set = "INVSTMTMSGSRSV1"; break;
                case "INVSTMTENDRQ": trn = "INVSTMTENDTRNRS"; set = "INVSTMTMSGSRSV1"; break;
                case "SECLISTRQ": trn = "SECLISTTRNRS"; set = "SECLISTMSGSRSV1"; break;
                case "INTRARQ": case "INTRAMODRQ": case "INTRACANRQ": trn = "INTRATRNRS"; set = "BANKMSGSRSV1"; break;
                case "INTERRQ": case "INTERMODRQ": case "INTERCANRQ": trn = "INTERTRNRS"; set = "INTERXFERMSGSRSV1"; break;
                case "PMTRQ": case "PMTMODRQ": case "PMTCANCRQ": trn = "PMTTRNRS"; set = "BILLPAYMSGSRSV1"; break;
                case "PMTINQRQ": trn = "PMTINQTRNRS"; set = "BILLPAYMSGSRSV1"; break;
                case "PAYEERQ": case "PAYEEMODRQ": case "PAYEEDELRQ": trn = "PAYEETRNRS"; set = "BILLPAYMSGSRSV1"; break;
                case "INTRASYNCRQ": SetFor(ctx, SetName(rq, "BANKMSGSRSV1")).Add(Sync(rq, ctx, "INTRA")); return;
                case "INTERSYNCRQ": SetFor(ctx, SetName(rq, "INTERXFERMSGSRSV1")).Add(Sync(rq, ctx, "INTER")); return;
                case "PMTSYNCRQ": SetFor(ctx, SetName(rq, "BILLPAYMSGSRSV1")).Add(Sync(rq, ctx, "PMT")); return;
                case "PAYEESYNCRQ": SetFor(ctx, SetName(rq, "BILLPAYMSGSRSV1")).Add(Sync(rq, ctx, "PAYEE")); return;
                default: return;
            }
            // The transaction wrapper's name and TRNUID come from the request's wrapper when it has one.
            Node wrap = rq.Parent != null && rq.Parent.Name.EndsWith("TRNRQ") ? rq.Parent : null;
            if (wrap != null) trn = wrap.Name.Substring(0, wrap.Name.Length - 2) + "RS";
            string trnuid = wrap != null ? wrap.Val("TRNUID") : rq.Val("TRNUID");
            if (trnuid.Length == 0 && rq.Parent != null) trnuid = rq.Parent.Val("TRNUID");
            if (trnuid.Length == 0) trnuid = "0";
            int code = 0;
            string message = null;
            var body = new List<Node>();
            try
            {
                body.AddRange(Run(rq, ctx, trnuid));
            }
            catch (OfxError e) { code = e.Code; message = e.Message; body.Clear(); }
            if (code == 0 && rq.Name == "PROFRQ" && body.Count == 0) code = 1;    // client's profile is up to date
            var rs = Node.Agg(trn, Node.Leaf("TRNUID", trnuid), Status(code, message));
            if (wrap != null) rs.Add("CLTCOOKIE", wrap.Val("CLTCOOKIE"));
            foreach (var b in body) rs.Add(b);
            SetFor(ctx, SetName(rq, set)).Add(rs);
            if (code == 0) Log(rq, ctx, rs);
        }

        IEnumerable<Node> Run(Node rq, Ctx ctx, string trnuid)
        {
            switch (rq.Name)
            {
                case "MFACHALLENGERQ": return new[] { MfaChallenges(ctx) };
                case "ACCTINFORQ": return new[] { AcctInfo(rq, ctx) };
                case "PROFRQ": return Profile(rq, ctx);
                case "STMTRQ": return new[] { Statement(rq, ctx, "BANK") };
                case "CCSTMTRQ": return new[] { Statement(rq, ctx, "CC") };
                case "LOANSTMTRQ": return new[] { Statement(rq, ctx, "LOAN") };
                case "INVSTMTRQ": return new[] { InvStatement(rq, ctx) };
                case "STMTENDRQ": return new[] { Closings(rq, ctx, "BANK") };
                case "CCSTMTENDRQ": return new[] { Closings(rq, ctx, "CC") };
                case "LOANSTMTENDRQ": return new[] { Closings(rq, ctx, "LOAN") };
                case "INVSTMTENDRQ": return new[] { Closings(rq, ctx, "INV") };
                case "SECLISTRQ": return SecList(rq, ctx);
                case "INTRARQ": case "INTERRQ": return new[] { AddTransfer(rq, ctx, trnuid) };
                case "INTRAMODRQ": case "INTERMODRQ": return new[] { ModTransfer(rq, ctx, trnuid) };
                case "INTRACANRQ": case "INTERCANRQ": return new[] { CancelTransfer(rq, ctx, trnuid) };
                case "PMTRQ": return new[] { AddPayment(rq, ctx, trnuid) };
                case "PMTMODRQ": return new[] { ModPayment(rq, ctx, trnuid) };
                case "PMTCANCRQ": return new[] { CancelPayment(rq, ctx, trnuid) };
                case "PMTINQRQ": return new[] { InquirePayment(rq, ctx) };
                case "PAYEERQ": return new[] { AddPayee(rq, ctx, trnuid) };
                case "PAYEEMODRQ": return new[] { ModPayee(rq, ctx, trnuid) };
                case "PAYEEDELRQ": return new[] { DeletePayee(rq, ctx) };
            }
            return new Node[0];
        }

        // ---------------------------------------------------------------- accounts

        /// <summary>The account aggregate of a request (e.g. BANKACCTFROM), or the request itself
        /// when the account's elements stand in it directly (wrapper missing).</summary>
        static Node AcctNode(Node parent, params string[] names)
        {
            if (parent == null) return null;
            foreach (var n in names) { var a = parent.Get(n); if (a != null) return a; }
            if (parent.Get("ACCTID") != null || parent.Get("LOANACCTID") != null) return parent;
            return null;
        }

        static bool Matches(Account a, Node n, params string[] kinds)
        {
            if (n == null || !kinds.Contains(a.Kind)) return false;
            string id = n.Val(a.Kind == "LOAN" ? "LOANACCTID" : "ACCTID");
            if (id.Length == 0 && a.Kind == "LOAN") id = n.Val("ACCTID");
            if (id != a.AcctId) return false;
            if (a.Kind == "BANK" && n.Val("BANKID").Length > 0 && n.Val("BANKID") != a["bankid"]) return false;
            if (a.Kind == "INV" && n.Val("BROKERID").Length > 0 && n.Val("BROKERID") != a["brokerid"]) return false;
            return true;
        }

        static Account Own(Ctx ctx, Node n, params string[] kinds)
        {
            return ctx.User == null ? null : ctx.User.Accounts.FirstOrDefault(a => Matches(a, n, kinds));
        }

        Account AnyAccount(Node n, params string[] kinds)
        {
            foreach (var u in Users) foreach (var a in u.Accounts) if (Matches(a, n, kinds)) return a;
            return null;
        }

        static Node AcctFrom(Account a, string name)
        {
            var n = Node.Agg(name);
            switch (a.Kind)
            {
                case "BANK":
                    n.Add("BANKID", a["bankid"]).Add("BRANCHID", a["branchid"]).Add("ACCTID", a["acctid"])
                     .Add("ACCTTYPE", a["accttype"]).Add("ACCTKEY", a["acctkey"]);
                    break;
                case "CC": n.Add("ACCTID", a["acctid"]).Add("ACCTKEY", a["acctkey"]); break;
                case "LOAN": n.Add("LOANACCTID", a["loanacctid"]).Add("LOANACCTTYPE", a["loanaccttype"]); break;
                case "INV": n.Add("BROKERID", a["brokerid"]).Add("ACCTID", a["acctid"]); break;
            }
            return n;
        }

        static string FromName(string kind)
        {
            return kind == "CC" ? "CCACCTFROM" : kind == "LOAN" ? "LOANACCTFROM" : kind == "INV" ? "INVACCTFROM" : "BANKACCTFROM";
        }

        string Curdef(Account a) { return a.Has("curdef") ? a["curdef"] : Fi["curdef"]; }

        Node AcctInfo(Node rq, Ctx ctx)
        {
            var rs = Node.Agg("ACCTINFORS", Node.Leaf("DTACCTUP", Fi["dtacctup"]));
            DateTime since = OfxDate.Parse(rq.Val("DTACCTUP"), DateTime.MinValue);
            if (ctx.User == null || since >= OfxDate.Parse(Fi["dtacctup"], DateTime.MinValue)) return rs;   // up to date
            foreach (var a in ctx.User.Accounts)
            {
                var info = Node.Agg("ACCTINFO").Add("DESC", a["desc"]).Add("PHONE", a["phone"]);
                string svc = a.Has("svcstatus") ? a["svcstatus"] : "ACTIVE";
                Func<string, string> yn = k => a[k].Length > 0 ? a[k] : "N";
                switch (a.Kind)
                {
                    case "BANK":
                    case "CC":
                    case "LOAN":
                        string name = a.Kind == "BANK" ? "BANKACCTINFO" : a.Kind == "CC" ? "CCACCTINFO" : "LOANACCTINFO";
                        info.Add(Node.Agg(name, AcctFrom(a, FromName(a.Kind)), Node.Leaf("SUPTXDL", yn("suptxdl")),
                            Node.Leaf("XFERSRC", yn("xfersrc")), Node.Leaf("XFERDEST", yn("xferdest")), Node.Leaf("SVCSTATUS", svc)));
                        if (a.Kind == "BANK" && a["billpay"] == "Y")
                            info.Add(Node.Agg("BPACCTINFO", AcctFrom(a, "BANKACCTFROM"), Node.Leaf("SVCSTATUS", svc)));
                        break;
                    case "INV":
                        info.Add(Node.Agg("INVACCTINFO", AcctFrom(a, "INVACCTFROM"),
                            Node.Leaf("USPRODUCTTYPE", a.Has("usproducttype") ? a["usproducttype"] : "NORMAL"),
                            Node.Leaf("CHECKING", yn("checking")), Node.Leaf("SVCSTATUS", svc))
                            .Add("INVACCTTYPE", a["invaccttype"]));
                        break;
                }
                rs.Add(info);
            }
            return rs;
        }

        // ---------------------------------------------------------------- profile

        IEnumerable<Node> Profile(Node rq, Ctx ctx)
        {
            DateTime since = OfxDate.Parse(rq.Val("DTPROFUP"), DateTime.MinValue);
            if (since >= OfxDate.Parse(Fi["dtprofup"], DateTime.MinValue)) return new Node[0];
            bool https = ctx.Url.StartsWith("https", StringComparison.OrdinalIgnoreCase);
            var sets = Node.Agg("MSGSETLIST");
            foreach (var kv in MsgSets)
            {
                var m = kv.Key;
                string ver = m.Has("ver") ? m["ver"] : "1";
                var core = Node.Agg("MSGSETCORE", Node.Leaf("VER", ver), Node.Leaf("URL", ctx.Url), Node.Leaf("OFXSEC", "NONE"),
                    Node.Leaf("TRANSPSEC", https ? "Y" : "N"), Node.Leaf("SIGNONREALM", m.Has("realm") ? m["realm"] : "DEFAULT"),
                    Node.Leaf("LANGUAGE", Fi["language"]), Node.Leaf("SYNCMODE", m.Has("syncmode") ? m["syncmode"] : "LITE"))
                    .Add("REFRESHSUPT", m["refreshsupt"])
                    .Add(Node.Leaf("RESPFILEER", m.Has("respfileer") ? m["respfileer"] : "N")).Add("SPNAME", m["spname"]);
                var v = Node.Agg(m["name"] + "MSGSETV" + ver, core);
                foreach (var x in kv.Value) v.Add(x.Clone());
                sets.Add(Node.Agg(m["name"] + "MSGSET", v));
            }
            var infos = Node.Agg("SIGNONINFOLIST");
            foreach (var s in SignonInfos)
            {
                var si = Node.Agg("SIGNONINFO");
                foreach (var k in new[] { "SIGNONREALM", "MIN", "MAX", "CHARTYPE", "CASESEN", "SPECIAL", "SPACES", "PINCH", "CHGPINFIRST",
                                          "USERCRED1LABEL", "USERCRED2LABEL", "CLIENTUIDREQ", "AUTHTOKENFIRST", "AUTHTOKENLABEL",
                                          "AUTHTOKENINFOURL", "MFACHALLENGESUPT", "MFACHALLENGEFIRST", "ACCESSTOKENREQ" })
                    si.Add(k, s[k]);
                infos.Add(si);
            }
            var rs = Node.Agg("PROFRS", sets, infos).Add("DTPROFUP", Fi["dtprofup"]).Add("FINAME", Fi["name"]);
            foreach (var k in new[] { "ADDR1", "ADDR2", "ADDR3", "CITY", "STATE", "POSTALCODE", "COUNTRY", "CSPHONE", "TSPHONE", "FAXPHONE" })
                rs.Add(k, Fi[k]);
            rs.Add("URL", Fi.Has("url") ? Fi["url"] : ctx.Url).Add("EMAIL", Fi["email"]);
            return new[] { rs };
        }

        // ---------------------------------------------------------------- statements

        /// <summary>Date range of a request: DTSTART inclusive, DTEND exclusive (OFX); missing ends are open.</summary>
        static void Range(Node n, out DateTime start, out DateTime end)
        {
            start = n == null ? DateTime.MinValue : OfxDate.Parse(n.Val("DTSTART"), DateTime.MinValue);
            end = n == null ? DateTime.MaxValue : OfxDate.Parse(n.Val("DTEND"), DateTime.MaxValue);
        }

        static bool In(string date, DateTime start, DateTime end)
        {
            DateTime d;
            if (!OfxDate.TryParse(date, out d)) return false;
            return d >= start && d < end;
        }

        static bool Yes(Node n, string path) { return n != null && n.Val(path).Equals("Y", StringComparison.OrdinalIgnoreCase); }

        static string ImageRef(Account a, Rec r) { return r.Has("imageref") ? r["imageref"] : "IMG-" + a.AcctId + "-" + r["fitid"]; }

        static Node ImageData(Account a, Rec r, string type)
        {
            return Node.Agg("IMAGEDATA", Node.Leaf("IMAGETYPE", type), Node.Leaf("IMAGEREF", ImageRef(a, r)), Node.Leaf("IMAGEREFTYPE", "OPAQUE"));
        }

        Node Statement(Node rq, Ctx ctx, string kind)
        {
            string from = FromName(kind);
            var a = Own(ctx, AcctNode(rq, from), kind);
            if (a == null) throw new OfxError(2003);
            var inc = rq.Get("INCTRAN");
            string rsName = kind == "CC" ? "CCSTMTRS" : kind == "LOAN" ? "LOANSTMTRS" : "STMTRS";
            var rs = Node.Agg(rsName, Node.Leaf("CURDEF", Curdef(a)), AcctFrom(a, from));
            if (inc != null && !inc.Val("INCLUDE").Equals("N", StringComparison.OrdinalIgnoreCase))
            {
                DateTime s, e;
                Range(inc, out s, out e);
                bool images = Yes(rq, "INCTRANIMG");
                var list = Node.Agg(kind == "LOAN" ? "LOANTRANLIST" : "BANKTRANLIST");
                var picked = a.Trns.Where(t => In(t["dtposted"], s, e)).ToList();
                string first = a.Trns.Select(t => t["dtposted"]).OrderBy(d => OfxDate.Parse(d, DateTime.MaxValue)).FirstOrDefault();
                list.Add(Node.Leaf("DTSTART", inc.Val("DTSTART").Length > 0 ? inc.Val("DTSTART") : first ?? OfxDate.Now()));
                list.Add(Node.Leaf("DTEND", inc.Val("DTEND").Length > 0 ? inc.Val("DTEND") : OfxDate.Now()));
                foreach (var t in picked) list.Add(kind == "LOAN" ? LoanTrn(a, t, images) : StmtTrn(a, t, images));
                rs.Add(list);
            }
            if (kind == "LOAN")
            {
                // PRINYTD / PRINLTD: principal paid this year (of DTASOF) and in all, from the payments.
                int year = OfxDate.Parse(a.LedgerAsOf, DateTime.UtcNow).Year;
                decimal ytd = 0, ltd = 0;
                foreach (var t in a.Trns)
                {
                    decimal p = -Dec(t["prinamt"]);
                    if (p <= 0) continue;
                    ltd += p;
                    if (OfxDate.Parse(t["dtposted"], DateTime.MinValue).Year == year) ytd += p;
                }
                rs.Add(Node.Agg("PRINBAL", Node.Leaf("BALAMT", Amt(a.Ledger)), Node.Leaf("DTASOF", a.LedgerAsOf),
                                Node.Leaf("PRINYTD", Amt(ytd)), Node.Leaf("PRINLTD", Amt(ltd))));
            }
            else rs.Add(Node.Agg("LEDGERBAL", Node.Leaf("BALAMT", Amt(a.Ledger)), Node.Leaf("DTASOF", a.LedgerAsOf)));
            if (a.HasAvail) rs.Add(Node.Agg("AVAILBAL", Node.Leaf("BALAMT", Amt(a.Avail)), Node.Leaf("DTASOF", a.AvailAsOf)));
            rs.Add("MKTGINFO", a.Mktg);
            return rs;
        }

        static Node StmtTrn(Account a, Rec t, bool images)
        {
            var n = Node.Agg("STMTTRN", Node.Leaf("TRNTYPE", t["trntype"]), Node.Leaf("DTPOSTED", t["dtposted"]))
                .Add("DTUSER", t["dtuser"]).Add("DTAVAIL", t["dtavail"]).Add(Node.Leaf("TRNAMT", t["trnamt"]))
                .Add(Node.Leaf("FITID", t["fitid"])).Add("CORRECTFITID", t["correctfitid"]).Add("CORRECTACTION", t["correctaction"])
                .Add("SRVRTID", t["srvrtid"]).Add("CHECKNUM", t["checknum"]).Add("REFNUM", t["refnum"]).Add("SIC", t["sic"])
                .Add("PAYEEID", t["payeeid"]).Add("NAME", t["name"]).Add("MEMO", t["memo"]);
            if (images && t.Has("image")) n.Add(ImageData(a, t, "TRANSACTION"));
            return n;
        }

        static Node LoanTrn(Account a, Rec t, bool images)
        {
            var amt = Node.Agg("LOANTRNAMT").Add("PRINAMT", t["prinamt"]).Add("INTAMT", t["intamt"]);
            if (t.Has("escrwtotal")) amt.Add(Node.Agg("ESCRWAMT", Node.Leaf("ESCRWTOTAL", t["escrwtotal"])));
            var n = Node.Agg("LOANSTMTTRN", Node.Leaf("LOANTRNTYPE", t["loantrntype"]), Node.Leaf("DTPOSTED", t["dtposted"]))
                .Add("DTUSER", t["dtuser"]).Add(Node.Leaf("FITID", t["fitid"])).Add(Node.Leaf("TRNAMT", t["trnamt"]))
                .Add(amt).Add("NAME", t["name"]).Add("MEMO", t["memo"]);
            if (images && t.Has("image")) n.Add(ImageData(a, t, "TRANSACTION"));
            return n;
        }

        static readonly string[] ClosingFields = ("FITID DTOPEN DTCLOSE DTNEXT BALOPEN BALCLOSE BALMIN INTYTD DTPMTDUE MINPMTDUE " +
            "PASTDUEAMT LATEFEEAMT FINCHG DEPANDCREDIT PAYANDCREDIT CHKANDDEB PURANDADV DEBADJ TOTALFEES TOTALINT CREDITLIMIT " +
            "CASHADVCREDITLIMIT DTPOSTSTART DTPOSTEND").Split(' ');

        Node Closings(Node rq, Ctx ctx, string kind)
        {
            string from = FromName(kind);
            var a = Own(ctx, AcctNode(rq, from), kind);
            if (a == null) throw new OfxError(2003);
            DateTime s, e;
            Range(rq, out s, out e);
            bool images = Yes(rq, "INCSTMTIMG") || Yes(rq, "INCIMAGES");
            string prefix = kind == "CC" ? "CC" : kind;
            var rs = Node.Agg(prefix == "BANK" ? "STMTENDRS" : prefix + "STMTENDRS", Node.Leaf("CURDEF", Curdef(a)), AcctFrom(a, from));
            foreach (var c in a.Closings.Where(c => In(c["dtclose"], s, e)))
            {
                var n = Node.Agg(kind == "BANK" ? "CLOSING" : prefix + "CLOSING");
                foreach (var f in ClosingFields)
                    if (!(kind == "LOAN" && f == "DTPMTDUE")) n.Add(f, c[f]);
                if (kind == "LOAN")
                {
                    // Shapes the library reads: LOANIRATE/LOANINTRATE + RATETYPE, LOANPMT/PMTAMT + DTPMTDUE, LOANINT/LOANINTYTD.
                    if (c.Has("loanintrate")) n.Add(Node.Agg("LOANIRATE", Node.Leaf("LOANINTRATE", c["loanintrate"])).Add("RATETYPE", c["ratetype"]));
                    if (c.Has("pmtamt")) n.Add(Node.Agg("LOANPMT", Node.Leaf("PMTAMT", c["pmtamt"])).Add("DTPMTDUE", c["dtpmtdue"]));
                    if (c.Has("loanintytd")) n.Add(Node.Agg("LOANINT", Node.Leaf("LOANINTYTD", c["loanintytd"])));
                }
                n.Add("MKTGINFO", c["mktginfo"]);
                if (images && c.Has("image")) n.Add(ImageData(a, c, "STATEMENT"));
                rs.Add(n);
            }
            return rs;
        }

        // ---------------------------------------------------------------- investments

        Rec Security(string uniqueId) { return Securities.FirstOrDefault(s => s["uniqueid"] == uniqueId); }

        Node SecId(string uniqueId)
        {
            var s = Security(uniqueId);
            return Node.Agg("SECID", Node.Leaf("UNIQUEID", uniqueId), Node.Leaf("UNIQUEIDTYPE", s != null && s.Has("uniqueidtype") ? s["uniqueidtype"] : "CUSIP"));
        }

        void UseSecurity(Ctx ctx, string uniqueId)
        {
            var s = Security(uniqueId);
            if (s != null && !ctx.SecList.Contains(s)) ctx.SecList.Add(s);
        }

        Node SecInfo(Rec s)
        {
            var info = Node.Agg("SECINFO", SecId(s["uniqueid"]), Node.Leaf("SECNAME", s["secname"])).Add("TICKER", s["ticker"])
                .Add("FIID", s["fiid"]).Add("UNITPRICE", s["unitprice"]).Add("DTASOF", s["dtasof"]).Add("MEMO", s["memo"]);
            string type = s["type"].ToUpperInvariant();
            var n = Node.Agg(type + "INFO", info);
            switch (type)
            {
                case "STOCK": n.Add("STOCKTYPE", s["stocktype"]).Add("YIELD", s["yield"]).Add("ASSETCLASS", s["assetclass"]); break;
                case "MF":
                    n.Add("MFTYPE", s["mftype"]).Add("YIELD", s["yield"]);
                    if (s.Has("assetclass"))
                        n.Add(Node.Agg("MFASSETCLASS", Node.Agg("PORTION", Node.Leaf("ASSETCLASS", s["assetclass"]), Node.Leaf("PERCENT", "100"))));
                    break;
                case "DEBT":
                    n.Add("PARVALUE", s["parvalue"]).Add("DEBTTYPE", s["debttype"]).Add("COUPONRT", s["couponrt"])
                     .Add("DTMAT", s["dtmat"]).Add("ASSETCLASS", s["assetclass"]);
                    break;
                case "OPT":
                    n.Add("OPTTYPE", s["opttype"]).Add("STRIKEPRICE", s["strikeprice"]).Add("DTEXPIRE", s["dtexpire"])
                     .Add("SHPERCTRCT", s["shperctrct"]).Add("ASSETCLASS", s["assetclass"]);
                    break;
                default: n.Add("TYPEDESC", s["typedesc"]).Add("ASSETCLASS", s["assetclass"]); break;
            }
            return n;
        }

        static readonly string[] InvFields = ("SECID INCOMETYPE OLDUNITS NEWUNITS NUMERATOR DENOMINATOR TFERACTION POSTYPE UNITS UNITPRICE " +
            "MARKUP MARKDOWN COMMISSION TAXES FEES LOAD WITHHOLDING TOTAL GAIN SUBACCTSEC SUBACCTTO SUBACCTFROM SUBACCTFUND").Split(' ');

        Node InvTrn(Account a, Rec t, Ctx ctx)
        {
            string type = t["type"].ToUpperInvariant();
            if (type == "INVBANKTRAN")
            {
                var st = StmtTrn(a, t, false);
                return Node.Agg("INVBANKTRAN", st, Node.Leaf("SUBACCTFUND", t.Has("subacctfund") ? t["subacctfund"] : "CASH"));
            }
            var invtran = Node.Agg("INVTRAN", Node.Leaf("FITID", t["fitid"])).Add("SRVRTID", t["srvrtid"])
                .Add(Node.Leaf("DTTRADE", t["dttrade"])).Add("DTSETTLE", t["dtsettle"]).Add("MEMO", t["memo"]);
            var inner = Node.Agg(type.StartsWith("BUY") ? "INVBUY" : type.StartsWith("SELL") ? "INVSELL" : type, invtran);
            foreach (var f in InvFields)
            {
                if (f == "SECID") { if (t.Has("secid")) { inner.Add(SecId(t["secid"])); UseSecurity(ctx, t["secid"]); } }
                else inner.Add(f, t[f]);
            }
            if (inner.Name == type) return inner;
            return Node.Agg(type, inner).Add("BUYTYPE", t["buytype"]).Add("SELLTYPE", t["selltype"])
                .Add("ACCRDINT", t["accrdint"]).Add("OPTBUYTYPE", t["optbuytype"]).Add("OPTSELLTYPE", t["optselltype"])
                .Add("SHPERCTRCT", t["shperctrct"]);
        }

        Node InvStatement(Node rq, Ctx ctx)
        {
            var a = Own(ctx, AcctNode(rq, "INVACCTFROM"), "INV");
            if (a == null) throw new OfxError(2003);
            string now = OfxDate.Now();
            var rs = Node.Agg("INVSTMTRS", Node.Leaf("DTASOF", a.Has("dtasof") ? a["dtasof"] : now), Node.Leaf("CURDEF", Curdef(a)),
                              AcctFrom(a, "INVACCTFROM"));
            var inc = rq.Get("INCTRAN");
            if (inc != null && !inc.Val("INCLUDE").Equals("N", StringComparison.OrdinalIgnoreCase))
            {
                DateTime s, e;
                Range(inc, out s, out e);
                var list = Node.Agg("INVTRANLIST",
                    Node.Leaf("DTSTART", inc.Val("DTSTART").Length > 0 ? inc.Val("DTSTART") :
                        a.InvTrns.Select(t => t.Has("dttrade") ? t["dttrade"] : t["dtposted"]).OrderBy(d => OfxDate.Parse(d, DateTime.MaxValue)).FirstOrDefault() ?? now),
                    Node.Leaf("DTEND", inc.Val("DTEND").Length > 0 ? inc.Val("DTEND") : now));
                foreach (var t in a.InvTrns.Where(t => In(t.Has("dttrade") ? t["dttrade"] : t["dtposted"], s, e)))
                    list.Add(InvTrn(a, t, ctx));
                rs.Add(list);
            }
            var pos = rq.Get("INCPOS");
            if (pos != null && !pos.Val("INCLUDE").Equals("N", StringComparison.OrdinalIgnoreCase))
            {
                // Units as of INCPOS/DTASOF: today's units less those bought or sold after that date.
                DateTime asOf = OfxDate.Parse(pos.Val("DTASOF"), DateTime.MaxValue);
                var list = Node.Agg("INVPOSLIST");
                foreach (var p in a.Positions)
                {
                    decimal units = Dec(p["units"]);
                    foreach (var t in a.InvTrns)
                        if (t["secid"] == p["secid"] && OfxDate.Parse(t["dttrade"], DateTime.MinValue) > asOf) units -= Dec(t["units"]);
                    if (units == 0) continue;
                    decimal price = Dec(p["unitprice"]);
                    UseSecurity(ctx, p["secid"]);
                    var invpos = Node.Agg("INVPOS", SecId(p["secid"]), Node.Leaf("HELDINACCT", p.Has("heldinacct") ? p["heldinacct"] : "CASH"),
                        Node.Leaf("POSTYPE", p.Has("postype") ? p["postype"] : "LONG"), Node.Leaf("UNITS", Amt(units)),
                        Node.Leaf("UNITPRICE", p["unitprice"]), Node.Leaf("MKTVAL", Amt(units * price)),
                        Node.Leaf("DTPRICEASOF", p["dtpriceasof"])).Add("MEMO", p["memo"]);
                    list.Add(Node.Agg(p["type"].ToUpperInvariant(), invpos));
                }
                rs.Add(list);
            }
            if (Yes(rq, "INCBAL") && a.InvBal != null)
            {
                var b = a.InvBal;
                var bal = Node.Agg("INVBAL", Node.Leaf("AVAILCASH", b["availcash"]), Node.Leaf("MARGINBALANCE", b["marginbalance"]),
                                   Node.Leaf("SHORTBALANCE", b["shortbalance"])).Add("BUYPOWER", b["buypower"]);
                if (a.Bals.Count > 0)
                {
                    var bl = Node.Agg("BALLIST");
                    foreach (var x in a.Bals)
                        bl.Add(Node.Agg("BAL", Node.Leaf("NAME", x["name"]), Node.Leaf("DESC", x["desc"]), Node.Leaf("BALTYPE", x["baltype"]),
                                        Node.Leaf("VALUE", x["value"])).Add("DTASOF", x["dtasof"]));
                    bal.Add(bl);
                }
                rs.Add(bal);
            }
            if (Yes(rq, "INCOO"))
            {
                var list = Node.Agg("INVOOLIST");
                foreach (var o in a.Orders)
                {
                    UseSecurity(ctx, o["secid"]);
                    var oo = Node.Agg("OO", Node.Leaf("FITID", o["fitid"])).Add("SRVRTID", o["srvrtid"]).Add(SecId(o["secid"]))
                        .Add(Node.Leaf("DTPLACED", o["dtplaced"])).Add(Node.Leaf("UNITS", o["units"]))
                        .Add(Node.Leaf("SUBACCT", o.Has("subacct") ? o["subacct"] : "CASH")).Add(Node.Leaf("DURATION", o["duration"]))
                        .Add(Node.Leaf("RESTRICTION", o.Has("restriction") ? o["restriction"] : "NONE")).Add("MINUNITS", o["minunits"])
                        .Add("LIMITPRICE", o["limitprice"]).Add("STOPPRICE", o["stopprice"]).Add("MEMO", o["memo"]);
                    list.Add(Node.Agg(o["type"].ToUpperInvariant(), oo).Add("BUYTYPE", o["buytype"]).Add("SELLTYPE", o["selltype"])
                        .Add("UNITTYPE", o["unittype"]));
                }
                rs.Add(list);
            }
            rs.Add("MKTGINFO", a.Mktg);
            return rs;
        }

        IEnumerable<Node> SecList(Node rq, Ctx ctx)
        {
            bool missing = false;
            foreach (var s in rq.All("SECRQ"))
            {
                Rec found = s.Get("SECID") != null ? Security(s.Val("SECID/UNIQUEID"))
                          : s.Val("TICKER").Length > 0 ? Securities.FirstOrDefault(x => x["ticker"] == s.Val("TICKER"))
                          : Securities.FirstOrDefault(x => x.Has("fiid") && x["fiid"] == s.Val("FIID"));
                if (found == null) missing = true;
                else if (!ctx.SecList.Contains(found)) ctx.SecList.Add(found);
            }
            if (missing) throw new OfxError(12500);     // the ones found still go into SECLIST
            return new[] { Node.Agg("SECLISTRS") };
        }

        // ---------------------------------------------------------------- images

        Reply Image(Node rq, int signon, Ctx ctx)
        {
            // Errors come back as application/x-ofx with the body "OFX-STATUS=<code>", as the library reads them.
            Func<int, Reply> fail = c => new Reply { Body = Encoding.ASCII.GetBytes("OFX-STATUS=" + c) };
            if (signon != 0 || ctx.User == null) return fail(signon != 0 ? signon : 15500);
            string reference = rq.Val("IMAGEREF");
            foreach (var a in ctx.User.Accounts)
                foreach (var r in a.Trns.Concat(a.Closings))
                    if (r.Has("image") && ImageRef(a, r) == reference)
                    {
                        string path = Path.Combine(BaseDir, r["image"]);
                        if (!File.Exists(path)) return fail(16513);
                        return new Reply { ContentType = ContentType(path), Body = File.ReadAllBytes(path) };
                    }
            return fail(16512);
        }

        public static string ContentType(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".tif": case ".tiff": return "image/tiff";
                case ".pdf": return "application/pdf";
                default: return "application/octet-stream";
            }
        }
    }
}
