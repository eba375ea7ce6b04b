// The stand-in server's data: loaded from a plain XML file (bank.xml) at start and then kept,
// with every change a request makes, in memory for the run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace OfxServer
{
    /// <summary>A record of the data file: its attributes (names are the OFX element names in lower case).</summary>
    class Rec
    {
        public readonly Dictionary<string, string> A = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string this[string key]
        {
            get { string v; return A.TryGetValue(key, out v) ? v : ""; }
            set { A[key] = value; }
        }
        public bool Has(string key) { return this[key].Length > 0; }

        public static Rec From(XmlElement e)
        {
            var r = new Rec();
            foreach (XmlAttribute a in e.Attributes) r.A[a.Name] = a.Value;
            return r;
        }
    }

    class User : Rec
    {
        public string Id, Password;
        public bool Mfa;
        public readonly List<Rec> Challenges = new List<Rec>();
        public readonly List<Account> Accounts = new List<Account>();
        public readonly List<Rec> Payees = new List<Rec>();      // the user's payee list (attribute lstid)
        public readonly HashSet<string> AccessKeys = new HashSet<string>();
    }

    class Account : Rec
    {
        public string Kind;          // BANK, CC, LOAN, INV
        public User Owner;
        public decimal Ledger, Avail;
        public string LedgerAsOf = "", AvailAsOf = "";
        public bool HasAvail;
        public string Mktg = "";
        public Rec InvBal;
        public readonly List<Rec> Bals = new List<Rec>();
        public readonly List<Rec> Trns = new List<Rec>();
        public readonly List<Rec> Closings = new List<Rec>();
        public readonly List<Rec> InvTrns = new List<Rec>();
        public readonly List<Rec> Positions = new List<Rec>();
        public readonly List<Rec> Orders = new List<Rec>();

        public string AcctId { get { return Kind == "LOAN" ? this["loanacctid"] : this["acctid"]; } }
    }

    class Transfer
    {
        public string Id, TrnUid;
        public bool Inter;
        public User User;
        public Node XferInfo;
        public decimal Amount;
        public Account Src, Dst;
        public DateTime Due;
        public string Code;           // WILLPROCESSON, POSTEDON, CANCELEDON
        public DateTime Processed;
        public Rec SrcTrn, DstTrn;
    }

    class Payment
    {
        public string Id, TrnUid, CheckNum;
        public User User;
        public Node PmtInfo;
        public decimal Amount;
        public Account Src;
        public Rec Payee;
        public DateTime Due;
        public string Code;           // WILLPROCESSON, PROCESSEDON, CANCELEDON
        public DateTime Processed;
        public Rec Trn;
    }

    class SyncEvent
    {
        public long Seq;
        public string Kind;           // INTRA, INTER, PMT, PAYEE
        public User User;
        public string AcctId;
        public Node Trnrs;
    }

    partial class Bank
    {
        public Rec Fi = new Rec();
        public readonly List<Rec> SignonInfos = new List<Rec>();
        public readonly List<KeyValuePair<Rec, List<Node>>> MsgSets = new List<KeyValuePair<Rec, List<Node>>>();
        public readonly List<Rec> StdPayees = new List<Rec>();       // payees known to the bank (attribute payeeid)
        public readonly List<Rec> Securities = new List<Rec>();
        public readonly List<User> Users = new List<User>();
        public string BaseDir;

        readonly List<Transfer> transfers = new List<Transfer>();
        readonly List<Payment> payments = new List<Payment>();
        readonly List<SyncEvent> events = new List<SyncEvent>();
        long seq;                 // sync token: number of the last change
        int xferNo = 1000, pmtNo = 1000, payeeNo = 1000;   // numbers of the last transfer, payment, payee made

        public static Bank Load(string path)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            var b = new Bank { BaseDir = Path.GetDirectoryName(Path.GetFullPath(path)) };
            var top = doc.DocumentElement;
            foreach (XmlElement e in Elements(top))
            {
                switch (e.Name)
                {
                    case "fi": b.Fi = Rec.From(e); break;
                    case "signoninfo": b.SignonInfos.Add(Rec.From(e)); break;
                    case "msgset":
                        var extra = new List<Node>();
                        foreach (XmlElement x in Elements(e)) extra.Add(ToNode(x));
                        b.MsgSets.Add(new KeyValuePair<Rec, List<Node>>(Rec.From(e), extra));
                        break;
                    case "payee": b.StdPayees.Add(Rec.From(e)); break;
                    case "security": b.Securities.Add(Rec.From(e)); break;
                    case "user": b.Users.Add(LoadUser(e)); break;
                }
            }
            return b;
        }

        static User LoadUser(XmlElement e)
        {
            var u = new User();
            foreach (XmlAttribute a in e.Attributes) u.A[a.Name] = a.Value;
            u.Id = u["id"];
            u.Password = u["password"];
            u.Mfa = u["mfa"].Equals("Y", StringComparison.OrdinalIgnoreCase);
            foreach (XmlElement c in Elements(e))
            {
                if (c.Name == "challenge") u.Challenges.Add(Rec.From(c));
                else if (c.Name == "payee") u.Payees.Add(Rec.From(c));
                else if (c.Name == "account") u.Accounts.Add(LoadAccount(c, u));
            }
            return u;
        }

        static Account LoadAccount(XmlElement e, User owner)
        {
            var a = new Account { Owner = owner };
            foreach (XmlAttribute x in e.Attributes) a.A[x.Name] = x.Value;
            a.Kind = a["kind"].ToUpperInvariant();
            foreach (XmlElement c in Elements(e))
            {
                var r = Rec.From(c);
                switch (c.Name)
                {
                    case "ledgerbal": case "prinbal": a.Ledger = Dec(r["amount"]); a.LedgerAsOf = r["dtasof"]; break;
                    case "availbal": a.Avail = Dec(r["amount"]); a.AvailAsOf = r["dtasof"]; a.HasAvail = true; break;
                    case "mktginfo": a.Mktg = c.InnerText.Trim(); break;
                    case "invbal":
                        a.InvBal = r;
                        foreach (XmlElement bal in Elements(c)) a.Bals.Add(Rec.From(bal));
                        break;
                    case "trn": a.Trns.Add(r); break;
                    case "closing": a.Closings.Add(r); break;
                    case "invtrn": a.InvTrns.Add(r); break;
                    case "pos": a.Positions.Add(r); break;
                    case "oo": a.Orders.Add(r); break;
                }
            }
            return a;
        }

        static IEnumerable<XmlElement> Elements(XmlElement e)
        {
            foreach (XmlNode n in e.ChildNodes) if (n is XmlElement) yield return (XmlElement)n;
        }

        /// <summary>An element of the data file written in OFX form (upper case names) as an OFX node.</summary>
        static Node ToNode(XmlElement e)
        {
            bool agg = false;
            foreach (XmlNode n in e.ChildNodes) if (n is XmlElement) agg = true;
            if (!agg) return Node.Leaf(e.Name, e.InnerText.Trim());
            var node = new Node(e.Name, true);
            foreach (XmlElement c in Elements(e)) node.Add(ToNode(c));
            return node;
        }

        public static decimal Dec(string s)
        {
            decimal d;
            return decimal.TryParse((s ?? "").Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out d) ? d : 0m;
        }

        public static bool TryDec(string s, out decimal d)
        {
            return decimal.TryParse((s ?? "").Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out d);
        }

        public static string Amt(decimal d) { return d.ToString("0.00##", CultureInfo.InvariantCulture); }
    }
}
