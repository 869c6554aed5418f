// Stand-in for the trading counter (see T2Counter.cs): the bond platform's functions (074's group Bond:
// the traders and investors, the click, consult, inquiry and bid orders with their replies, confirms and
// cancels, the platform's lists and quotes, the Shanghai and Shenzhen bond repo's contracts, lists and
// actions) and the Query group's bond and holding screens. This side's traders and investors, the
// counterparties and the quotes they keep on the platform are read from the data file's [bond] section;
// the account's orders enter the book as other orders do (numbered, reported, pushed), and a reply,
// confirm or cancel acts on the order or quote it names. A field is read under the name its sender
// writes: plain, its number as text, or the name the API's hidden lookup gives that number (F).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace T2Sdk
{
    /// <summary>A party of the bond platform: a trader (of this side when it names its work company) or an investor, with its agency.</summary>
    public sealed class T2BondParty
    {
        public string Id, AgencyNo, AgencyName, Name, WorkCompany = "", Type = "";
        public char Default = '0';
    }

    /// <summary>A quote a counterparty keeps on the bond platform (a click-deal quote or a bid), with what of it is left.</summary>
    public sealed class T2BondQuote
    {
        public string Id, Kind, Code, TraderId, InvestorId;
        public char Bs;
        public double Price;
        public long Amount, MinAmount;
    }

    /// <summary>What the bond platform keeps of an order beyond the book's.</summary>
    public sealed class T2BondOrder
    {
        /// <summary>click, consult, inquiry, quote, bid, deal (a quote or bid answered at once), sh repo, sz repo or sz renewal.</summary>
        public string Kind;
        public string TraderId = "", AgencyNo = "", InvestorId = "", InvestorType = "", OppoTraderId = "", OppoAgency = "", OppoInvestorId = "", SettleType = "", CbpConferId = "", Remark = "";
        /// <summary>The quote or bid it answers, the inquiry a quote answers, or the contract a renewal renews.</summary>
        public string Names = "";
        /// <summary>A repo's rate and return date, and its contract's status ('1' running, '2' repurchased).</summary>
        public double Rate;
        public long DateBack;
        public char Contract = '1';

        public T2BondOrder Copy() => (T2BondOrder)MemberwiseClone();
    }

    public sealed partial class T2Counter
    {
        /// <summary>The data file's section of the bond platform.</summary>
        private const string BondSection = "bond";

        private readonly List<T2BondParty> bondTraders = new List<T2BondParty>(), bondInvestors = new List<T2BondParty>();
        private readonly List<T2BondQuote> bondQuotes = new List<T2BondQuote>();
        private readonly Dictionary<T2Order, T2BondOrder> bondOrders = new Dictionary<T2Order, T2BondOrder>();

        /// <summary>The kinds of the platform's orders that name a counterparty or a request: the trade reports a side confirms.</summary>
        private static readonly string[] BondReports = { "consult", "inquiry", "quote" };
        /// <summary>Whether an order kind is one of the platform's (the order and real-time lists'): not a repo or its renewal.</summary>
        private static bool PlatformKind(string kind) => !kind.Contains("repo") && kind != "sz renewal";

        /// <summary>
        /// A line of [bond] of the data file: "trader.id = agency no, agency name, name, work company (empty for a
        /// counterparty's), default flag", "investor.id = agency no, investor type, name" or "quote.id = kind (click or
        /// bid), code, side, price, amount, minimum amount, trader, investor".
        /// </summary>
        private void Bond(string key, string value)
        {
            var p = value.Split(',').Select(v => v.Trim()).ToArray();
            string id = key.Substring(key.IndexOf('.') + 1);
            if (key.StartsWith("trader.")) bondTraders.Add(new T2BondParty { Id = id, AgencyNo = p[0], AgencyName = p[1], Name = p[2], WorkCompany = p[3], Default = p[4][0] });
            else if (key.StartsWith("investor.")) bondInvestors.Add(new T2BondParty { Id = id, AgencyNo = p[0], Type = p[1], Name = p[2], AgencyName = bondTraders.FirstOrDefault(t => t.AgencyNo == p[0])?.AgencyName ?? "" });
            else if (key.StartsWith("quote."))
            {
                bondQuotes.Add(new T2BondQuote { Id = id, Kind = p[0], Code = p[1], Bs = p[2][0], Price = Number(p[3]), Amount = long.Parse(p[4], CultureInfo.InvariantCulture),
                    MinAmount = long.Parse(p[5], CultureInfo.InvariantCulture), TraderId = p[6], InvestorId = p[7] });
            }
        }

        private void AddBondFunctions()
        {
            // ExtuserBondTraderQry (the bond order panels as they open, BondEntrustPanel's trader
            // dictionary, the Shenzhen repo panel) and ExtuserBondInvestorInfoQry (a trader's
            // investors by its agency, all where none is named): paged while page_flag is '1'.
            functions[362967] = r =>
            {
                Account(r.Str("fund_account"));
                return Page(bondTraders.Where(t => Match(r.Str("agency_no"), t.AgencyNo) && Match(r.Str("trader_id"), t.Id)), r, "position_str", "request_num", (t, position) => new T2Row
                {
                    { "agency_no", t.AgencyNo }, { "agency_name", t.AgencyName }, { "trader_id", t.Id }, { "trader_name", t.Name }, { "exchange_type", "1" },
                    { "default_trader_flag", t.Default }, { "work_company", t.WorkCompany }, { "position_str", position }
                }, "page_flag");
            };
            functions[362968] = r =>
            {
                Account(r.Str("fund_account"));
                return Page(bondInvestors.Where(i => Match(r.Str("agency_no"), i.AgencyNo) && Match(r.Str("bond_investor_id"), i.Id)), r, "position_str", "request_num", (i, position) => new T2Row
                {
                    { "agency_no", i.AgencyNo }, { "agency_name", i.AgencyName }, { "bond_investor_id", i.Id }, { "bond_investor_type", i.Type }, { "bond_investor_name", i.Name },
                    { "exchange_type", "1" }, { "work_company", "" }, { "bond_investor_name_short", i.Name }, { "position_str", position }
                }, "page_flag");
            };

            // BondClickEntrust and BondConsultEntrust (the click and consult panels) share 362215: an
            // order that names a counterparty's trader is a consult (a trade report the platform asks
            // to confirm), else a click order; both stay reported.
            functions[362215] = r =>
            {
                var bond = BondParty(r, F(32830), F(11972), F(32794), F(33204), F(31822), F(31796), F(31904));
                bond.Kind = bond.OppoTraderId == "" ? "click" : "consult";
                bond.CbpConferId = r.Str(F(11486));
                var order = BondEntrust(Account(r.Str(F(1032))), r.Str(F(1002)), r.Str(F(1712)), r.Char(F(394)), r.Int(F(456)), r.Number(F(488)), F(53210), bond);
                return BondAnswer(order);
            };
            // BondConsultComfirmEntrust (the consult confirm screen) and BondTradeRelconfirm (the
            // transaction list, PTradeApi's): the trade report its execution id names is accepted
            // ('2': it deals at its price) or refused ('3': it is cancelled).
            functions[362216] = r => BondAnswer(BondConfirm(Account(r.Str(F(1032))), r.Str(F(32978)), r.Char(F(53220))));
            functions[362248] = functions[362216];
            // BondClickComfirmEntrust (the click reply screen): a deal on the click quote it names, at
            // the quote's price, for no more than the quote has left.
            functions[362218] = r =>
            {
                var quote = BondQuote("click", r.Str("QUOTE_ID"));
                var bond = BondParty(r, "TRADER_ID", "AGENCY_NO", "BOND_INVESTOR_ID", "BOND_INVESTOR_TYPE", "OPPO_TRADER_ID", "OPPO_AGENCY", "OPPO_BOND_INVESTOR_ID");
                return BondAnswer(BondDeal(Account(r.Str("FUND_ACCOUNT")), quote, r.Char("ENTRUST_BS"), r.Int("ENTRUST_AMOUNT"), bond));
            };
            // BondTradeWithdrawEnter (the bond order list's cancel): the order it names is cancelled.
            functions[362219] = r => BondAnswer(Withdraw(Account(r.Str(F(1032))), OrderNo(r.Str(F(346))), "bond"));
            // BondInquiryEntrust (the inquiry panel): an inquiry at no price, which quotes answer.
            functions[362233] = r =>
            {
                var bond = BondParty(r, F(32830), F(11972), F(32794), F(33204), null, F(53118), null);
                bond.Kind = "inquiry";
                return BondAnswer(BondEntrust(Account(r.Str(F(1032))), "", r.Str(F(1712)), r.Char(F(394)), r.Int(F(456)), 0, r.Str(F(1328)), bond));
            };
            // BondInquiryQuoteEntrust (the inquiry reply screen, and the auto import's quote rows, which name
            // the inquiry by its execution id alone): a quote on the open inquiry it names, of the inquiry's
            // code and the other side where the quote names none.
            functions[362234] = r =>
            {
                var inquiry = accounts.Values.SelectMany(a => a.Orders).FirstOrDefault(o => o.Status == '2' && bondOrders.TryGetValue(o, out var b) && b.Kind == "inquiry" && o.No == OrderNo(r.Str(F(53090), F(32978))))
                    ?? throw new T2Refusal(ErrorNoOrder, $"No open inquiry {r.Str(F(53090), F(32978))}.");
                var bond = BondParty(r, F(32830), F(11972), F(32794), F(33204), null, null, null);
                bond.Kind = "quote";
                bond.Names = inquiry.No.ToString();
                bool coded = r.Str(F(1712)) != "";
                char bs = r.Char(F(394)) == '\0' ? (inquiry.Bs == '1' ? '2' : '1') : r.Char(F(394));
                return BondAnswer(BondEntrust(Account(r.Str(F(1032))), coded ? r.Str(F(1002)) : inquiry.ExchangeType, coded ? r.Str(F(1712)) : inquiry.Code, bs, r.Int(F(456)), r.Number(F(488)), r.Str(F(1328)), bond));
            };
            // BondInquiryQuoteQrespEntrust (the inquiry reply screen's cancel of a quote): each open
            // quote of the account that the list names ("|" after each) is cancelled.
            functions[362235] = r =>
            {
                var account = Account(Field(r, 1032));
                var quotes = Field(r, 53062).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(no => account.Orders.FirstOrDefault(o => o.No == OrderNo(no) && o.Status == '2' && bondOrders.TryGetValue(o, out var b) && b.Kind == "quote")).ToList();
                if (quotes.Count == 0 || quotes.Contains(null)) throw new T2Refusal(ErrorNoOrder, $"No open quote {Field(r, 53062)} of account {account.FundAccount}.");
                return BondAnswer(quotes.Select(q => Withdraw(account, q.No)).First());
            };
            // BondBidBookEntrust (the bid panel): a bid the account keeps on the platform's bid book,
            // selling, at its upper price.
            functions[362236] = r =>
            {
                var bond = BondParty(r, "32830", "11972", "32794", "33204", null, null, null);
                bond.Kind = "bid";
                bond.SettleType = Field(r, 31678);
                return BondAnswer(BondEntrust(Account(Field(r, 1032)), "", Field(r, 1712), '2', r.Int(F(456), "456"), Number(Field(r, 24486) == "" ? "0" : Field(r, 24486)), "", bond));
            };
            // BondBidAskEntrust: from the bid book (QueryBondBidBookViewModel) an answer to the bid it
            // names, buying at the bid's price, kept reported; from the bond order list a new order like
            // the account's order it names.
            functions[362237] = r =>
            {
                var account = Account(r.Str("zjzh"));
                long amount = r.Int("wtsl");
                if (r.Str("wtbh") != "")
                {
                    var orig = account.Orders.FirstOrDefault(o => o.No == OrderNo(r.Str("wtbh")) && bondOrders.ContainsKey(o)) ?? throw new T2Refusal(ErrorNoOrder, $"No bond order {r.Str("wtbh")} of account {account.FundAccount}.");
                    var again = bondOrders[orig].Copy();
                    return BondAnswer(BondEntrust(account, orig.ExchangeType, orig.Code, orig.Bs, amount > 0 ? amount : orig.Amount - orig.BusinessAmount, orig.Price, orig.Prop, again));
                }
                var bid = BondBid(r.Str("yzxm"));
                if (amount > bid.Amount) throw new T2Refusal(T2StandInServer.ErrorBadAmount, $"The bid {bid.Id} has {bid.Amount} left.");
                return BondAnswer(BondEntrust(account, "", bid.Code, '1', amount, bid.Price, r.Str("wtfs"), new T2BondOrder { Kind = "bid answer", Names = bid.Id, OppoTraderId = bid.TraderId, OppoInvestorId = bid.InvestorId }));
            };
            // BondBidAnsEntrust (the bid reply screen): a deal on the bid it names, at the bid's price.
            functions[362238] = r =>
            {
                var bond = BondParty(r, "yyb_dm", "khd", "tzzbm", "tzzlx", null, null, null);
                return BondAnswer(BondDeal(Account(r.Str("zjzh")), BondQuote("bid", r.Str("yzxm")), '1', r.Int("wtsl"), bond));
            };
            // BondTradeCancelEntrust (the real-time list's cancel, which names the row's business id):
            // the reported order is cancelled, as the order list's cancel does.
            functions[362249] = functions[362219];

            // BondTradeEntrustQry (the group's order list, the inquiry screen's best offers): the
            // account's platform orders, paged while i_page is '1'.
            functions[362964] = r =>
            {
                var account = Account(r.Str("i_fund_acc"));
                return Page(BondOrders(account, PlatformKind), r, "i_location", "i_request_num", (o, position) =>
                {
                    var b = bondOrders[o];
                    return new T2Row
                    {
                        { "entrust_no", o.No.ToString() }, { "i_order_id", o.No.ToString() }, { "i_trd_id", o.No.ToString() }, { "i_init_date", o.Date }, { "i_fund_acc", account.FundAccount },
                        { "i_exch_acc", StockAccount(account.FundAccount, o) }, { "i_market_no", o.ExchangeType }, { "i_stock_code", o.Code }, { "i_stock_name", o.Name },
                        { "i_entrust_bs", o.Bs }, { "i_entrust_prop", o.Prop }, { "i_entrust_class", '0' }, { "i_status", o.Status }, { "i_price", o.Price }, { "i_qty", o.Amount },
                        { "i_bal", o.Price * o.Amount }, { "i_trd_qty", o.BusinessAmount }, { "i_trd_price", o.BusinessPrice }, { "i_trd_bal", o.BusinessAmount * o.BusinessPrice },
                        { "i_cancel_qty", o.WithdrawAmount }, { "i_curr_date", o.Date }, { "i_curr_time", o.Time }, { "i_trader_id", b.TraderId }, { "i_agency_no", b.AgencyNo },
                        { "i_bond_ivsr_no", b.InvestorId }, { "i_bond_ivsr_type", b.InvestorType }, { "i_op_trader_id", b.OppoTraderId }, { "i_op_agency_no", b.OppoAgency },
                        { "i_op_bond_ivsr_no", b.OppoInvestorId }, { "i_settle_type", b.SettleType }, { "i_cbp_confer_id", b.CbpConferId }, { "i_clr_ord_id", b.Kind == "bid" ? o.No.ToString() : b.Names },
                        { "i_deal_memo", b.Remark }, { "i_location", position }
                    };
                }, "i_page");
            };
            // BondTradeBtTransInfoQry (the transaction list, the consult confirm and inquiry reply
            // screens): the account's trade reports (its consults, inquiries and quotes), each under
            // its number as execution id, pending ('0'), accepted ('2') or refused ('3').
            functions[362965] = r =>
            {
                var account = Account(Field(r, 1032));
                return Page(BondOrders(account, k => BondReports.Contains(k)).Where(o => Match(Field(r, 1712), o.Code) && Match(Field(r, 32830), bondOrders[o].TraderId)),
                    r, "3536", "6116", (o, position) =>
                {
                    var b = bondOrders[o];
                    return new T2Row
                    {
                        { "1356", o.Date }, { "32978", o.No.ToString() }, { "1790", o.No.ToString() }, { "33562", o.No.ToString() }, { "346", o.No.ToString() },
                        { "4210", StockAccount(account.FundAccount, o) }, { "1002", o.ExchangeType }, { "1328", o.Prop }, { "9556", o.Price * o.Amount }, { "488", o.Price },
                        { "456", o.Amount }, { "394", o.Bs }, { "1712", o.Code }, { "1736", o.Name }, { "53604", o.Status == '8' ? '2' : o.Status == '6' ? '3' : '0' }, { "3612", b.Remark },
                        { "11972", b.AgencyNo }, { "33204", b.InvestorType }, { "32794", b.InvestorId }, { "32830", b.TraderId }, { "31796", b.OppoAgency }, { "31904", b.OppoInvestorId },
                        { "31822", b.OppoTraderId }, { "31678", b.SettleType }, { "11486", b.CbpConferId }, { "53262", b.Kind == "quote" ? o.No.ToString() : "" },
                        { "53090", b.Kind == "inquiry" ? o.No.ToString() : b.Names }, { "53036", "" }, { "3536", position }
                    };
                }, "17582");
            };
            // BondTradeBtjrealtimeQry (the real-time list): the account's platform orders as they
            // stand, each under its number as business id, cancelled ('1') or not.
            functions[362966] = r =>
            {
                var account = Account(r.Str("i_fund_acc"));
                return Page(BondOrders(account, PlatformKind), r, "i_location", "i_request_num", (o, position) => new T2Row
                {
                    { "i_init_date", o.Date }, { "i_fund_acc", account.FundAccount }, { "i_bal", o.Price * o.Amount }, { "i_price", o.Price }, { "i_qty", o.Amount },
                    { "i_stock_code", o.Code }, { "i_stock_name", o.Name }, { "i_market_no", o.ExchangeType }, { "i_entrust_prop", o.Prop }, { "i_entrust_bs", o.Bs },
                    { "i_curr_date", o.Date }, { "i_curr_time", o.Time }, { "i_agency_no", bondOrders[o].AgencyNo }, { "i_op_trader_id", bondOrders[o].OppoTraderId },
                    { "i_settle_type", bondOrders[o].SettleType }, { "i_trd_qty", o.BusinessAmount }, { "i_trd_price", o.BusinessPrice }, { "i_trd_bal", o.BusinessAmount * o.BusinessPrice },
                    { "i_location", position }, { "i_cancel_status", o.Status == '6' ? '1' : '0' }, { "i_business_id", o.No.ToString() }
                }, "i_page");
            };
            // AssetSecuBondTradeEntrustHqQry (the click reply screen): the click quotes the platform
            // holds, with what each has left; the request names no account (its account fields are unnamed).
            functions[362969] = r => Page(bondQuotes.Where(q => q.Kind == "click" && q.Amount > 0 && Match(r.Str("1039"), q.Code)), r, "3801", "0036", (q, position) => new T2Row
            {
                { "3315", Code(q.Code).ExchangeType }, { "3570", int.Parse(position, CultureInfo.InvariantCulture) }, { "3595", r.Str("3595") }, { "1039", q.Code }, { "1041", Code(q.Code).Name },
                { "3477", q.Price }, { "3476", q.Amount }, { "1088", q.Bs }, { "1317", Now.ToString() }, { "0361", "" }, { "3580", q.Id }, { "2762", BondTrader(q.TraderId).AgencyNo },
                { "2056", BondInvestor(q.InvestorId).Type }, { "2035", q.InvestorId }, { "2031", BondInvestor(q.InvestorId).Name }, { "2060", q.TraderId }, { "3801", position },
                { "3569", q.MinAmount }, { "1757", Today }, { "1305", "" }
            }, "1050");
            // BondBidCbpPriceHqQry (the bid reply screen) and BondBidBookInfoQry (the bid book): the
            // bids the platform holds, with what each has left; the bid book adds the open bids of the
            // accounts' bid panels.
            functions[362974] = r =>
            {
                Account(r.Str("FundAccount"));
                return Page(bondQuotes.Where(q => q.Kind == "bid" && q.Amount > 0 && Match(r.Str("StockCode"), q.Code)), r, "PositionStr", "QueryRequestNum", (q, position) => new T2Row
                {
                    { "ExchangeType", Code(q.Code).ExchangeType }, { "OrderNo", int.Parse(position, CultureInfo.InvariantCulture) }, { "StockCode", q.Code }, { "StockName", Code(q.Code).Name },
                    { "EntrustPrice", q.Price }, { "EntrustAmount", q.Amount }, { "EntrustBS", q.Bs }, { "AgencyNo", BondTrader(q.TraderId).AgencyNo }, { "BondInvestorType", BondInvestor(q.InvestorId).Type },
                    { "BondInvestorId", q.InvestorId }, { "BondInvestorName", BondInvestor(q.InvestorId).Name }, { "TraderId", q.TraderId }, { "MinDealAmount", q.MinAmount },
                    { "BidHqStatus", '0' }, { "BidId", q.Id }, { "PositionStr", position }
                });
            };
            functions[362975] = r =>
            {
                var bids = bondQuotes.Where(q => q.Kind == "bid" && q.Amount > 0).Select(q => (q.Id, q.Code, q.Amount, q.MinAmount, Type: BondInvestor(q.InvestorId).Type, Agency: BondTrader(q.TraderId).AgencyNo))
                    .Concat(accounts.Values.SelectMany(a => a.Orders).Where(o => o.Status == '2' && bondOrders.TryGetValue(o, out var b) && b.Kind == "bid")
                        .Select(o => (Id: o.No.ToString(), o.Code, o.Amount, MinAmount: 0L, Type: bondOrders[o].InvestorType, Agency: bondOrders[o].AgencyNo)));
                return Page(bids, r, "3801", "0036", (q, position) => new T2Row
                {
                    { "3315", Code(q.Code).ExchangeType }, { "1039", q.Code }, { "1041", Code(q.Code).Name }, { "2056", q.Type }, { "2762", q.Agency }, { "3611", '0' }, { "3586", q.Id },
                    { "3476", q.Amount }, { "3609", Today }, { "3569", q.MinAmount }, { "1285", "2" }, { "3801", position }
                });
            };

            // The Shenzhen bond repo: ExtfinBpnEntrust (the repo panel, T2Counter.PTrade.cs) keeps its
            // order as a contract of the account under its number (SZRepo).
            // QueryExtfinContract (the contract list) and QueryExtfinCbsBprBpt (the renewal list): the
            // account's contracts, each under its number as original report id.
            functions[362881] = r => Page(BondOrders(Account(r.Str("fund_account")), k => k == "sz repo"), r, "position_str", "request_num", (o, position) => RepoRow(r.Str("fund_account"), o, position, new T2Row
            {
                { "oppo_agency", bondOrders[o].OppoAgency }, { "oppo_trader_id", bondOrders[o].OppoTraderId }, { "oppo_bond_investor_id", bondOrders[o].OppoInvestorId },
                { "agency_no", bondOrders[o].AgencyNo }, { "bond_investor_id", bondOrders[o].InvestorId }, { "trader_id", bondOrders[o].TraderId }, { "brp_contract_status", bondOrders[o].Contract }
            }));
            functions[362884] = r => Page(RepoContracts(Account(r.Str(F(1032)))), r, F(3536), F(6116), (o, position) => RepoRow(r.Str(F(1032)), o, position, new T2Row()));
            // ExtfinBprEntrust (a contract's repurchase) and ExtfinCbsBprBpuEntrust (its new rate):
            // the running contract the original report id names. The repurchase closes it: its principal comes back to the funds.
            functions[362223] = r =>
            {
                var account = Account(r.Str(F(1032)));
                return BondAnswer(Repurchase(account, RepoContract(account, r.Str(F(32916)))));
            };
            functions[362229] = r =>
            {
                var contract = RepoContract(Account(r.Str("fund_account")), r.Str("orig_report_id"));
                bondOrders[contract].Rate = r.Number("expire_year_rate");
                return new[] { new T2Row { { "entrust_no", contract.No.ToString() }, { "report_id", contract.No.ToString() } } };
            };
            // ExtfinCbsEntrust (the renewal list's renewal): a renewal of the running contract named, a
            // trade report kept reported until ExtfinCbsConfirm (the transaction list, PTradeApi's)
            // confirms it ('1': it is dealt and becomes a running contract in place of the one it renews, which
            // is repurchased) or refuses it ('2': it is cancelled).
            functions[362227] = r =>
            {
                var account = Account(r.Str(F(1032)));
                var contract = RepoContract(account, r.Str(F(32916)));
                var renewal = bondOrders[contract].Copy();
                renewal.Kind = "sz renewal";
                renewal.Names = contract.No.ToString();
                renewal.Rate = r.Number(F(31704));
                renewal.DateBack = r.Int(F(28978));
                var order = BondEntrust(account, contract.ExchangeType, contract.Code, r.Char(F(394)), contract.Amount, renewal.Rate, contract.Prop, renewal);
                // A reverse repo, as the contract it renews: the funds it lends are its principal, not its rate taken as a price.
                order.Business = ReverseRepo;
                return BondAnswer(order);
            };
            functions[362232] = r =>
            {
                var account = Account(r.Str(F(1032)));
                var renewal = account.Orders.FirstOrDefault(o => o.No == OrderNo(r.Str(F(32978))) && o.Status == '2' && bondOrders.TryGetValue(o, out var b) && b.Kind == "sz renewal")
                    ?? throw new T2Refusal(ErrorNoOrder, $"No renewal {r.Str(F(32978))} of account {account.FundAccount} awaits a confirm.");
                if (r.Char(F(32996)) == '1')
                {
                    var renewed = RepoContract(account, bondOrders[renewal].Names);
                    bondOrders[renewal].Kind = "sz repo";
                    // Dealt before the contract it renews gives its principal back, as the fund flows list the two (deals first within a second).
                    Fill(account, renewal, renewal.Price);
                    Repurchase(account, renewed);
                }
                else Withdraw(account, renewal.No);
                return BondAnswer(renewal);
            };
            // QueryExtfinTransinfo (the transaction list): the account's renewals as trade reports,
            // pending ('0'), confirmed ('1') or refused ('2').
            functions[362887] = r =>
            {
                var account = Account(r.Str(F(1032)));
                return Page(account.Orders.Where(o => bondOrders.TryGetValue(o, out var b) && (b.Kind == "sz renewal" || b.Kind == "sz repo" && b.Names != "")), r, F(3536), F(6116), (o, position) => new T2Row
                {
                    { F(1356), o.Date }, { F(1032), account.FundAccount }, { F(1002), o.ExchangeType }, { F(4210), StockAccount(account.FundAccount, o) },
                    { F(31796), bondOrders[o].OppoAgency }, { F(31822), bondOrders[o].OppoTraderId }, { F(31904), bondOrders[o].OppoInvestorId }, { F(11972), bondOrders[o].AgencyNo },
                    { F(32794), bondOrders[o].InvestorId }, { F(28978), bondOrders[o].DateBack }, { F(9556), Turnover(o, o.Price, o.Amount) }, { F(31704), bondOrders[o].Rate },
                    { F(32830), bondOrders[o].TraderId }, { F(3536), position }, { F(3222), o.Date }, { F(32916), bondOrders[o].Names }, { F(1328), o.Prop },
                    { F(32996), o.Status == '8' ? '1' : o.Status == '6' ? '2' : '0' }, { F(33562), o.No.ToString() }, { F(32978), o.No.ToString() }
                });
            };
            // The Shanghai bond repo: SecuBprBpnEntrust (the repo panel and its list's actions,
            // T2Counter.PTrade.cs) keeps its order with its counterparty (SHRepo), and QuerySecuBprEntrust lists them.
            functions[362882] = r =>
            {
                var account = Account(r.Str("1032"));
                return Page(BondOrders(account, k => k == "sh repo"), r, "3536", "6116", (o, position) => new T2Row
                {
                    { "1032", account.FundAccount }, { "1002", o.ExchangeType }, { "4210", StockAccount(account.FundAccount, o) }, { "1712", o.Code }, { "1736", o.Name },
                    { "394", o.Bs }, { "31796", bondOrders[o].OppoAgency }, { "31822", bondOrders[o].OppoTraderId }, { "3612", bondOrders[o].Remark }, { "11972", bondOrders[o].AgencyNo },
                    { "31704", bondOrders[o].Rate }, { "32830", bondOrders[o].TraderId }, { "3536", position }, { "346", o.No.ToString() }, { "1328", o.Prop },
                    { "11486", bondOrders[o].CbpConferId }, { "33030", bondOrders[o].DateBack }, { "34198", o.Amount }, { "34404", o.Status }
                });
            };

            // The Query group: the bonds the account holds, as pledged in store (QueryBondImpawn,
            // UFTApi's 333105 and PTradeApi's 362811, which reads one row), and its holdings as the
            // restricted-share and shareholder-quota screens show them (362893, 362892).
            functions[333105] = r =>
            {
                var account = Account(r.Str("fund_account"));
                return Page(BondHoldings(account), r, "position_str", "request_num", (h, position) => new T2Row
                {
                    { "exchange_name", h.ExchangeType }, { "exchange_type", h.ExchangeType }, { "pre_in_amount", 0L }, { "pre_out_amount", 0L },
                    { "stock_account", account.StockAccounts.TryGetValue(h.ExchangeType, out var holder) ? holder : "" }, { "stock_code", h.Code }, { "stock_name", Code(h.Code).Name },
                    { "store_amount", h.Amount }, { "position_str", position }
                });
            };
            functions[362811] = r => BondHoldings(Account(r.Str("1032"))).Take(1).Select(h => new T2Row
            {
                { "1002", h.ExchangeType }, { "1712", h.Code }, { "1736", Code(h.Code).Name }, { "9216", h.Amount }, { "8440", h.Amount }, { "34676", "1" }, { "8686", "0" }
            });
            functions[362893] = r =>
            {
                var account = Account(r.Str("fund_account"));
                return Page(account.Holdings.Values.Where(h => h.Amount != 0), r, "position_str", "requestnum", (h, position) => new T2Row
                {
                    { "branch_no", account.BranchNo }, { "client_id", account.ClientId }, { "fund_account", account.FundAccount }, { "exchange_type", h.ExchangeType },
                    { "stock_account", account.StockAccounts.TryGetValue(h.ExchangeType, out var holder) ? holder : "" }, { "stock_code", h.Code }, { "stock_name", Code(h.Code).Name },
                    { "current_amount", h.Amount }, { "frozen_amount", h.Amount - EnableAmount(account, h) }, { "frozen_amount_today", 0L }, { "enable_amount", EnableAmount(account, h) },
                    { "market_value", h.Amount * LastPrice(h.Code) }, { "position_str", position }
                }, "pageflag");
            };
            functions[362892] = r =>
            {
                var account = Account(r.Str(F(1032)));
                return account.Holdings.Values.Where(h => h.Amount != 0).Select(h => new T2Row
                {
                    { F(1356), Today }, { F(3628), account.ClientId }, { F(1690), account.BranchNo }, { F(1032), account.FundAccount }, { F(1002), h.ExchangeType },
                    { F(4210), account.StockAccounts.TryGetValue(h.ExchangeType, out var holder) ? holder : "" }, { F(1712), h.Code }, { F(8738), "" }, { F(7028), h.Amount },
                    { F(6768), EnableAmount(account, h) }, { F(42204), EnableAmount(account, h) }, { F(42236), EnableAmount(account, h) }, { F(42268), EnableAmount(account, h) }
                }).ToList();
            };
        }

        /// <summary>An order of the bond platform: booked reported and pushed as other orders are; one of a code
        /// the data file does not list, or of no amount, is refused, and so is a platform sell (not a repo's) of more
        /// than the holding's enable amount, as a stock sell is.</summary>
        private T2Order BondEntrust(T2Account account, string exchangeType, string code, char bs, long amount, double price, string prop, T2BondOrder bond)
        {
            if (amount <= 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The order amount must be positive.");
            var known = Listed(code, exchangeType, "");
            if (bs == '2' && PlatformKind(bond.Kind) && amount > Sellable(account, known.Code)) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The sell is more than the enable amount.");
            var order = new T2Order
            {
                No = NextNo(), Code = known.Code, ExchangeType = known.ExchangeType, Name = known.Name, Bs = bs, Amount = amount, Price = price, Prop = prop ?? "",
                Date = Today, Time = Now, Business = "bond"
            };
            account.Orders.Add(order);
            bondOrders[order] = bond;
            PushReturns(account, order);
            return order;
        }

        /// <summary>A deal on a quote or bid of the platform: an order dealt at once at its price, for no more than
        /// it has left, a sell of no more than the account holds and a buy of no more than its funds.</summary>
        private T2Order BondDeal(T2Account account, T2BondQuote quote, char bs, long amount, T2BondOrder bond)
        {
            if (amount > quote.Amount) throw new T2Refusal(T2StandInServer.ErrorBadAmount, $"The quote {quote.Id} has {quote.Amount} left.");
            // A sell beyond the holding is refused by BondEntrust, as every platform sell is.
            if (bs != '2' && OverBalance(account, new[] { (Code(quote.Code), amount, quote.Price) }))
            {
                throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The buy is more than the enable balance.");
            }
            bond.Kind = "deal";
            bond.Names = quote.Id;
            bond.OppoTraderId = quote.TraderId;
            bond.OppoInvestorId = quote.InvestorId;
            var order = BondEntrust(account, "", quote.Code, bs, amount, quote.Price, "", bond);
            quote.Amount -= amount;
            Fill(account, order, quote.Price);
            return order;
        }

        /// <summary>A side's accept ('2': it deals at its price) or refusal (else: it is cancelled) of the account's open trade report.</summary>
        private T2Order BondConfirm(T2Account account, string execId, char type)
        {
            var report = account.Orders.FirstOrDefault(o => o.No == OrderNo(execId) && o.Status == '2' && bondOrders.TryGetValue(o, out var b) && BondReports.Contains(b.Kind))
                ?? throw new T2Refusal(ErrorNoOrder, $"No open trade report {execId} of account {account.FundAccount}.");
            if (type == '2') Fill(account, report, report.Price);
            else Withdraw(account, report.No);
            return report;
        }

        /// <summary>The sides of a platform order, read under the names its sender gives them (none where a name is null).</summary>
        private static T2BondOrder BondParty(T2Request r, string trader, string agency, string investor, string investorType, string oppoTrader, string oppoAgency, string oppoInvestor)
        {
            string Read(string name) => name == null ? "" : r.Str(name);
            return new T2BondOrder
            {
                TraderId = Read(trader), AgencyNo = Read(agency), InvestorId = Read(investor), InvestorType = Read(investorType), OppoTraderId = Read(oppoTrader),
                OppoAgency = Read(oppoAgency), OppoInvestorId = Read(oppoInvestor), SettleType = r.Str(F(31678), "SETTLE_TYPE"), Remark = r.Str(F(3612))
            };
        }

        /// <summary>A Shenzhen bond-repo order's contract (ExtfinBpnEntrust): its parties, rate, repurchase date and conference id.</summary>
        private static T2BondOrder SZRepo(T2Request r)
        {
            var bond = BondParty(r, F(32830), F(11972), F(32794), null, F(31822), F(31796), F(31904));
            bond.Kind = "sz repo";
            bond.Rate = r.Number(F(31704));
            bond.DateBack = r.Int(F(28978));
            bond.CbpConferId = r.Str(F(11486));
            return bond;
        }

        /// <summary>A Shanghai bond-repo order's contract (SecuBprBpnEntrust): its parties, rate and repurchase date (its id, its number, is given as it is booked).</summary>
        private static T2BondOrder SHRepo(T2Request r)
        {
            var bond = BondParty(r, "trader_id", "agency_no", null, null, "oppo_trader_id", "oppo_agency_id", null);
            bond.Kind = "sh repo";
            bond.Rate = r.Number("expire_year_rate");
            bond.DateBack = r.Int("repurchase_date");
            return bond;
        }

        /// <summary>The answer to an order or action: the order's number (its serial number beside it).</summary>
        private static IEnumerable<T2Row> BondAnswer(T2Order order) => new[] { new T2Row { { "entrust_no", order.No.ToString() }, { "init_date", order.Date }, { "entrust_time", order.Time }, { F(6678), order.No.ToString() } } };

        /// <summary>The account's orders of the platform whose kind a test lets through, in the book's order.</summary>
        private IEnumerable<T2Order> BondOrders(T2Account account, Func<string, bool> kind) => account.Orders.Where(o => bondOrders.TryGetValue(o, out var b) && kind(b.Kind));

        /// <summary>A quote of a kind that the platform holds and that has some left; another is refused.</summary>
        private T2BondQuote BondQuote(string kind, string id) =>
            bondQuotes.FirstOrDefault(q => q.Kind == kind && q.Id == id && q.Amount > 0) ?? throw new T2Refusal(ErrorNoOrder, $"The platform holds no {kind} quote {id}.");

        /// <summary>A bid of the platform's bid book: one the data file holds, or an account's open bid by its number.</summary>
        private T2BondQuote BondBid(string id)
        {
            var order = accounts.Values.SelectMany(a => a.Orders).FirstOrDefault(o => o.No.ToString() == id && o.Status == '2' && bondOrders.TryGetValue(o, out var b) && b.Kind == "bid");
            return order == null ? BondQuote("bid", id)
                : new T2BondQuote { Id = id, Kind = "bid", Code = order.Code, Bs = order.Bs, Price = order.Price, Amount = order.Amount, TraderId = bondOrders[order].TraderId, InvestorId = bondOrders[order].InvestorId };
        }

        private T2BondParty BondTrader(string id) => bondTraders.FirstOrDefault(t => t.Id == id) ?? new T2BondParty { Id = id, AgencyNo = "", Name = id };

        private T2BondParty BondInvestor(string id) => bondInvestors.FirstOrDefault(i => i.Id == id) ?? new T2BondParty { Id = id, AgencyNo = "", Name = id };

        /// <summary>A running repo contract's end (Shenzhen or Shanghai): its principal comes back to the funds, as a flow.</summary>
        private T2Order Repurchase(T2Account account, T2Order contract)
        {
            bondOrders[contract].Contract = '2';
            Flow(account, "repo", "购回", Turnover(contract, contract.Price, contract.Amount), "", contract.ExchangeType);
            return contract;
        }

        /// <summary>The account's running Shenzhen repo contracts, in the book's order.</summary>
        private IEnumerable<T2Order> RepoContracts(T2Account account) => BondOrders(account, k => k == "sz repo").Where(o => bondOrders[o].Contract == '1');

        /// <summary>A running Shenzhen repo contract of the account, by its original report id; another is refused.</summary>
        private T2Order RepoContract(T2Account account, string id) => RepoContracts(account).FirstOrDefault(o => o.No == OrderNo(id))
            ?? throw new T2Refusal(ErrorNoOrder, $"No running repo contract {id} of account {account.FundAccount}.");

        /// <summary>A row of the Shenzhen repo's contract and renewal lists, with the fields only one of them reads.</summary>
        private T2Row RepoRow(string fundAccount, T2Order o, string position, T2Row more) => With(new T2Row
        {
            { "init_date", o.Date }, { "serial_no", o.No }, { "fund_account", fundAccount }, { "stock_account", StockAccount(fundAccount, o) }, { "entrust_no", o.No.ToString() },
            { "exchange_type", o.ExchangeType }, { "stock_code", o.Code }, { "stock_name", o.Name }, { "entrust_bs", o.Bs }, { "entrust_date", o.Date }, { "entrust_amount", o.Amount },
            { "entrust_balance", Turnover(o, o.Price, o.Amount) }, { "expire_year_rate", bondOrders[o].Rate }, { "back_balance", Turnover(o, o.Price, o.Amount) }, { "date_back", bondOrders[o].DateBack },
            { "orig_report_id", o.No.ToString() }, { "position_str", position }
        }, more);

        /// <summary>The account's holdings of the bonds the platform quotes.</summary>
        private IEnumerable<T2Holding> BondHoldings(T2Account account) => account.Holdings.Values.Where(h => h.Amount > 0 && bondQuotes.Any(q => q.Code == h.Code));

        /// <summary>An order number as a request names it: alone, or before "&amp;" and the exchange (PTradeApi's keys); none reads as 0.</summary>
        private static long OrderNo(string text) => (long)T2Packer.Convert((text ?? "").Split('&', ':')[0], 'I');
    }
}
