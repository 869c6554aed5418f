// Stand-in for the trading counter (see T2Counter.cs): the issues of its data file ([newshares]) and what
// the new-share screens ask of them: the lists of new shares, new bonds and the third board's issues, the
// subscription quotas, the sign numbers of each subscription and the lucky ones. A subscription is an
// order of the issue's code (333002, 362200), kept reported in the book; the counter checks it against
// the issue and the quota first. Also the buyable amount of PTradeApi's order panels (362638, when it names
// no operator: T2Counter.OTC.cs answers the operator's password reset). Each is read and answered under
// the names the calling API uses (its hidden lookup's through F).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace T2Sdk
{
    /// <summary>An issue the counter takes subscriptions for: its price, the most one subscription takes, its sub stock
    /// type ("B" a new bond, "" a new share) and the last digit of the sign numbers drawn.</summary>
    public sealed class T2Issue
    {
        public T2Code Code;
        public double Price;
        public long HighAmount;
        public string SubStockType;
        public char Drawn;

        /// <summary>The shares of one sign number, the issue's buy unit: 1000 in Shanghai, 500 in Shenzhen, 100 elsewhere.</summary>
        public long Unit => Code.ExchangeType == "1" ? 1000 : Code.ExchangeType == "2" ? 500 : 100;

        /// <summary>Whether it is an issue of the third board (exchange type 9), which its own list (362921) names.</summary>
        public bool ThirdBoard => Code.ExchangeType == "9";
    }

    public sealed partial class T2Counter
    {
        /// <summary>The data file's section of the issues.</summary>
        private const string NewShareSection = "newshares";

        /// <summary>The first sign number of each issue's subscriptions.</summary>
        private const long FirstSignNumber = 10000001;

        private readonly List<T2Issue> issues = new List<T2Issue>();

        /// <summary>A line of [newshares]: "code = exchange type, issue price, name, most a subscription takes,
        /// sub stock type, drawn digit". The code is listed as the counter's (orders of it are taken) with no
        /// last price, so a subscription never fills.</summary>
        private void Issue(string key, string value)
        {
            var parts = value.Split(',').Select(p => p.Trim()).ToArray();
            var code = codes[key] = new T2Code { Code = key, ExchangeType = parts[0], Name = parts[2], Kind = NewShareSection };
            issues.Add(new T2Issue { Code = code, Price = Number(parts[1]), HighAmount = long.Parse(parts[3], CultureInfo.InvariantCulture), SubStockType = parts[4], Drawn = parts[5].FirstOrDefault() });
        }

        private void AddNewShareFunctions()
        {
            // UFTApi.QueryNewStock (074's new-share screens, 033's margin one; the sub stock type under the
            // lookup's name) and PTradeApi's (sub_stock_type): of a sub stock type ("" all), the issues of the
            // exchanges, the third board's aside; PTradeApi pages while standby_flag_3 is '1'.
            functions[330303] = r => Issues(false, r.Str(F(25070))).Select(i => new T2Row
            {
                { F(1712), i.Code.Code }, { F(1736), i.Code.Name }, { F(31310), i.Unit }, { F(31330), 1 }, { F(31354), i.Unit }, { F(26408), 1d }, { F(9216), i.HighAmount },
                { F(9242), i.Unit }, { F(13388), i.Price }, { F(1002), i.Code.ExchangeType }, { F(1760), i.SubStockType }, { F(24794), "" }
            });
            functions[362909] = r => Page(Issues(false, r.Str("sub_stock_type")), r, "position_str", "query_request_num", (i, position) => new T2Row
            {
                { "stock_code", i.Code.Code }, { "stock_name", i.Code.Name }, { "buy_unit", i.Unit }, { "price_step", 1 }, { "store_unit", i.Unit }, { "par_value", 1d },
                { "high_amount", i.HighAmount }, { "low_amount", i.Unit }, { "last_price", i.Price }, { "exchange_type", i.Code.ExchangeType }, { "position_str", position },
                { "stock_type", i.SubStockType }, { "stkcode_ctrl_str", "" }
            }, "standby_flag_3");
            // QueryThirdBoardNewShareInfo (PTradeApi's; UFTApi hands it on): the third board's issues, under their numbers.
            functions[362921] = r =>
            {
                Account(r.Str("1032"));
                return Issues(true, "").Select(i => new T2Row { { "1002", i.Code.ExchangeType }, { "1712", i.Code.Code }, { "1736", i.Code.Name }, { "9216", i.HighAmount }, { "13388", i.Price } });
            };
            // The subscription quotas: UFTApi's (333039) and PTradeApi's (362810) of a cash account, UFTApi's
            // (335039, the most under max_qty) and PTradeApi's (362831, the account under currency_value) of a
            // credit one. One row per holder account: what the holdings of its exchange are worth buys the quota
            // (a Shanghai share a sign number of 1000 per 10000, a Shenzhen one 500 per 5000).
            T2Row QuotaRow(string exchange, string holder, long quota) => new T2Row { { F(1002), exchange }, { F(4210), holder }, { F(6768), quota }, { F(31526), quota } };
            functions[333039] = r => Quotas(r.Str(F(1032)), QuotaRow);
            functions[362810] = r => Quotas(r.Str("fund_account"), (exchange, holder, quota) => new T2Row { { "exchange_type", exchange }, { "stock_account", holder }, { "enable_amount", quota }, { "stib_enable_quota", quota } });
            functions[335039] = r => Quotas(r.Str("fund_account"), (exchange, holder, quota) => new T2Row { { "exchange_type", exchange }, { "stock_account", holder }, { "max_qty", quota } });
            Shared(362831, r => r.Str("currency_value") != "", r => Quotas(r.Str("currency_value"), QuotaRow));
            // A subscription (the new-share panel's order of an issue, through UFTApi's or PTradeApi's order,
            // and its third-board one) takes no more than the issue's most nor than the quota, in whole sign
            // numbers; then it is an order as any other.
            CheckSubscription(333002, r => Account(r.Str("fund_account")), r => r.Str("stock_code"), r => r.Int("entrust_amount"));
            foreach (int order in new[] { 362200, 362213 }) CheckSubscription(order, r => Account(Field(r, 1032)), r => Field(r, 1712), r => r.Int(F(456), "456"));
            // QueryHisPurchaseMatch, UFTApi's (339301, the dates and position under the lookup's names) and PTradeApi's
            // (362919): each subscription of the account within the dates (all, without them), still open,
            // with the first of its sign numbers and how many it has. The numbers of an issue go out in the
            // order its subscriptions were booked, one per buy unit.
            functions[339301] = r => Page(Signs(r.Str(F(1032)), r.Int(F(8856)), r.Int(F(6472)), r.Str(F(1712))), r, F(58816), F(6116), (s, position) => new T2Row
            {
                { F(6678), s.First }, { F(22460), s.Count }, { F(1002), s.Order.ExchangeType }, { F(1712), s.Order.Code }, { F(3612), "" }, { F(3536), position },
                { F(1356), s.Order.Date }, { F(394), s.Order.Bs }, { F(346), s.Order.No.ToString() }
            });
            functions[362919] = r => Page(Signs(r.Str("fund_account"), r.Int("start_date"), r.Int("end_date"), r.Str("stock_code")), r, "position_str", "query_request_num", (s, position) => new T2Row
            {
                { "serial_no", s.First }, { "exchange_type", s.Order.ExchangeType }, { "entrust_date", s.Order.Date }, { "entrust_time", s.Order.Time }, { "stock_code", s.Order.Code },
                { "stock_account", StockAccount(r.Str("fund_account"), s.Order) }, { "stock_name", s.Order.Name }, { "occur_amount", s.Count }, { "business_price", s.Order.Price },
                { "init_date", s.Order.Date }, { "position_str", position }, { "ipo_match_amount", s.Count }, { "fund_account", r.Str("fund_account") }, { "entrust_no", s.Order.No.ToString() }
            }, "standby_flag_3");
            // QueryHisLuckyInfo, UFTApi's (339302) and PTradeApi's (362908, no dates): each subscription whose
            // sign numbers hold drawn ones (the issue's drawn last digit), with the shares they win.
            functions[339302] = r => Page(Signs(r.Str(F(1032)), r.Int(F(8856)), r.Int(F(6472)), r.Str(F(1712))).Where(s => s.Lucky > 0), r, F(3536), F(6116), (s, position) => new T2Row
            {
                { F(1002), s.Order.ExchangeType }, { F(1712), s.Order.Code }, { F(22460), s.Lucky }, { F(1516), s.Order.Price }, { F(1356), s.Order.Date }, { F(3536), position }
            });
            functions[362908] = r => Page(Signs(r.Str("fund_account"), 0, 0, "").Where(s => s.Lucky > 0), r, "position_str", "query_request_num", (s, position) => new T2Row
            {
                { "exchange_type", s.Order.ExchangeType }, { "stock_code", s.Order.Code }, { "stock_account", StockAccount(r.Str("fund_account"), s.Order) }, { "stock_name", s.Order.Name },
                { "occur_amount", s.Lucky }, { "business_price", s.Order.Price }, { "init_date", s.Order.Date }, { "position_str", position }, { "ipo_lucky_amount", s.Lucky },
                { "lucky_date", s.Order.Date }, { "issue_price", s.Order.Price }, { "entrust_date", s.Order.Date }, { "lucky_balance", s.Lucky * s.Order.Price }, { "entrust_no", s.Order.No.ToString() }
            }, "standby_flag_3");
            // PTradeApi.QueryEnableBuy (the order panels' buyable amount with PTrade on; its fields are sent as
            // numbers, so a code loses its leading zeros): the lots of 100 the enable balance buys at the order's
            // price (sent as fund_price), else at the code's last price. A 362638 that names an operator is the
            // operator's password reset (T2Counter.OTC.cs).
            functions[362638] = r =>
            {
                var account = Account(r.Str("fund_account"));
                var code = Code(r.Str("stock_code").PadLeft(6, '0'));
                double price = r.Number("fund_price") > 0 ? r.Number("fund_price") : code.LastPrice;
                long amount = Lots(EnableBalance(account), price);
                return new[] { new T2Row { { "fund_account", account.FundAccount }, { "stock_account", account.StockAccounts.TryGetValue(code.ExchangeType, out var holder) ? holder : "" },
                    { "high_amount", amount }, { "enable_amount", amount } } };
            };
            AddSecuprtFunctions();
        }

        /// <summary>The issues of the data file: the third board's, or the others of a sub stock type (all when none is asked;
        /// "bond", as 033's new-bond list and tab ask, the new bonds "B", as 074's).</summary>
        private IEnumerable<T2Issue> Issues(bool thirdBoard, string subStockType) => issues.Where(i => i.ThirdBoard == thirdBoard && Match(subStockType == "bond" ? "B" : subStockType, i.SubStockType));

        private T2Issue IssueOf(string code) => issues.FirstOrDefault(i => i.Code.Code == code);

        /// <summary>An account's quota on each exchange it holds an account of: what its holdings there are worth
        /// buys a sign number (1000 shares in Shanghai, 500 in Shenzhen) per 10000 (Shanghai) or 5000 (Shenzhen).</summary>
        private IEnumerable<T2Row> Quotas(string fundAccount, Func<string, string, long, T2Row> row)
        {
            var account = Account(fundAccount);
            return account.StockAccounts.Where(a => a.Key == "1" || a.Key == "2").Select(a => row(a.Key, a.Value, Quota(account, a.Key)));
        }

        private long Quota(T2Account account, string exchangeType)
        {
            double worth = account.Holdings.Values.Where(h => h.ExchangeType == exchangeType).Sum(h => h.Amount * LastPrice(h.Code));
            return exchangeType == "1" ? (long)(worth / 10000) * 1000 : exchangeType == "2" ? (long)(worth / 5000) * 500 : 0;
        }

        /// <summary>Checks an order of an issue's code before the function books it: no more than the issue's most
        /// or the quota of its exchange, in whole buy units. Other orders pass on as they are.</summary>
        private void CheckSubscription(int functionNo, Func<T2Request, T2Account> account, Func<T2Request, string> code, Func<T2Request, long> amount)
        {
            var order = functions[functionNo];
            functions[functionNo] = r =>
            {
                var issue = IssueOf(code(r));
                if (issue != null && amount(r) > 0)
                {
                    if (amount(r) > issue.HighAmount) throw new T2Refusal(T2StandInServer.ErrorBadAmount, $"A subscription of {issue.Code.Code} takes at most {issue.HighAmount}.");
                    if (amount(r) % issue.Unit != 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, $"A subscription of {issue.Code.Code} goes in lots of {issue.Unit}.");
                    if (!issue.ThirdBoard && amount(r) > Quota(account(r), issue.Code.ExchangeType)) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The subscription is more than the quota.");
                }
                return order(r);
            };
        }

        /// <summary>The open subscriptions of an account within the dates (0: no bound) and of a code (all when none),
        /// each with its first sign number, how many it has and the shares its drawn numbers win.</summary>
        private IEnumerable<(T2Order Order, long First, long Count, long Lucky)> Signs(string fundAccount, long start, long end, string code)
        {
            var account = Account(fundAccount);
            foreach (var issue in issues.Where(i => Match(code, i.Code.Code)))
            {
                long next = FirstSignNumber;
                foreach (var order in accounts.Values.SelectMany(a => a.Orders).Where(o => o.Code == issue.Code.Code && o.Status != '6').OrderBy(o => o.No).ToList())
                {
                    long count = order.Amount / issue.Unit, first = next;
                    next += count;
                    if (!account.Orders.Contains(order) || !Between(order.Date, start, end)) continue;
                    long drawn = Enumerable.Range(0, (int)count).Count(n => (first + n) % 10 == issue.Drawn - '0');
                    yield return (order, first, count, drawn * issue.Unit);
                }
            }
        }
    }
}
