// Transfers (INTRA/INTER), bill payments, payees, and their synchronization, for the stand-in server.
// Money moves in memory when a transfer or payment is made; a modification or a cancellation moves it back.
// The stand-in lets any transfer or payment that is not canceled be modified or canceled.
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfxServer
{
    partial class Bank
    {
        const int KeptEvents = 1000;     // changes kept for synchronization; an older token gets LOSTSYNC Y

        static decimal Available(Account a) { return a.HasAvail ? a.Avail : a.Ledger; }

        static bool Overdraft(Account a, decimal amount, decimal credit)
        {
            // Credit cards and credit lines may go below zero; deposit accounts may not.
            if (a.Kind != "BANK" || a["accttype"] == "CREDITLINE") return false;
            return Available(a) + credit < amount;
        }

        static void Move(Account a, decimal amount)
        {
            string now = OfxDate.Now();
            a.Ledger += amount;
            a.LedgerAsOf = now;
            if (a.HasAvail) { a.Avail += amount; a.AvailAsOf = now; }
        }

        static Rec Posting(Account a, string fitid, string type, decimal amount, string name, string srvrtid)
        {
            var r = new Rec();
            r["trntype"] = type; r["dtposted"] = OfxDate.Now(); r["trnamt"] = Amt(amount); r["fitid"] = fitid;
            r["name"] = name.Length > 32 ? name.Substring(0, 32) : name; r["srvrtid"] = srvrtid;
            a.Trns.Add(r);
            return r;
        }

        static DateTime DueDate(Node info)
        {
            string text = info.Val("DTDUE");
            if (text.Length == 0) return DateTime.UtcNow;
            DateTime d;
            if (!OfxDate.TryParse(text, out d)) throw new OfxError(2020);
            return d;
        }

        static decimal Amount(Node info)
        {
            decimal d;
            // 2012 "Invalid amount" (OFX status codes) for a missing, unreadable, zero or negative TRNAMT.
            if (!TryDec(info.Val("TRNAMT"), out d) || d <= 0) throw new OfxError(2012);
            return d;
        }

        // ---------------------------------------------------------------- transfers

        /// <summary>Checks a XFERINFO and, when it is good, undoes the transfer's old money and moves the new.</summary>
        void ApplyTransfer(Transfer t, Node info, Ctx ctx)
        {
            if (info == null) throw new OfxError(2000, "XFERINFO missing");
            // The source account: BANKACCTFROM or CCACCTFROM, or its elements right in XFERINFO.
            var srcNode = AcctNode(info, "BANKACCTFROM", "CCACCTFROM");
            var src = Own(ctx, srcNode, "BANK", "CC");
            if (src == null) throw new OfxError(2006);
            var dstNode = info.Get("BANKACCTTO") ?? info.Get("CCACCTTO");
            if (dstNode == null) throw new OfxError(2009);
            var dst = AnyAccount(dstNode, "BANK", "CC");
            bool ourBank = dstNode.Name == "CCACCTTO" || Users.Any(u => u.Accounts.Any(a => a.Kind == "BANK" && a["bankid"] == dstNode.Val("BANKID")));
            if (dst == null && (!t.Inter || ourBank)) throw new OfxError(2009);
            decimal amount = Amount(info);
            DateTime due = DueDate(info);
            decimal credit = t.Src == src && t.Code != "CANCELEDON" ? t.Amount : 0;
            if (Overdraft(src, amount, credit)) throw new OfxError(10504);

            UndoTransfer(t);
            t.Src = src; t.Dst = dst; t.Amount = amount; t.Due = due;
            Move(src, -amount);
            t.SrcTrn = Posting(src, t.Id + "-D", "XFER", -amount, "Transfer to " + dstNode.Val("ACCTID"), t.Id);
            if (dst != null)
            {
                Move(dst, amount);
                t.DstTrn = Posting(dst, t.Id + "-C", "XFER", amount, "Transfer from " + src.AcctId, t.Id);
            }
            t.Code = due.Date > DateTime.UtcNow.Date ? "WILLPROCESSON" : "POSTEDON";
            t.Processed = t.Code == "POSTEDON" ? DateTime.UtcNow : due;
            t.XferInfo = Node.Agg("XFERINFO", AcctFrom(src, src.Kind == "CC" ? "CCACCTFROM" : "BANKACCTFROM"), dstNode.Clone(),
                                  Node.Leaf("TRNAMT", Amt(amount))).Add("DTDUE", info.Val("DTDUE").Length > 0 ? info.Val("DTDUE") : null);
        }

        void UndoTransfer(Transfer t)
        {
            if (t.Src == null || t.Code == "CANCELEDON") return;
            Move(t.Src, t.Amount);
            t.Src.Trns.Remove(t.SrcTrn);
            if (t.Dst != null) { Move(t.Dst, -t.Amount); t.Dst.Trns.Remove(t.DstTrn); }
        }

        Transfer FindTransfer(Node rq, Ctx ctx)
        {
            bool inter = rq.Name.StartsWith("INTER");
            var t = transfers.FirstOrDefault(x => x.Id == rq.Val("SRVRTID") && x.User == ctx.User && x.Inter == inter);
            if (t == null) throw new OfxError(2018);
            if (t.Code == "CANCELEDON") throw new OfxError(2017);
            return t;
        }

        Node TransferRs(Transfer t, string name)
        {
            var rs = Node.Agg(name);
            if (name == "INTRARS" || name == "INTERRS") rs.Add("CURDEF", Curdef(t.Src));
            rs.Add("SRVRTID", t.Id).Add(t.XferInfo.Clone());
            if (name == "INTRARS" || name == "INTERRS")
            {
                if (t.Code == "WILLPROCESSON") rs.Add("DTXFERPRJ", OfxDate.Format(t.Due));
                else rs.Add("DTPOSTED", OfxDate.Format(t.Processed));
            }
            return rs.Add(Node.Agg("XFERPRCSTS", Node.Leaf("XFERPRCCODE", t.Code), Node.Leaf("DTXFERPRC", OfxDate.Format(t.Processed))));
        }

        Node AddTransfer(Node rq, Ctx ctx, string trnuid)
        {
            var t = new Transfer { Inter = rq.Name.StartsWith("INTER"), User = ctx.User, TrnUid = trnuid };
            t.Id = (t.Inter ? "XE" : "XI") + (xferNo + 1);
            ApplyTransfer(t, rq.Get("XFERINFO"), ctx);
            xferNo++;
            transfers.Add(t);
            return TransferRs(t, t.Inter ? "INTERRS" : "INTRARS");
        }

        Node ModTransfer(Node rq, Ctx ctx, string trnuid)
        {
            var t = FindTransfer(rq, ctx);
            ApplyTransfer(t, rq.Get("XFERINFO"), ctx);
            t.TrnUid = trnuid;
            return TransferRs(t, t.Inter ? "INTERMODRS" : "INTRAMODRS");
        }

        Node CancelTransfer(Node rq, Ctx ctx, string trnuid)
        {
            var t = FindTransfer(rq, ctx);
            UndoTransfer(t);
            t.Code = "CANCELEDON";
            t.Processed = DateTime.UtcNow;
            t.TrnUid = trnuid;
            return Node.Agg(t.Inter ? "INTERCANRS" : "INTRACANRS", Node.Leaf("SRVRTID", t.Id));
        }

        // ---------------------------------------------------------------- payees

        static readonly string[] PayeeFields = "NAME ADDR1 ADDR2 ADDR3 CITY STATE POSTALCODE COUNTRY PHONE".Split(' ');

        /// <summary>Checks a PAYEE aggregate; the OFX status codes 10517, 10502, 10511-10513 name the missing part.</summary>
        static void CheckPayee(Node p)
        {
            if (p.Val("NAME").Length == 0) throw new OfxError(10517);
            if (p.Val("ADDR1").Length == 0) throw new OfxError(10502);
            if (p.Val("CITY").Length == 0) throw new OfxError(10511);
            if (p.Val("STATE").Length == 0) throw new OfxError(10512);
            if (p.Val("POSTALCODE").Length == 0) throw new OfxError(10513);
        }

        /// <summary>A new entry for the user's payee list; Keep adds it to the list.</summary>
        Rec NewPayee(Node payee, Rec std, string payacct)
        {
            var r = new Rec();
            if (std != null) { foreach (var kv in std.A) r[kv.Key] = kv.Value; r["payeeid"] = std["payeeid"]; }
            else foreach (var f in PayeeFields) r[f] = payee.Val(f);
            if (!string.IsNullOrEmpty(payacct)) r["payacct"] = payacct;
            return r;
        }

        void Keep(User u, Rec payee)
        {
            if (u.Payees.Contains(payee)) return;
            payee["lstid"] = "PL" + (++payeeNo);
            u.Payees.Add(payee);
        }

        static Node PayeeNode(Rec r)
        {
            var n = Node.Agg("PAYEE");
            foreach (var f in PayeeFields) n.Add(f, r[f]);
            return n;
        }

        Node ExtdPayee(Rec r)
        {
            return Node.Agg("EXTDPAYEE").Add("PAYEEID", r["payeeid"]).Add("IDSCOPE", r.Has("payeeid") ? "GLOBAL" : "USER")
                .Add("NAME", r["name"]).Add(Node.Leaf("DAYSTOPAY", r.Has("daystopay") ? r["daystopay"] : Fi.Has("daystopay") ? Fi["daystopay"] : "3"));
        }

        Node PayeeRs(Rec r, string name)
        {
            var rs = Node.Agg(name, Node.Leaf("PAYEELSTID", r["lstid"]), PayeeNode(r));
            if (r.Has("bankacctto")) rs.Add(Node.Agg("BANKACCTTO", Node.Leaf("BANKID", r["bankacctto"].Split('/')[0]),
                Node.Leaf("ACCTID", r["bankacctto"].Split('/').Last()), Node.Leaf("ACCTTYPE", "CHECKING")));
            rs.Add(ExtdPayee(r));
            return rs.Add("PAYACCT", r["payacct"]);
        }

        Rec UserPayee(Ctx ctx, string lstid)
        {
            var r = ctx.User.Payees.FirstOrDefault(p => p["lstid"] == lstid && p["deleted"] != "Y");
            if (r == null) throw new OfxError(10519);
            return r;
        }

        Node AddPayee(Node rq, Ctx ctx, string trnuid)
        {
            Rec r;
            string payacct = rq.Val("PAYACCT");
            if (rq.Val("PAYEEID").Length > 0)
            {
                var std = StdPayees.FirstOrDefault(p => p["payeeid"] == rq.Val("PAYEEID"));
                if (std == null) throw new OfxError(10510);
                r = NewPayee(null, std, payacct);
            }
            else if (rq.Get("PAYEE") != null)
            {
                CheckPayee(rq.Get("PAYEE"));
                r = NewPayee(rq.Get("PAYEE"), null, payacct);
            }
            else throw new OfxError(10501);
            Keep(ctx.User, r);
            r["trnuid"] = trnuid;
            var to = rq.Get("BANKACCTTO");
            if (to != null) r["bankacctto"] = to.Val("BANKID") + "/" + to.Val("ACCTID");
            return PayeeRs(r, "PAYEERS");
        }

        Node ModPayee(Node rq, Ctx ctx, string trnuid)
        {
            var r = UserPayee(ctx, rq.Val("PAYEELSTID"));
            r["trnuid"] = trnuid;
            var p = rq.Get("PAYEE");
            if (p != null) { CheckPayee(p); foreach (var f in PayeeFields) r[f] = p.Val(f); }
            if (rq.Val("PAYACCT").Length > 0) r["payacct"] = rq.Val("PAYACCT");
            var to = rq.Get("BANKACCTTO");
            if (to != null) r["bankacctto"] = to.Val("BANKID") + "/" + to.Val("ACCTID");
            return PayeeRs(r, "PAYEEMODRS");
        }

        Node DeletePayee(Node rq, Ctx ctx)
        {
            var r = UserPayee(ctx, rq.Val("PAYEELSTID"));
            r["deleted"] = "Y";
            return Node.Agg("PAYEEDELRS", Node.Leaf("PAYEELSTID", r["lstid"]));
        }

        // ---------------------------------------------------------------- payments

        /// <summary>Checks a PMTINFO and, when it is good, undoes the payment's old money and takes the new.</summary>
        void ApplyPayment(Payment pm, Node info, Ctx ctx)
        {
            if (info == null) throw new OfxError(2000, "PMTINFO missing");
            var src = Own(ctx, AcctNode(info, "BANKACCTFROM"), "BANK");
            if (src == null) throw new OfxError(2006);
            decimal amount = Amount(info);
            // The payee: from the user's list (PAYEELSTID), by the bank's or list's id (PAYEEID), or given whole (PAYEE).
            // None of them: 10501 "Invalid payee"; an unknown id: 10510 "Invalid payee ID" / 10519 "Invalid payee list ID".
            Rec payee;
            string lstid = info.Val("PAYEELSTID"), payeeId = info.Val("PAYEEID");
            if (lstid.Length > 0) payee = UserPayee(ctx, lstid);
            else if (payeeId.Length > 0)
            {
                payee = ctx.User.Payees.FirstOrDefault(p => p["deleted"] != "Y" && (p["payeeid"] == payeeId || p["lstid"] == payeeId));
                if (payee == null)
                {
                    var std = StdPayees.FirstOrDefault(p => p["payeeid"] == payeeId);
                    if (std == null) throw new OfxError(10510);
                    payee = NewPayee(null, std, info.Val("PAYACCT"));
                }
            }
            else if (info.Get("PAYEE") != null)
            {
                var given = info.Get("PAYEE");
                CheckPayee(given);
                payee = ctx.User.Payees.FirstOrDefault(p => p["deleted"] != "Y" && p["name"].Equals(given.Val("NAME"), StringComparison.OrdinalIgnoreCase))
                        ?? NewPayee(given, null, info.Val("PAYACCT"));
            }
            else throw new OfxError(10501);
            string payacct = info.Val("PAYACCT").Length > 0 ? info.Val("PAYACCT") : payee["payacct"];
            if (payacct.Length == 0) throw new OfxError(10503);
            DateTime due = DueDate(info);
            decimal credit = pm.Src == src && pm.Code != "CANCELEDON" ? pm.Amount : 0;
            if (Overdraft(src, amount, credit)) throw new OfxError(10504);

            UndoPayment(pm);
            Keep(ctx.User, payee);
            pm.Src = src; pm.Amount = amount; pm.Payee = payee; pm.Due = due;
            Move(src, -amount);
            pm.Trn = Posting(src, pm.Id + "-P", "PAYMENT", -amount, payee["name"], pm.Id);
            pm.Trn["checknum"] = pm.CheckNum;
            pm.Code = due.Date > DateTime.UtcNow.Date ? "WILLPROCESSON" : "PROCESSEDON";
            pm.Processed = pm.Code == "PROCESSEDON" ? DateTime.UtcNow : due;
            var echo = Node.Agg("PMTINFO", AcctFrom(src, "BANKACCTFROM"), Node.Leaf("TRNAMT", Amt(amount)));
            if (payeeId.Length > 0) echo.Add("PAYEEID", payeeId);
            else echo.Add(PayeeNode(payee));
            echo.Add("PAYEELSTID", payee["lstid"]);
            if (info.Get("BANKACCTTO") != null) echo.Add(info.Get("BANKACCTTO").Clone());
            echo.Add("PAYACCT", payacct).Add("DTDUE", info.Val("DTDUE").Length > 0 ? info.Val("DTDUE") : OfxDate.Format(due))
                .Add("MEMO", info.Val("MEMO")).Add("BILLREFINFO", info.Val("BILLREFINFO"));
            pm.PmtInfo = echo;
        }

        void UndoPayment(Payment pm)
        {
            if (pm.Src == null || pm.Code == "CANCELEDON") return;
            Move(pm.Src, pm.Amount);
            pm.Src.Trns.Remove(pm.Trn);
        }

        Payment FindPayment(Node rq, Ctx ctx, bool canceledToo)
        {
            var pm = payments.FirstOrDefault(x => x.Id == rq.Val("SRVRTID") && x.User == ctx.User);
            if (pm == null) throw new OfxError(2018);
            if (!canceledToo && pm.Code == "CANCELEDON") throw new OfxError(2017);
            // Time passes: a payment due by now has been processed.
            if (pm.Code == "WILLPROCESSON" && pm.Due <= DateTime.UtcNow) { pm.Code = "PROCESSEDON"; pm.Processed = pm.Due; }
            return pm;
        }

        Node PmtPrcSts(Payment pm)
        {
            return Node.Agg("PMTPRCSTS", Node.Leaf("PMTPRCCODE", pm.Code), Node.Leaf("DTPMTPRC", OfxDate.Format(pm.Processed)));
        }

        Node PaymentRs(Payment pm)
        {
            return Node.Agg("PMTRS", Node.Leaf("SRVRTID", pm.Id), Node.Leaf("PAYEELSTID", pm.Payee["lstid"]),
                            Node.Leaf("CURDEF", Curdef(pm.Src)), pm.PmtInfo.Clone(), ExtdPayee(pm.Payee))
                       .Add("CHECKNUM", pm.CheckNum).Add(PmtPrcSts(pm));
        }

        Node AddPayment(Node rq, Ctx ctx, string trnuid)
        {
            var pm = new Payment { Id = "BP" + (pmtNo + 1), CheckNum = (pmtNo + 4001).ToString(), User = ctx.User, TrnUid = trnuid };
            ApplyPayment(pm, rq.Get("PMTINFO"), ctx);
            pmtNo++;
            payments.Add(pm);
            return PaymentRs(pm);
        }

        Node ModPayment(Node rq, Ctx ctx, string trnuid)
        {
            var pm = FindPayment(rq, ctx, false);
            ApplyPayment(pm, rq.Get("PMTINFO"), ctx);
            pm.TrnUid = trnuid;
            return Node.Agg("PMTMODRS", Node.Leaf("SRVRTID", pm.Id), pm.PmtInfo.Clone(), PmtPrcSts(pm));
        }

        Node CancelPayment(Node rq, Ctx ctx, string trnuid)
        {
            var pm = FindPayment(rq, ctx, false);
            UndoPayment(pm);
            pm.Code = "CANCELEDON";
            pm.Processed = DateTime.UtcNow;
            pm.TrnUid = trnuid;
            return Node.Agg("PMTCANCRS", Node.Leaf("SRVRTID", pm.Id));
        }

        Node InquirePayment(Node rq, Ctx ctx)
        {
            var pm = FindPayment(rq, ctx, true);
            return Node.Agg("PMTINQRS", Node.Leaf("SRVRTID", pm.Id), PmtPrcSts(pm)).Add("CHECKNUM", pm.CheckNum);
        }

        // ---------------------------------------------------------------- synchronization

        /// <summary>Keeps a successful change (its whole …TRNRS) for …SYNCRQ.</summary>
        void Log(Node rq, Ctx ctx, Node trnrs)
        {
            string kind = null, acct = null;
            string id = trnrs.Children.Count > 0 ? trnrs.Children[trnrs.Children.Count - 1].Val("SRVRTID") : "";
            if (rq.Name.StartsWith("INTRA") || rq.Name.StartsWith("INTER"))
            {
                var t = transfers.FirstOrDefault(x => x.Id == id);
                if (t == null) return;
                kind = t.Inter ? "INTER" : "INTRA"; acct = t.Src.AcctId;
            }
            else if (rq.Name == "PMTRQ" || rq.Name == "PMTMODRQ" || rq.Name == "PMTCANCRQ")
            {
                var pm = payments.FirstOrDefault(x => x.Id == id);
                if (pm == null) return;
                kind = "PMT"; acct = pm.Src.AcctId;
            }
            else if (rq.Name.StartsWith("PAYEE")) kind = "PAYEE";
            else return;
            events.Add(new SyncEvent { Seq = ++seq, Kind = kind, User = ctx.User, AcctId = acct, Trnrs = trnrs.Clone() });
            if (events.Count > KeptEvents) events.RemoveAt(0);
        }

        Node Sync(Node rq, Ctx ctx, string kind)
        {
            var rs = Node.Agg(kind + "SYNCRS");
            Account acct = null;
            Node acctNode = null;
            int status = 0;
            if (kind != "PAYEE")
            {
                acctNode = AcctNode(rq, "BANKACCTFROM", "CCACCTFROM");
                acct = Own(ctx, acctNode, kind == "PMT" ? new[] { "BANK" } : new[] { "BANK", "CC" });
                if (acct == null) status = 2003;
            }
            // TOKEN: the number of the last change the client has. REFRESH Y, or a token this server
            // does not know (not a number, newer than its last change, or older than the changes kept): all.
            bool refresh = Yes(rq, "REFRESH"), lost = false;
            long token = 0;
            if (!refresh)
            {
                long oldest = events.Count > 0 ? events[0].Seq : seq + 1;
                if (!long.TryParse(rq.Val("TOKEN"), out token) || token < 0 || token > seq || token < oldest - 1) lost = true;
            }
            rs.Add(Node.Leaf("TOKEN", seq.ToString())).Add(Node.Leaf("LOSTSYNC", lost ? "Y" : "N"));
            if (status != 0) return rs.Add(Status(status));
            if (acct != null) rs.Add(AcctFrom(acct, acct.Kind == "CC" ? "CCACCTFROM" : "BANKACCTFROM"));
            if (!refresh && !lost)
            {
                foreach (var e in events)
                    if (e.Seq > token && e.Kind == kind && e.User == ctx.User && (acct == null || e.AcctId == acct.AcctId))
                        rs.Add(e.Trnrs.Clone());
                return rs;
            }
            Func<string, string, Node, Node> trnrs = (name, uid, body) => Node.Agg(name, Node.Leaf("TRNUID", uid), Status(0), body);
            switch (kind)
            {
                case "INTRA":
                case "INTER":
                    foreach (var t in transfers.Where(x => x.User == ctx.User && x.Inter == (kind == "INTER") && x.Src == acct))
                        rs.Add(trnrs(kind + "TRNRS", t.TrnUid, t.Code == "CANCELEDON" ? Node.Agg(kind + "CANRS", Node.Leaf("SRVRTID", t.Id))
                                                                                       : TransferRs(t, kind + "RS")));
                    break;
                case "PMT":
                    foreach (var pm in payments.Where(x => x.User == ctx.User && x.Src == acct))
                        rs.Add(trnrs("PMTTRNRS", pm.TrnUid, pm.Code == "CANCELEDON" ? Node.Agg("PMTCANCRS", Node.Leaf("SRVRTID", pm.Id)) : PaymentRs(pm)));
                    break;
                case "PAYEE":
                    foreach (var p in ctx.User.Payees.Where(x => x["deleted"] != "Y"))
                        rs.Add(trnrs("PAYEETRNRS", p.Has("trnuid") ? p["trnuid"] : "0", PayeeRs(p, "PAYEERS")));
                    break;
            }
            return rs;
        }
    }
}
