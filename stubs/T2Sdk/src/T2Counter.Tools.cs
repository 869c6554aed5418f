// Stand-in for the trading counter (see T2Counter.cs): the functions that 018's instrument tools send
// beside their orders, and what the counter keeps for them in the data file's [tools] section: the ETF
// list and each ETF's components (the ETF arbitrage and ETF trend tools), which its creations and
// redemptions are dealt from (T2Counter.PTrade.cs), the credit maximum buy (the
// quick order, fast trade, swerve, time momentum and grab tools), the abnormal-behaviour risk triggers,
// the day's strategy signals, the day-trade strategy's risk setting, the algo pages' addresses (the KPA
// and TCA pages), the account's net value (PTradeApi's net value analysis) and the algo bar's strategy
// list (PTradeApi). Fields are read and answered under the names each API sends and reads them by.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace T2Sdk
{
    /// <summary>An ETF the counter lists: its traded code, its creation code, the shares of a basket, the basket's
    /// cash and the most of it that cash may replace, its status, and the components of a basket.</summary>
    public sealed class T2Etf
    {
        public string FundCode, StockCode;
        public long ReportUnit;
        public double CashBalance, MaxCashRatio;
        /// <summary>'0' open to creations and redemptions, '1' on their ban list.</summary>
        public char Status = '0';
        public readonly List<T2EtfComponent> Components = new List<T2EtfComponent>();
    }

    /// <summary>A stock of an ETF's basket: its amount, replace flag, replace ratio and the cash that replaces it.</summary>
    public sealed class T2EtfComponent
    {
        public string Code;
        public long Amount;
        public char ReplaceFlag;
        public double ReplaceRatio, ReplaceBalance;
    }

    public sealed partial class T2Counter
    {
        /// <summary>The data file's section of what the counter keeps for the instrument tools.</summary>
        private const string ToolSection = "tools";

        private readonly List<T2Etf> etfs = new List<T2Etf>();

        /// <summary>The day's strategy signals, each its line's number and parts: provider id, provider name, strategy code, code, side, price, time.</summary>
        private readonly List<string[]> signals = new List<string[]>();

        /// <summary>The risk triggers of each account, each its line's parts: date, time, code, index id, index type, group,
        /// the parameters and their trigger values in turn, and the description.</summary>
        private readonly List<KeyValuePair<string, string[]>> riskTriggers = new List<KeyValuePair<string, string[]>>();

        /// <summary>The algo pages' home addresses: Shanghai's, then Shenzhen's.</summary>
        private string[] algoPages = { "", "" };

        /// <summary>Each account's day-trade strategy risk setting: enabled flag, formula type, threshold and remark.</summary>
        private readonly Dictionary<string, (char Flag, char Type, double Threshold, string Remark)> dayTradeRisks = new Dictionary<string, (char, char, double, string)>();

        /// <summary>Each account's assets (funds and holdings at their last prices) as the counter opened the day.</summary>
        private readonly Dictionary<string, double> openingAssets = new Dictionary<string, double>();

        /// <summary>A line of [tools]: "etf.&lt;fund code&gt; = creation code, report unit, cash balance, max cash ratio[, status]",
        /// "component.&lt;fund code&gt; = code amount replace-flag replace-ratio [replace balance]; …", "signal.&lt;no&gt; = provider id,
        /// provider name, strategy code, code, side, price, time", "risk.&lt;fund account&gt; = date, time, code, index id,
        /// index type, group, parameter, trigger value[, …], description" or "algo_pages = Shanghai address, Shenzhen address".</summary>
        private void Keep(string key, string value)
        {
            var parts = value.Split(',').Select(p => p.Trim()).ToArray();
            if (key.StartsWith("etf."))
            {
                etfs.Add(new T2Etf { FundCode = key.Substring(4), StockCode = parts[0], ReportUnit = Integer(parts[1]), CashBalance = Number(parts[2]), MaxCashRatio = Number(parts[3]),
                    Status = parts.Length > 4 ? parts[4][0] : '0' });
            }
            else if (key.StartsWith("component."))
            {
                Etf(key.Substring(10)).Components.AddRange(value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.Trim().Split(' ')).Select(c => new T2EtfComponent
                {
                    Code = c[0], Amount = Integer(c[1]), ReplaceFlag = c[2][0], ReplaceRatio = Number(c[3]), ReplaceBalance = c.Length > 4 ? Number(c[4]) : 0
                }));
            }
            else if (key.StartsWith("signal.")) signals.Add(new[] { key.Substring(7) }.Concat(parts).ToArray());
            else if (key.StartsWith("risk.")) riskTriggers.Add(new KeyValuePair<string, string[]>(key.Substring(5), parts));
            else if (key == "algo_pages") algoPages = parts;
        }

        /// <summary>The ETF of a fund or creation code; another is refused.</summary>
        private T2Etf Etf(string code) => etfs.FirstOrDefault(e => e.FundCode == code || e.StockCode == code) ?? throw new T2Refusal(ErrorNoCode, $"No ETF {code}.");

        /// <summary>
        /// An ETF creation ('1') or redemption ('2'), dealt at once as the exchange confirms it: a deal of the order at the ETF's
        /// last price, pushed and listed as the others are. Each component moves as many of its shares as the baskets (report units)
        /// of the amount hold: a creation takes what the account may sell of them, the rest replaced by cash at the component's last
        /// price and replace ratio, with the baskets' cash component, and gives the ETF shares; a redemption takes the ETF shares and
        /// gives the components and the cash component. A creation whose cash is more than the enable balance is refused.
        /// </summary>
        private T2Order CreateOrRedeem(T2Account account, string code, char bs, long amount, string prop)
        {
            var etf = Etf(code);
            double baskets = (double)amount / etf.ReportUnit, cash = etf.CashBalance * baskets;
            var shares = new Dictionary<string, long>();
            foreach (var c in etf.Components)
            {
                long basket = (long)(c.Amount * baskets);
                shares[c.Code] = bs == '1' ? Math.Min(basket, Sellable(account, c.Code)) : basket;
                cash += (basket - shares[c.Code]) * LastPrice(c.Code) * (1 + c.ReplaceRatio);
            }
            if (bs == '1' && cash > EnableBalance(account)) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The creation's cash is more than the enable balance.");
            var order = Reported(account, code, bs, amount, prop, "ETF");
            foreach (var moved in shares)
            {
                var held = Holding(account, moved.Key, moved.Key, Code(moved.Key).ExchangeType);
                if (bs == '2' && moved.Value > 0) held.CostPrice = (held.CostPrice * held.Amount + LastPrice(moved.Key) * moved.Value) / (held.Amount + moved.Value);
                held.Amount += bs == '1' ? -moved.Value : moved.Value;
            }
            // Fill moves the ETF shares at its last price, which the basket paid instead of the funds.
            account.Balance += (bs == '1' ? 1 : -1) * (amount * LastPrice(code) - cash);
            Fill(account, order, LastPrice(code));
            return order;
        }

        private void AddToolFunctions()
        {
            foreach (var account in accounts.Values) openingAssets[account.FundAccount] = account.Balance + account.MarketValue(this);
            // The ETF list (333011, UFTApi, its fields under the lookup's names; 362808, PTradeApi, paged while p_flag is '1'),
            // of the subscribe code asked when one is, each ETF of its fund code's exchange type.
            functions[333011] = r => Page(etfs.Where(e => Match(r.Str(F(30096)), e.StockCode)), r, F(3536), F(6116), (e, position) => new T2Row
            {
                { F(1002), Code(e.FundCode).ExchangeType }, { F(30040), '0' }, { F(1712), e.StockCode }, { F(30124), e.FundCode }, { F(30152), e.FundCode }, { F(30096), e.StockCode },
                { F(30180), "" }, { F(9190), e.ReportUnit }, { F(30208), e.CashBalance }, { F(30236), e.MaxCashRatio }, { F(30268), e.Status }, { F(30284), (double)e.Components.Count },
                { F(30326), Today }, { F(3536), position }
            });
            functions[362808] = r =>
            {
                Account(r.Str("fund_account"));
                return Page(etfs.Where(e => Match(r.Str("subscribe_code"), e.StockCode)), r, "position_str", "request_num", (e, position) => new T2Row
                {
                    { "market_no", Code(e.FundCode).ExchangeType }, { "etf_code_type", '0' }, { "stock_code", e.StockCode }, { "fund_code", e.FundCode }, { "capital_code", e.FundCode },
                    { "subscribe_code", e.StockCode }, { "subscription_code", "" }, { "report_unit", e.ReportUnit }, { "max_cash_amt", e.CashBalance }, { "max_cash", e.MaxCashRatio },
                    { "status", e.Status }, { "OShortRate", (double)e.Components.Count }, { "trading_day", Today }, { "position_str", position }, { "pd_secu_flag", '0' }
                }, "p_flag");
            };
            // An ETF's components (330401, UFTApi, its fields under their numbers; 362809, PTradeApi, paged while p_flag is
            // '1'), each of its code's exchange type; an ETF the counter does not list is refused.
            functions[330401] = r => Page(Etf(r.Str("1712")).Components, r, "3536", "1012", (c, position) => new T2Row
            {
                { "30588", c.Code }, { "30620", Code(c.Code).Name }, { "30652", c.ReplaceFlag }, { "30680", c.ReplaceRatio }, { "30710", c.ReplaceBalance }, { "30744", c.Amount },
                { "30780", Code(c.Code).ExchangeType }, { "3536", position }
            });
            functions[362809] = r =>
            {
                Account(r.Str("fund_account"));
                return Page(Etf(r.Str("stock_code")).Components, r, "position_str", "request_num", (c, position) => new T2Row
                {
                    { "component_code", c.Code }, { "component_name", Code(c.Code).Name }, { "replace_flag", c.ReplaceFlag }, { "replace_ratio", c.ReplaceRatio },
                    { "replace_balance", c.ReplaceBalance }, { "component_amount", c.Amount }, { "component_market", Code(c.Code).ExchangeType }, { "position_str", position }
                }, "p_flag");
            };
            // UFTApi's credit maximum buy (335001): a financing buy ('6') takes the lots of 100 that the quota left buys at the
            // price, another buy those the enable balance buys; a short sell ('7') the shares the counter still lends of a target
            // stock (T2Counter.MarginQueries.cs), another sell the holding's enable amount. A code the data file does not list is refused;
            // a new issue's ([newshares]) is taken as 335000 takes it, and its buy answered as the cash account's (333001).
            functions[335001] = r =>
            {
                var account = Account(r.Str("fund_account"));
                var code = Listed(r.Str("stock_code"), r.Str("exchange_type"), IssueOf(r.Str("stock_code")) != null ? NewShareSection : "codes");
                double price = r.Number("entrust_price"), money = r.Char("entrust_type") == '6' ? account.Quota - account.Debt : EnableBalance(account);
                long amount = r.Char("entrust_bs") == '2' ? (r.Char("entrust_type") == '7' ? CreditList(account, "target").Where(t => t.Code == code.Code).Sum(t => Lendable(account, t.Code, t.Values[2]))
                    : Sellable(account, code.Code))
                    : Lots(money, price);
                return new[] { new T2Row { { "enable_amount", amount }, { "enable_buy_amount", amount } } };
            };
            // The abnormal-behaviour risk triggers (362644, those kept for the account; 362645, the history, those dated within
            // the dates asked), paged while userinfo is '1'.
            functions[362644] = r => RiskTriggers(r, false);
            functions[362645] = r => RiskTriggers(r, true);
            // The strategy signals (3100000, which names no account): the day's signals under the creation date asked, none
            // under another date.
            functions[3100000] = r => Page(signals.Where(s => r.Int("create_date") == Today), r, "position_str", "request_num", (s, position) => new T2Row
            {
                { "create_date", Today }, { "signal_provider_id", Integer(s[1]) }, { "signal_provider_name", s[2] }, { "signal_no", s[0] }, { "strategy_code", s[3] },
                { "exchange_type", Code(s[4]).ExchangeType }, { "stock_code", s[4] }, { "entrust_bs", s[5][0] }, { "entrust_oc", '0' }, { "entrust_price", Number(s[6]) },
                { "create_time", Integer(s[7]) }, { "expire_time", 150000 }, { "remark", "" }, { "position_str", position }
            });
            // The day-trade strategy's risk setting (362527 the query, off until set; 362526 the setting, refused when it
            // turns the control on at no threshold).
            functions[362527] = r =>
            {
                dayTradeRisks.TryGetValue(Account(r.Str("fund_account")).FundAccount, out var risk);
                return new[] { new T2Row { { "risk_enable_flag", risk.Flag == '\0' ? '0' : risk.Flag }, { "ptformula_type", risk.Type == '\0' ? '0' : risk.Type },
                    { "threshold_value", risk.Threshold }, { "remark", risk.Remark ?? "" } } };
            };
            functions[362526] = r =>
            {
                var account = Account(r.Str("fund_account"));
                if (r.Char("risk_enable_flag") == '1' && r.Number("threshold_value") <= 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The risk threshold must be positive.");
                dayTradeRisks[account.FundAccount] = (r.Char("risk_enable_flag"), r.Char("ptformula_type"), r.Number("threshold_value"), r.Str("remark"));
                return new T2Row[0];
            };
            // The algo pages' addresses (362554, the KPA and TCA pages, the account under "1032").
            functions[362554] = r => new[] { new T2Row { { "43510", algoPages[0] }, { "44082", algoPages[1] }, { "1032", Account(r.Str("1032")).FundAccount } } };
            // PTradeApi's net value analysis (362610: the counter values the account at once, so no run is awaited, serial
            // number 0; refused for a begin date after the end date) and its result (362612): today's row, when the dates
            // take it in, from the assets the day opened with to those now (the counter keeps no transfer history: in and
            // out 0), the day's ratio the net value.
            functions[362610] = r =>
            {
                Account(r.Str("fund_account"));
                if (r.Int("begin_date") > r.Int("end_date")) throw new T2Refusal(ErrorNoOrder, "The begin date is after the end date.");
                return new[] { new T2Row { { "serial_no", 0 } } };
            };
            functions[362612] = r =>
            {
                var account = Account(r.Str("fund_account"));
                openingAssets.TryGetValue(account.FundAccount, out var opening);
                double now = account.Balance + account.MarketValue(this);
                return Between(Today, r.Int("begin_date"), r.Int("end_date"))
                    ? new[] { new T2Row { { "fund_account", account.FundAccount }, { "init_date", Today }, { "begin_total_asset", opening }, { "end_total_asset", now },
                        { "in_balance", 0d }, { "out_balance", 0d }, { "net_value", opening > 0 ? now / opening : 1 } } }
                    : new T2Row[0];
            };
            // PTradeApi's H5 strategy list (5180903, the algo bar's strategies as it starts): the strategies offered, in one
            // list, each with its strategy class.
            functions[5180903] = r =>
            {
                Account(r.Str("fund_account"));
                var list = strategies.Select(s => new T2Row { { "strategy_id", s.No }, { "strategy_name", s.Name }, { "algo_tca_strategy_class", s.Class }, { "extend_info", "" } }).ToList();
                return new[] { new T2Row { { "strategy_list_by_algo_scene", T2StandInServer.Pack(list) } } };
            };
        }

        private static long Integer(string text) => long.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);

        /// <summary>The risk triggers kept for the account of a request (the history: those dated within its dates).</summary>
        private IEnumerable<T2Row> RiskTriggers(T2Request r, bool history)
        {
            var account = Account(r.Str("fundacct"));
            return Page(riskTriggers.Where(t => t.Key == account.FundAccount && (!history || Between(Integer(t.Value[0]), r.Int("start_date"), r.Int("end_date"))))
                .Select(t => t.Value), r, "start_pos", "inst_num", (t, position) =>
                {
                    var row = new T2Row
                    {
                        { "init_date", Integer(t[0]) }, { "occur_time", Integer(t[1]) }, { "fundacct", account.FundAccount }, { "asset_prop", account.AssetProp }, { "stock_code", t[2] },
                        { "exchange_type", Code(t[2]).ExchangeType }, { "risk_index_id", t[3] }, { "risk_index_type", t[4][0] }, { "risk_index_detail_id", t[3] },
                        { "groupno", Integer(t[5]) }, { "risk_index_description", t[t.Length - 1] }, { "start_pos", position }
                    };
                    // Every row carries the four parameters (those the line gives none of at 0), as the rows of an answer share their fields.
                    for (int i = 0; i < 4; i++)
                    {
                        char p = (char)('a' + i);
                        bool given = 7 + 2 * i < t.Length - 1;
                        row.Add($"risk_parameter_{p}", given ? Number(t[6 + 2 * i]) : 0);
                        row.Add($"paramter_{p}_trigger", given ? Number(t[7 + 2 * i]) : 0);
                    }
                    return row;
                }, "userinfo");
        }
    }
}
