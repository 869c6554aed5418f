// Stand-in for the trading counter (see T2Counter.cs): the margin account's queries (033's compact,
// flow, debt, history, delivery, collateral, target-stock, indicator, quota-adjustment and online-vote
// screens) and the compact extension, answered from the credit book: a compact for each financed buy and short sale
// filled, paid off by the cash repayments, the sells to repay and the buys to return in order; the funds' flows (T2Counter.Account.cs); and the
// account's credit lists, compact rules and meetings, its "collateral.", "target.", "compact_rule." and
// "meeting." lines of the data file. Each is read and answered under the names its API uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace T2Sdk
{
    /// <summary>A compact of a credit account: the debt of a financed buy (type '0') or of a short sale ('1'), from its deal.</summary>
    public sealed class T2Compact
    {
        public T2Deal Deal;
        public char Type;
        /// <summary>What of its debt the repayments paid off (of a short sale, the shares returned at its price).</summary>
        public double Repaid;
        /// <summary>The last day of its term, and how often it was extended.</summary>
        public int EndDate, Extensions;

        public string Id => Deal.Order.No.ToString(CultureInfo.InvariantCulture);
        public double Balance => Deal.Amount * Deal.Price;
        public double Owed => Balance - Repaid;
        /// <summary>The shares a short sale still owes.</summary>
        public long OwedAmount => Shares(Owed);
        /// <summary>The shares a part of a short sale's debt stands for, at its price; none of a financed buy's.</summary>
        public long Shares(double debt) => Type == '1' ? (long)Math.Round(debt / Deal.Price) : 0;
        /// <summary>'0' open, '1' partly repaid, '3' repaid.</summary>
        public char Status => Owed <= 0.005 ? '3' : Repaid > 0 ? '1' : '0';
    }

    /// <summary>A change of a compact's debt: its opening, or a repayment's part of it.</summary>
    public sealed class T2DebtChange
    {
        public T2Compact Compact;
        public int No, Date, Time;
        public string Name;
        /// <summary>The change (a repayment negative) and the debt left after it.</summary>
        public double Amount, Owed;
    }

    /// <summary>An online vote kept in the book: the meeting, the motion voted on and the votes.</summary>
    public sealed class T2Vote
    {
        public int No, Date, Time;
        public string FundAccount, MeetingSeq, Motion, MotionName;
        public long Amount;
    }

    /// <summary>An apply to adjust a credit account's quotas (financing, short sale, total; by type), pending until withdrawn.</summary>
    public sealed class T2QuotaApply
    {
        public int No, Date, Type;
        public string FundAccount;
        public double Fin, Slo, Total;
        public bool Withdrawn;
    }

    public sealed partial class T2Counter
    {
        private readonly List<T2QuotaApply> quotaApplies = new List<T2QuotaApply>();

        /// <summary>The extensions applied to each compact (by its id): how many, and the days they add.</summary>
        private readonly Dictionary<string, (int Times, int Days)> extensions = new Dictionary<string, (int, int)>();

        private readonly List<T2Vote> votes = new List<T2Vote>();

        /// <summary>A rule of the account's compacts ("compact_rule.&lt;id&gt; = value"; 103 the days a compact runs and an extension adds).</summary>
        private static int Rule(T2Account account, int id, int fallback) =>
            account.Lines.TryGetValue("compact_rule." + id, out var value) ? int.Parse(value, CultureInfo.InvariantCulture) : fallback;

        private static int AddDays(int date, int days) =>
            int.Parse(DateTime.ParseExact(date.ToString(CultureInfo.InvariantCulture), "yyyyMMdd", CultureInfo.InvariantCulture).AddDays(days).ToString("yyyyMMdd"), CultureInfo.InvariantCulture);

        /// <summary>
        /// The account's compacts, in the order they were dealt, with the cash repayments (its "repay" flows) and the sells
        /// to repay (credit type '6') paid to the open financed buys in that order, oldest first, and the shares of the buys to
        /// return (T2Deal.Returned) to the open short sales of their code; each part paid is a change of its debt, after the compact's opening.
        /// </summary>
        private List<T2Compact> Compacts(T2Account account, List<T2DebtChange> changes = null)
        {
            var compacts = account.Deals.Where(d => FinancedBuy(d.Order) || ShortSale(d.Order))
                .Select(d =>
                {
                    extensions.TryGetValue(d.Order.No.ToString(CultureInfo.InvariantCulture), out var extended);
                    return new T2Compact { Deal = d, Type = d.Order.Flag == '6' ? '0' : '1', EndDate = AddDays(d.Order.Date, Rule(account, 103, 180) + extended.Days), Extensions = extended.Times };
                }).ToList();
            changes?.AddRange(compacts.Select(c => new T2DebtChange { Compact = c, No = c.Deal.SerialNo, Date = c.Deal.Order.Date, Time = c.Deal.Time, Name = c.Type == '0' ? "融资开仓" : "融券开仓", Amount = c.Balance, Owed = c.Balance }));
            var repays = Flows(account).Where(f => f.Kind == "repay").Select(f => (f.No, f.Date, f.Time, f.Name, Paid: -f.Amount, Code: (string)null))
                .Concat(account.Deals.Where(d => d.Order.Business == "credit" && d.Order.Flag == '6' && d.Order.Bs == '2').Select(d => (No: d.SerialNo, d.Order.Date, d.Time, Name: "卖券还款", Paid: -d.Debt, Code: (string)null)))
                .Concat(account.Deals.Where(d => d.Returned > 0).Select(d => (No: d.SerialNo, d.Order.Date, d.Time, Name: "买券还券", Paid: (double)d.Returned, d.Order.Code)))
                .OrderBy(p => p.Date).ThenBy(p => p.Time);
            foreach (var repay in repays)
            {
                double left = repay.Paid;
                foreach (var compact in compacts.Where(c => c.Type == (repay.Code == null ? '0' : '1') && Match(repay.Code, c.Deal.Order.Code) && c.Owed > 0.005
                    && c.Deal.Order.Date * 1000000L + c.Deal.Time <= repay.Date * 1000000L + repay.Time))
                {
                    if (left <= 0) break;
                    // Shares returned are each worth the short sale's price.
                    double part = Math.Min(left, repay.Code == null ? compact.Owed : compact.OwedAmount), unit = repay.Code == null ? 1 : compact.Deal.Price;
                    compact.Repaid += part * unit;
                    left -= part;
                    changes?.Add(new T2DebtChange { Compact = compact, No = repay.No, Date = repay.Date, Time = repay.Time, Name = repay.Name, Amount = -part * unit, Owed = compact.Owed });
                }
            }
            return compacts;
        }

        /// <summary>The changes of the account's compacts' debts: each compact's opening and each repayment's part of it.</summary>
        private List<T2DebtChange> DebtChanges(T2Account account)
        {
            var changes = new List<T2DebtChange>();
            Compacts(account, changes);
            return changes;
        }

        /// <summary>A credit account's financed buy ('6', which the debt pays) and short sale ('7').</summary>
        private static bool FinancedBuy(T2Order order) => order.Business == "credit" && order.Flag == '6' && order.Bs == '1';
        private static bool ShortSale(T2Order order) => order.Business == "credit" && order.Flag == '7' && order.Bs == '2';

        /// <summary>A movement of the funds, from a deal (not a financed buy, which the debt pays; a sell to repay less what it repaid;
        /// a reverse repo the funds it lends) or a flow, with the funds after it.</summary>
        private sealed class T2Movement
        {
            public int No, Date, Time;
            public string Name, Code = "", ExchangeType = "";
            public char Bs;
            public long Amount;
            public double Price, Occur, Post;
            public T2Deal Deal;
        }

        /// <summary>The account's fund movements in time order, each with the funds after it (worked back from the funds now).</summary>
        private List<T2Movement> Movements(T2Account account)
        {
            var moves = account.Deals.Where(d => !FinancedBuy(d.Order)).Select(d => new T2Movement
            {
                No = d.SerialNo, Date = d.Order.Date, Time = d.Time, Name = d.Order.Bs == '1' ? "证券买入" : "证券卖出", Code = d.Order.Code, ExchangeType = d.Order.ExchangeType, Bs = d.Order.Bs,
                Amount = d.Amount, Price = d.Price, Occur = d.Order.Business == ReverseRepo ? -Turnover(d.Order, d.Price, d.Amount) : (d.Order.Bs == '1' ? -1 : 1) * d.Amount * d.Price * Code(d.Order.Code).Unit + d.Debt, Deal = d
            }).Concat(Flows(account).Where(f => f.Kind != "balance").Select(f => new T2Movement { No = f.No, Date = f.Date, Time = f.Time, Name = f.Name, ExchangeType = f.ExchangeType, Occur = f.Amount }))
                .OrderBy(m => m.Date).ThenBy(m => m.Time).ToList();
            double post = account.Balance;
            for (int i = moves.Count - 1; i >= 0; i--)
            {
                moves[i].Post = post;
                post -= moves[i].Occur;
            }
            return moves;
        }

        /// <summary>The account's "&lt;prefix&gt;.&lt;code&gt; = values" lines: each code with its values.</summary>
        private static IEnumerable<(string Code, double[] Values)> CreditList(T2Account account, string prefix) => account.LinesOf(prefix)
            .Select(l => (l.Key, l.Value.Split(',').Select(v => Number(v.Trim())).ToArray()));

        /// <summary>The shares of a target stock the counter still lends for short sales: its lendable less the short sales filled.</summary>
        private static long Lendable(T2Account account, string code, double lendable) =>
            (long)lendable - account.Deals.Where(d => ShortSale(d.Order) && d.Order.Code == code).Sum(d => d.Amount);

        /// <summary>What the account's short sales still owe (their open compacts).</summary>
        private double ShortDebt(T2Account account) => Compacts(account).Where(c => c.Type == '1').Sum(c => c.Owed);

        /// <summary>The shares of a code that the account's short sales still owe.</summary>
        private long ShortOwed(T2Account account, string code) => Compacts(account).Where(c => c.Type == '1' && c.Deal.Order.Code == code).Sum(c => c.OwedAmount);

        /// <summary>A meeting of the account's "meeting.&lt;seq&gt; = company code, exchange type, meeting name, vote code, motions" lines (motions "no name", '|' between them).</summary>
        private static IEnumerable<(string Seq, string Company, string ExchangeType, string Name, string VoteCode, (string No, string Name)[] Motions)> Meetings(T2Account account) =>
            account.LinesOf("meeting").Select(l =>
            {
                var p = l.Value.Split(',').Select(v => v.Trim()).ToArray();
                return (l.Key, p[0], p[1], p[2], p[3], p[4].Split('|').Select(m => m.Trim().Split(new[] { ' ' }, 2)).Select(m => (m[0], m.Length > 1 ? m[1] : "")).ToArray());
            });

        /// <summary>
        /// An online vote on a motion (the price) of the account's meeting of a seq and vote code, with as many votes (the amount)
        /// as the company's shares held: kept with the votes, and an order of the account's book under the business of the
        /// function that sent it (the credit vote's, or the Shanghai vote's Secuprt one), which the vote lists show, confirmed at
        /// once as it trades nothing. An unknown meeting or motion, no votes or more than the shares are refused.
        /// </summary>
        private T2Order Vote(T2Account account, string seq, string voteCode, double motionNo, long amount, string prop, string exchangeType, string business)
        {
            var meeting = Meetings(account).FirstOrDefault(m => m.Seq == seq && m.VoteCode == voteCode);
            var motion = meeting.Motions?.FirstOrDefault(m => (double)T2Packer.Convert(m.No, 'D') == motionNo) ?? default;
            if (motion.No == null) throw new T2Refusal(ErrorNoOrder, $"No motion {motionNo} of meeting {seq} to vote on with {voteCode}.");
            if (amount <= 0 || amount > Sellable(account, meeting.Company)) throw new T2Refusal(T2StandInServer.ErrorBadAmount, $"The votes must be positive and no more than the shares of {meeting.Company}.");
            var order = new T2Order { No = NextNo(), Code = voteCode, ExchangeType = exchangeType, Name = meeting.Name, Bs = '1', Amount = amount, BusinessAmount = amount, Price = motionNo, Prop = prop,
                Status = '8', Date = Today, Time = Now, Business = business };
            votes.Add(new T2Vote { No = order.No, Date = order.Date, Time = order.Time, FundAccount = account.FundAccount, MeetingSeq = meeting.Seq, Motion = motion.No, MotionName = motion.Name, Amount = amount });
            account.Orders.Add(order);
            PushReturns(account, order);
            return order;
        }

        private void AddMarginQueryFunctions()
        {
            // UFTApi.QueryMarginCompact (335505, its fields under numbers) and PTradeApi's (362829, plain names, paged
            // while pageFlag is '1'): QueryMarginContractViewModel's and QueryUnClearSecurityViewModel's compacts, each with
            // its balance and debt left.
            functions[335505] = r =>
            {
                var account = Account(r.Str("1032"));
                return Page(Compacts(account).Where(c => Match(r.Str("38454"), c.Type.ToString()) && Match(r.Str("1712"), c.Deal.Order.Code)), r, "3536", "6116", (c, position) => new T2Row
                {
                    { "13256", c.Deal.Order.Date }, { "10052", c.Id }, { "1032", account.FundAccount }, { "3650", "0" }, { "1002", c.Deal.Order.ExchangeType }, { "4210", StockAccount(account.FundAccount, c.Deal.Order) },
                    { "1712", c.Deal.Order.Code }, { "1736", c.Deal.Order.Name }, { "346", c.Id }, { "488", c.Deal.Order.Price }, { "456", c.Deal.Order.Amount }, { "550", c.Deal.Amount },
                    { "1204", c.Balance }, { "38454", c.Type }, { "38506", c.Status }, { "38538", c.Deal.Amount }, { "38582", c.Balance }, { "38668", c.Owed }, { "38712", c.OwedAmount },
                    { "38902", c.Repaid }, { "38956", c.EndDate }, { "39012", '0' }, { "35484", c.Owed }, { "39044", c.EndDate }, { "39082", c.Extensions }, { "39130", c.Extensions > 0 ? '1' : '0' }, { "3536", position }
                });
            };
            functions[362829] = r =>
            {
                var account = Account(r.Str("fund_account"));
                return Page(Compacts(account).Where(c => Match(r.Str("stock_code"), c.Deal.Order.Code)), r, "position_str", "query_request_num", (c, position) => With(CompactRow(account, c, position), new T2Row
                {
                    { "occur_balance", c.Balance }, { "post_balance", c.Owed }, { "occur_amount", c.Deal.Amount }, { "post_amount", c.OwedAmount }, { "postpone_end_date", c.EndDate },
                    { "init_date", c.Deal.Order.Date }, { "business_name", c.Type == '0' ? "融资开仓" : "融券开仓" }, { "fund_account", account.FundAccount }, { "business_amount", c.Deal.Amount },
                    { "business_balance", c.Balance }, { "real_compact_balance", c.Owed }, { "real_compact_amount", c.OwedAmount }, { "total_debit", c.Owed },
                    { "ret_end_date", c.EndDate }, { "compact_postpone_status", c.Extensions > 0 ? '1' : '0' }
                }), "pageFlag");
            };
            // QueryMarginCompactFlow (UFTApi's 335506 and PTradeApi's 362830, plain names): QueryMarginCompactViewModel's
            // flow, a row for each compact's opening and for each repayment's part of it; a short sale's with its shares lent or returned and still owed.
            Func<T2Request, IEnumerable<T2Row>> compactFlow = r =>
            {
                var account = Account(r.Str("fund_account"));
                var changes = DebtChanges(account);
                return Page(changes.Where(c => Match(r.Str("stock_code"), c.Compact.Deal.Order.Code)), r, "position_str", Named(r, "request_num", "query_request_num"),
                    (c, position) => With(CompactRow(account, c.Compact, position), new T2Row
                    {
                        { "init_date", c.Date }, { "occur_balance", c.Amount }, { "post_balance", c.Owed }, { "occur_amount", c.Compact.Type == '1' ? c.Compact.Shares(c.Amount) : c.Amount > 0 ? c.Compact.Deal.Amount : 0 },
                        { "post_amount", c.Compact.Shares(c.Owed) },
                        { "serial_no", c.No }, { "business_name", c.Name }, { "curr_date", c.Date }, { "curr_time", c.Time }, { "remark", c.Name }
                    }), "pageFlag");
            };
            functions[335506] = compactFlow;
            functions[362830] = compactFlow;
            // QueryMarginCompactRule (362888, PTradeApi's, which UFTApi hands it to): the account's compact rules of
            // the status asked ('1' in force).
            functions[362888] = r => Account(r.Str("fund_account")).Lines.Where(l => l.Key.StartsWith("compact_rule.") && Match(r.Str("status"), "1"))
                .Select(l => new T2Row { { "function_no", int.Parse(l.Key.Substring(13), CultureInfo.InvariantCulture) }, { "function_name", l.Key }, { "status", '1' }, { "chk_value", int.Parse(l.Value, CultureInfo.InvariantCulture) } });
            // QueryMarginCompactApply (362886): QueryMarginCompactApplyViewModel's open compacts, each with whether it
            // may still be extended ('0') or has been ('1'), paged while position_flag is '1'.
            functions[362886] = r =>
            {
                var account = Account(r.Str("fund_account"));
                return Page(Compacts(account).Where(c => c.Status != '3'), r, "position_str", "request_num", (c, position) => new T2Row
                {
                    { "open_date", c.Deal.Order.Date }, { "ret_end_date", c.EndDate }, { "compact_type", c.Type }, { "stock_code", c.Deal.Order.Code }, { "stock_name", c.Deal.Order.Name },
                    { "entrust_balance", c.Deal.Order.Amount * c.Deal.Order.Price }, { "business_amount", c.Deal.Amount }, { "business_balance", c.Balance }, { "repaid_balance", c.Repaid },
                    { "real_compact_balance", c.Owed }, { "exchange_type", c.Deal.Order.ExchangeType }, { "compact_id", c.Id }, { "stock_account", StockAccount(account.FundAccount, c.Deal.Order) },
                    { "compact_postpone_status", c.Extensions > 0 ? '1' : '0' }, { "position_str", position }
                }, "position_flag");
            };
            // MarginCompactApply (362852, PTradeApi's, which UFTApi hands it to; its fields under the lookup's names):
            // the extension of each compact of the ids sent (',' between them) by the days asked, else by rule 103's;
            // a compact of another account, repaid or extended already is refused, and so is none.
            functions[362852] = r =>
            {
                var account = Account(r.Str(F(1032)));
                var ids = r.Str(F(32590), F(10052)).Split(',').Select(i => i.Trim()).Where(i => i != "").ToList();
                if (ids.Count == 0) throw new T2Refusal(ErrorNoOrder, "The apply names no compact.");
                var open = Compacts(account);
                foreach (var id in ids)
                {
                    var compact = open.FirstOrDefault(c => c.Id == id);
                    if (compact == null || compact.Status == '3') throw new T2Refusal(ErrorNoOrder, $"No open compact {id} of account {account.FundAccount}.");
                    if (compact.Extensions > 0) throw new T2Refusal(ErrorNoOrder, $"The compact {id} is extended already.");
                }
                long days = r.Int(F(41604));
                foreach (var id in ids) extensions[id] = (1, (int)(days > 0 ? days : Rule(account, 103, 180)));
                return new[] { new T2Row { { F(41626), 0d } } };
            };
            // The capital flow: UFTApi's (332252, both QueryCapitalFlow and QueryCapitalFlowUF20, under the lookup's names),
            // PTradeApi's QueryCapitalFlow (362804, paged while page_flag is '1') and QueryCapitalFlowUF20 (362902, beside
            // its serial number query, paged while more is '1'): QueryMarginCapitalFlowViewModel's movements of the funds,
            // and the cash account's of 074's QueryFundEntryPluginViewModel.
            functions[332252] = r =>
            {
                var account = Account(r.Str(F(1032)));
                return Movements(account).Select((m, i) => new T2Row
                {
                    { F(6678), m.No.ToString(CultureInfo.InvariantCulture) }, { F(13524), m.Name }, { F(3650), "0" }, { F(7814), m.Occur }, { F(16548), m.Post }, { F(3612), m.Name }, { F(3536), (i + 1).ToString(CultureInfo.InvariantCulture) }
                });
            };
            functions[362804] = r => Page(Movements(Account(r.Str("fund_account"))), r, "position_str", "query_request_num", (m, position) => With(MovementRow(m, position), new T2Row
            {
                { "business_date", m.Date }, { "business_time", m.Time }, { "stock_code", m.Code }, { "stock_name", m.Code == "" ? "" : Code(m.Code).Name }, { "exchange_type", m.ExchangeType },
                { "entrust_bs", m.Bs }, { "business_price", m.Price }, { "business_amount", m.Amount }, { "occur_amount", m.Amount }, { "business_balance", Math.Abs(m.Occur) }
            }), "page_flag");
            Shared(362902, r => r.Str("query_request_num") != "", r => Page(Movements(Account(r.Str("fund_account"))), r, "position_str", "query_request_num", (m, position) => With(MovementRow(m, position), new T2Row
            {
                { "occur_date", m.Date }, { "occur_time", m.Time }, { "business_balance", Math.Abs(m.Occur) }, { "post_enable_balance", m.Post }, { "fund_account", r.Str("fund_account") }
            }), "more"));
            // The history capital flow (UFTApi's 339200, plain names, and PTradeApi's 362905 beside its one-key transfer,
            // the names in capitals, paged while URL_PAGE_FLAG is '1'): the movements within the dates asked.
            functions[339200] = r => Page(Movements(Account(r.Str("fund_account"))).Where(m => Between(m.Date, r.Int("begin_date"), r.Int("end_date"))), r, "position_str", "request_num",
                MovementRow);
            Shared(362905, r => r.Str("BEGIN_DATE", "END_DATE", "MONEY_TYPE") != "", r => Page(Movements(Account(r.Str("FUND_ACCOUNT"))).Where(m => Between(m.Date, r.Int("BEGIN_DATE"), r.Int("END_DATE"))),
                r, "POSITION_STR", "REQUEST_NUM", (m, position) => new T2Row
                {
                    { "BUSINESS_FLAG", 0 }, { "BUSINESS_NAME", m.Name }, { "INIT_DATE", m.Date }, { "MONEY_TYPE", "0" }, { "OCCUR_BALANCE", m.Occur }, { "POST_BALANCE", m.Post }, { "REMARK", m.Name },
                    { "SERIAL_NO", m.No }, { "POSITION_STR", position }, { "BUSINESS_DATE", m.Date }, { "CURRENT_DATE", Today }, { "BUSINESS_TIME", m.Time }
                }, "URL_PAGE_FLAG"));
            // QueryCashFlow (362709, PTradeApi's, which UFTApi hands it to; the lookup's names): QueryMarginCashFlowViewModel's
            // movements within its dates, paged while the page flag is '1'.
            functions[362709] = r => Page(Movements(Account(r.Str(F(1032)))).Where(m => Between(m.Date, r.Int(F(8856)), r.Int(F(6472)))), r, F(3536), F(6116), (m, position) => new T2Row
            {
                { F(1356), m.Date }, { F(3650), "0" }, { F(7814), m.Occur }, { F(3612), m.Name }, { F(3536), position }, { F(10022), m.Date }, { F(808), m.Time },
                { F(346), m.Deal == null ? "" : m.Deal.Order.No.ToString(CultureInfo.InvariantCulture) }, { F(42752), "" }, { F(42770), m.Name }
            }, F(17582));
            // QueryMarginDebtsChange (362885) and QueryMarginHisDebtsChange (362987, within its dates, paged while the page
            // flag is '1'), PTradeApi's, which UFTApi hands them to: a row for each change of a compact's debt.
            Shared(362885, r => r.Str(F(1712)) == "", r =>
            {
                var account = Account(r.Str("fund_account"));
                var changes = DebtChanges(account);
                return changes.Select(c => new T2Row
                {
                    { "compact_id", c.Compact.Id }, { "fund_account", account.FundAccount }, { "client_name", account.ClientName }, { "stock_account", StockAccount(account.FundAccount, c.Compact.Deal.Order) },
                    { "exchange_type", c.Compact.Deal.Order.ExchangeType }, { "stock_code", c.Compact.Deal.Order.Code }, { "entrust_date", c.Date }, { "entrust_time", c.Time }, { "entrust_no", c.Compact.Id },
                    { F(595), c.No.ToString(CultureInfo.InvariantCulture) }, { F(9146), changes.Count }, { F(1234), c.Amount }, { F(730), c.Amount > 0 ? "1" : "2" }, { F(683), c.Name }, { F(1887), c.Name },
                    { F(528), c.Date }, { F(524), c.Amount }, { F(1335), c.Owed }, { F(1336), c.Compact.Repaid }, { F(1709), c.Owed > 0.005 ? "0" : "1" }, { F(2525), c.Compact.Id }, { F(684), c.Time },
                    { F(1320), c.Owed }, { F(1319), c.Compact.Balance }
                });
            });
            functions[362987] = r =>
            {
                var account = Account(r.Str(F(1032)));
                var changes = DebtChanges(account);
                return Page(changes.Where(c => Between(c.Date, r.Int(F(6448)), r.Int(F(6472)))), r, F(3536), F(6116), (c, position) => new T2Row
                {
                    { F(10052), c.Compact.Id }, { F(1032), account.FundAccount }, { F(4210), StockAccount(account.FundAccount, c.Compact.Deal.Order) }, { F(1002), c.Compact.Deal.Order.ExchangeType },
                    { F(1712), c.Compact.Deal.Order.Code }, { F(3222), c.Date }, { F(584), c.Time }, { F(346), c.Compact.Id }, { F(3536), position }, { F(41990), c.Name }, { F(42034), c.Name },
                    { F(42066), c.Compact.Deal.Amount }, { F(42076), c.Compact.Deal.Price }, { F(42086), c.Amount }, { F(42110), c.Compact.Id }, { F(42146), c.No }, { F(42156), c.Compact.Balance },
                    { F(42168), c.Owed }
                }, F(17582));
            };
            // QueryMarginHisEntrust (362914, PTradeApi's, which UFTApi hands it to; its fields under numbers): the credit
            // orders within the dates asked, paged while "1393" is '1'.
            functions[362914] = r =>
            {
                var account = Account(r.Str("1032"));
                return Page(account.Orders.Where(o => InOrderList(o) && Between(o.Date, r.Int("8856"), r.Int("6472"))), r, "3536", "6116", (o, position) => new T2Row
                {
                    { "346", o.No.ToString(CultureInfo.InvariantCulture) }, { "1002", o.ExchangeType }, { "1032", account.FundAccount }, { "4210", StockAccount(account.FundAccount, o) }, { "1712", o.Code },
                    { "394", o.Bs }, { "488", o.Price }, { "456", o.Amount }, { "550", o.BusinessAmount }, { "1204", o.BusinessAmount * o.BusinessPrice }, { "1516", o.BusinessPrice }, { "1426", o.No },
                    { "1280", o.Time }, { "1176", o.Flag }, { "518", o.Status }, { "584", o.Time }, { "3222", o.Date }, { "1328", o.Prop }, { "1736", o.Name }, { "3536", position },
                    { "9556", o.Amount * o.Price }, { "2756", o.WithdrawAmount }
                }, "1393");
            };
            // The history deals: UFTApi's (339305, plain names) and PTradeApi's (362907, each value under the name its reader
            // takes it from, paged while is_last is '1'): QueryMarginHisDealViewModel's deals within its dates.
            functions[339305] = r => Page(Account(r.Str("fund_account")).Deals.Where(d => Between(d.Order.Date, r.Int("begin_date"), r.Int("end_date")) && Match(r.Str("stock_code"), d.Order.Code)),
                r, "position_str", "request_num", (d, position) => new T2Row
                {
                    { "business_amount", d.Amount }, { "business_no", d.SerialNo }, { "business_price", d.Price }, { "business_time", d.Time }, { "business_balance", d.Amount * d.Price }, { "position_str", position }
                });
            functions[362907] = r =>
            {
                var account = Account(r.Str("fund_account"));
                return Page(account.Deals.Where(d => Between(d.Order.Date, r.Int("start_date"), r.Int("end_date")) && Match(r.Str("stock_code"), d.Order.Code)), r, "position_str", "request_num", (d, position) => new T2Row
                {
                    { "fund_account", account.FundAccount }, { "cust_rights_flag", d.SerialNo }, { "fund_share_type", d.Order.ExchangeType }, { "stock_character", StockAccount(account.FundAccount, d.Order) },
                    { "stock_code", d.Order.Code }, { "entrust_bs", d.Order.Bs }, { "business_price", d.Price }, { "business_time", d.Time }, { "business_times", 1 }, { "client_id", d.Order.No.ToString(CultureInfo.InvariantCulture) },
                    { "business_balance", d.Amount * d.Price }, { "stock_name", d.Order.Name }, { "reserve", d.SerialNo.ToString(CultureInfo.InvariantCulture) }, { "fund_occ_vol", '0' }, { "init_date", d.Order.Date },
                    { "entrust_time", d.Order.Date }, { "fare0", d.Amount }, { "position_str", position }, { "entrust_prop", d.Order.Prop }, { "entrust_price", d.Order.Price },
                    { "business_date", d.Order.Date }, { "entrust_type", d.Order.Flag }
                }, "is_last");
            };
            // UFTApi.QueryDeliveryOrder (339300, plain names; PTradeApi's is 362900): QueryMarginDeliverViewModel's delivery
            // orders, a row for each deal within the dates asked.
            functions[339300] = r => Page(Account(r.Str("fund_account")).Deals.Where(d => Between(d.Order.Date, r.Int("init_date"), r.Int("end_date"))), r, "position_str", "request_num", (d, position) => new T2Row
            {
                { "init_date", d.Order.Date }, { "business_name", d.Order.Bs == '1' ? "证券买入" : "证券卖出" }, { "business_type", '0' }, { "stock_code", d.Order.Code }, { "stock_name", d.Order.Name },
                { "entrust_bs", d.Order.Bs }, { "business_price", d.Price }, { "occur_amount", d.Order.Bs == '1' ? d.Amount : -d.Amount }, { "entrust_no", d.Order.No.ToString(CultureInfo.InvariantCulture) },
                { "business_no", d.SerialNo }, { "report_time", d.Order.Time }, { "business_time", d.Time }, { "business_balance", d.Amount * d.Price },
                { "occur_balance", (d.Order.Bs == '1' ? -1 : 1) * d.Amount * d.Price }, { "position_str", position }
            });
            // QueryMarginEnSloSecu (362872, PTradeApi's, which UFTApi hands it to; the fund account under zjzh): the target
            // stocks that may be sold short, each with its short-sale ratio and the shares the counter still lends.
            functions[362872] = r =>
            {
                var account = Account(r.Str("zjzh"));
                return Page(CreditList(account, "target").Where(t => Match(r.Str("stock_code"), t.Code)), r, "sno", "request_num", (t, position) => new T2Row
                {
                    { "exchange_type", Code(t.Code).ExchangeType }, { "stock_code", t.Code }, { "stkbd_platform", "0" }, { "stock_name", Code(t.Code).Name }, { "enslo_ratio", t.Values[1] },
                    { "enslo_status", '0' }, { "sno", position }, { "enable_amount", Lendable(account, t.Code, t.Values[2]) }, { "cash_group", '1' }, { "total_amount", (long)t.Values[2] },
                    { "stkused", (long)t.Values[2] - Lendable(account, t.Code, t.Values[2]) }
                }, "batch_no_flag");
            };
            // QueryMarglorneVexInfo (362832, PTradeApi's, which UFTApi hands it to; the fund account under currency_value):
            // QueryMarginCollateraViewModel's collateral, each with its assure ratio and last price.
            functions[362832] = r =>
            {
                var account = Account(r.Str("currency_value"));
                return Page(CreditList(account, "collateral"), r, "position_str", "query_request_num", (c, position) => new T2Row
                {
                    { F(1002), Code(c.Code).ExchangeType }, { F(1712), c.Code }, { F(1736), Code(c.Code).Name }, { F(38004), c.Values[0] }, { F(38032), 0d }, { F(38058), '0' },
                    { F(13438), LastPrice(c.Code) }, { F(3536), position }, { F(38088), LastPrice(c.Code) }
                }, F(17582));
            };
            // QueryMarginTargetStockInfo: UFTApi's (351017) and PTradeApi's (362833, paged by locate_entrust_no while f1 is
            // '1'): QueryMarglorneVexViewModel's target stocks, each with its financing and short-sale ratios.
            Func<T2Request, IEnumerable<T2Row>> targets = r =>
            {
                var account = Account(r.Str("fund_account"));
                return Page(CreditList(account, "target").Where(t => Match(r.Str("stock_code"), t.Code)), r, Named(r, "locate_entrust_no", "position_str"), "request_num", (t, place) => new T2Row
                {
                    { "exchange_type", Code(t.Code).ExchangeType }, { "stock_code", t.Code }, { "stock_type", "0" }, { "stock_name", Code(t.Code).Name }, { "fin_ratio", t.Values[0] }, { "fin_status", '0' },
                    { "slo_ratio", t.Values[1] }, { "slo_status", '0' }, { "asset_price", LastPrice(t.Code) }, { "locate_entrust_no", place }, { "position_str", place }, { "money_type", "0" },
                    { "enable_amount", Lendable(account, t.Code, t.Values[2]) }
                }, "f1");
            };
            functions[351017] = targets;
            functions[362833] = targets;
            // QueryMarginIndicator (MarginIndicatorRequest.FunctionNo; UFTApi's fund account under "1032", PTradeApi's under
            // zjzh): QueryMarginIndicatorViewModel's row of the credit account's indicators; the total debt counts the short sales' open compacts, as the credit assets do.
            functions[413272369] = r =>
            {
                var account = Account(r.Str("1032", "zjzh"));
                double assets = account.Balance + account.MarketValue(this), debt = account.Debt + ShortDebt(account);
                return new[] { new T2Row { { "fund_account", account.FundAccount }, { "assure_asset", assets }, { "total_debit", debt }, { "per_assurescale_value", debt > 0 ? assets / debt : 0d },
                    { "fin_max_quota", account.Quota }, { "fin_enable_quota", account.Quota - account.Debt } } };
            };
            // MarginQuoteViewModel's quota adjustment (PTradeApi's, which UFTApi hands it to): an apply (362710) is kept
            // pending under its number, none of no quota; the list (362711) lists the account's applies, paged while
            // pageflag is '1'; the withdraw (362712) withdraws a pending one, another number is refused.
            functions[362710] = r =>
            {
                var apply = new T2QuotaApply
                {
                    No = NextNo(), Date = Today, FundAccount = Account(r.Str(F(1032))).FundAccount, Type = (int)r.Int("crquota_type"),
                    Fin = r.Number("fin_apply_quota"), Slo = r.Number("slo_apply_quota"), Total = r.Number("total_apply_quota")
                };
                if (apply.Fin <= 0 && apply.Slo <= 0 && apply.Total <= 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The apply names no quota.");
                quotaApplies.Add(apply);
                return new[] { new T2Row { { F(6678), apply.No.ToString(CultureInfo.InvariantCulture) }, { F(838), 0 }, { F(858), "" } } };
            };
            functions[362711] = r =>
            {
                var account = Account(r.Str("fund_account"));
                return Page(quotaApplies.Where(q => q.FundAccount == account.FundAccount), r, "position_str", "requestnum", (q, position) => new T2Row
                {
                    { "fund_account", q.FundAccount }, { "crquota_status", q.Withdrawn ? "4" : "0" }, { "position_str", position }, { "crquota_type", q.Type.ToString(CultureInfo.InvariantCulture) },
                    { "fin_apply_quota", q.Fin }, { "slo_apply_quota", q.Slo }, { "total_apply_quota", q.Total }, { "fin_credit_quota", account.Quota }, { "total_credit_quota", account.Quota },
                    { "init_date", q.Date }, { "serial_no", q.No.ToString(CultureInfo.InvariantCulture) }, { "valid_date", q.Date }
                }, "pageflag");
            };
            functions[362712] = r =>
            {
                var account = Account(r.Str(F(1032)));
                var apply = quotaApplies.FirstOrDefault(q => q.FundAccount == account.FundAccount && q.No.ToString(CultureInfo.InvariantCulture) == r.Str(F(6678)) && !q.Withdrawn);
                if (apply == null) throw new T2Refusal(ErrorNoOrder, $"No pending quota apply {r.Str(F(6678))} of account {account.FundAccount}.");
                apply.Withdrawn = true;
                return new[] { new T2Row { { F(838), 0 }, { F(858), "" } } };
            };
            // The online vote (MarginOnlineVoteViewModel): the meetings (QueryOnlineVoteInfo, 362897, its names capitalised),
            // a meeting's motions (QuerySecuVoteList, 362898), each voted with as many votes as the company's shares held,
            // and the vote itself, a credit order (362300) that names its meeting, its motion as the price and the votes as
            // the amount: kept in the book, not an order that trades, and refused for an unknown meeting or motion, no
            // votes or more than the shares. The results and their history (QueryOnlineVoteResult and
            // QueryHisOnlineVoteResult, 362899 with a page size, which the Hong Kong connect funds query sends without) list the votes kept.
            functions[362897] = r =>
            {
                var account = Account(r.Str("Fund_Account"));
                return Page(Meetings(account).Where(m => Match(r.Str("Company_Code"), m.Company) && Match(r.Str("Meeting_Seq"), m.Seq)), r, "Position_Str", "Query_Request_Num", (m, position) => new T2Row
                {
                    { "Init_Date", Today }, { "Company_Name", Code(m.Company).Name }, { "Company_Code", m.Company }, { "Begin_Date", Today }, { "End_Date", AddDays(Today, 30) }, { "Meeting_Type", '0' },
                    { "Meeting_Name", m.Name }, { "Meeting_Seq", m.Seq }, { "Company_Name_L", Code(m.Company).Name }, { "Exchange_Type", m.ExchangeType }, { "Position_Str", position },
                    { "Stock_Code", m.Company }, { "Stock_Name", Code(m.Company).Name }, { "Reg_Date", Today }
                }, "Page_Flag");
            };
            functions[362898] = r =>
            {
                var account = Account(r.Str("fund_account"));
                var motions = Meetings(account).Where(m => m.Seq == r.Str("meeting_seq")).SelectMany(m => m.Motions.Select(v => (Meeting: m, Motion: v)));
                return Page(motions, r, "position_str", "request_num", (m, position) => new T2Row
                {
                    { "init_date", Today }, { "vote_motion", m.Motion.No }, { "vote_info", m.Motion.Name }, { "vote_type", '0' }, { "vote_numcontrol", Sellable(account, m.Meeting.Company) },
                    { "en_refcode", m.Meeting.VoteCode }, { "vote_relation", "" }, { "meeting_seq", m.Meeting.Seq }, { "exchange_type", m.Meeting.ExchangeType }, { "position_str", position }
                }, "pagefag");
            };
            Shared(362300, r => r.Str("meeting_seq") != "", r =>
            {
                var vote = Vote(Account(r.Str("fund_account")), r.Str("meeting_seq"), r.Str("stock_code"), r.Number("entrust_price"), r.Int("entrust_amount"), r.Str("entrust_prop"), r.Str("exchange_type"), "credit");
                return new[] { new T2Row { { "entrust_no", vote.No }, { "init_date", vote.Date }, { "entrust_time", vote.Time } } };
            });
            Shared(362899, r => r.Int("request_num") > 0, r =>
            {
                var account = Account(r.Str("fund_account"));
                var meetings = Meetings(account).ToList();
                var kept = votes.Where(v => v.FundAccount == account.FundAccount && Match(r.Str("meeting_seq"), v.MeetingSeq))
                    .Select(v => (Vote: v, Meeting: meetings.First(m => m.Seq == v.MeetingSeq))).Where(v => Match(r.Str("stock_code"), v.Meeting.Company));
                return Page(kept, r, "position_str", "request_num", (v, position) => new T2Row
                {
                    { "init_date", v.Vote.Date }, { "company_name", Code(v.Meeting.Company).Name }, { "meeting_seq", v.Meeting.Seq }, { "company_code", v.Meeting.Company }, { "begin_date", v.Vote.Date },
                    { "end_date", AddDays(v.Vote.Date, 30) }, { "meeting_type", '0' }, { "meeting_name", v.Meeting.Name }, { "stock_name", Code(v.Meeting.Company).Name }, { "vote_info", v.Vote.MotionName },
                    { "vote_type", '0' }, { "stock_code", v.Meeting.VoteCode }, { "client_id", account.ClientId }, { "stock_account", account.StockAccounts.TryGetValue(Code(v.Meeting.Company).ExchangeType, out var holder) ? holder : "" },
                    { "exchange_type", v.Meeting.ExchangeType }, { "business_amount", v.Vote.Amount }, { "business_price", (double)T2Packer.Convert(v.Vote.Motion, 'D') }, { "business_date", v.Vote.Date },
                    { "business_time", v.Vote.Time }, { "position_str", position }
                }, "pagefag");
            });
        }

        /// <summary>The fields of a compact that the compact and compact flow queries of PTradeApi and UFTApi's flow read under plain names.</summary>
        private T2Row CompactRow(T2Account account, T2Compact c, string position) => new T2Row
        {
            { "compact_id", c.Id }, { "client_id", account.ClientId }, { "money_type", "0" }, { "exchange_type", c.Deal.Order.ExchangeType },
            { "stock_account", StockAccount(account.FundAccount, c.Deal.Order) }, { "stock_code", c.Deal.Order.Code }, { "stock_name", c.Deal.Order.Name }, { "entrust_no", c.Id }, { "compact_type", c.Type },
            { "business_flag", 0 }, { "position_str", position }, { "open_date", c.Deal.Order.Date }, { "compact_status", c.Status }, { "entrust_price", c.Deal.Order.Price },
            { "entrust_amount", c.Deal.Order.Amount }, { "entrust_balance", c.Deal.Order.Amount * c.Deal.Order.Price }, { "repaid_balance", c.Repaid }, { "entrust_type", c.Deal.Order.Flag }
        };

        /// <summary>The plain-named fields of a fund movement that the capital flow queries read.</summary>
        private static T2Row MovementRow(T2Movement m, string position) => new T2Row
        {
            { "init_date", m.Date }, { "serial_no", m.No.ToString(CultureInfo.InvariantCulture) }, { "business_name", m.Name }, { "money_type", "0" }, { "business_flag", "0" },
            { "occur_balance", m.Occur }, { "post_balance", m.Post }, { "remark", m.Name }, { "position_str", position }
        };
    }
}
