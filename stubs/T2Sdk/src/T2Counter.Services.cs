// Stand-in for the trading counter (see T2Counter.cs): the functions of the services beside the
// order panels, under the plain names their APIs write: the OTC fund subscription, purchase, redemption,
// conversions, order history, client query and financial agreements (OTCApi), the T+0 schemes (063, sent as PTradeApi
// sends them, their orders and fills pushed) and the borrowing intention order and its query (IntentionApi).
using System;
using System.Collections.Generic;
using System.Linq;

namespace T2Sdk
{
    public sealed partial class T2Counter
    {
        /// <summary>The counter's one financial-agreement template, which every agreement is signed against.</summary>
        private const string AgreementTemplate = "1";
        /// <summary>The signed financial agreements: the fund account, template, type, fund company (TA) and product of each, and its date.</summary>
        private readonly List<(string FundAccount, string Model, char Type, string Ta, string Prod, int Date)> agreements = new List<(string, string, char, string, string, int)>();

        private void AddServiceFunctions()
        {
            // OTCApi.QueryClientAll (OTCFundService.OpenAcct): the client of the account; the data
            // file's clients are persons (organ_prop '0').
            functions[14001] = r =>
            {
                var account = Account(r.Str("fund_account"));
                return new[] { new T2Row { { "client_id", account.ClientId }, { "client_name", account.ClientName }, { "organ_prop", '0' }, { "corp_risk_level", 1L } } };
            };
            // OTCApi.QueryExteilgTemplate, QueryExteilgAgreement and SignExtAssetAgreement
            // (OTCFundService.SignAgreement, before a subscription): the template, the account's
            // agreements of a template, type, fund company and product, and a signature.
            functions[362956] = r => new[] { new T2Row { { "agree_model_no", AgreementTemplate }, { "acct_exch_type", "" } } };
            functions[362957] = r => Page(agreements.Where(a => a.FundAccount == Account(r.Str("FUND_ACCOUNT")).FundAccount && Match(r.Str("AGREE_MODEL_NO"), a.Model)
                && Match(r.Str("AGREE_TYPE"), a.Type.ToString()) && Match(r.Str("PRODTA_NO"), a.Ta) && Match(r.Str("PROD_CODE"), a.Prod)), r, "POSITION_STR", "QUERY_REQUEST_NUM", (a, position) => new T2Row
            {
                { "AGREE_MODEL_NO", a.Model }, { "AGREE_TYPE", a.Type }, { "PRODTA_NO", a.Ta }, { "PROD_CODE", a.Prod }, { "SIGN_DATE", a.Date }, { "POSITION_STR", position }
            });
            functions[14102] = r =>
            {
                if (r.Str("agree_model_no") != AgreementTemplate) throw new T2Refusal(ErrorNoOrder, "No such agreement template.");
                agreements.Add((Account(r.Str("fund_account")).FundAccount, AgreementTemplate, r.Char("agree_type"), r.Str("prodta_no"), r.Str("prod_code"), Today));
                return new[] { new T2Row { { "serial_no", NextNo() } } };
            };
            // OTCApi.SecumSubcribe (the OTC order panel's subscription): the amount leaves the funds
            // and buys shares of the product at 1.00 each, which the share query (QuerySecumShare) lists;
            // a product of no fund company of [otc] is refused.
            functions[362939] = r =>
            {
                var order = OTCBuy(r, "entrust_balance", 44022);
                return new[] { new T2Row { { "init_date", Today }, { "serial_no", order.No }, { "allot_no", order.No.ToString() } } };
            };
            // OTCApi.SecumRedeem (the OTC order panel's redemption): shares of the product held
            // leave at 1.00 each and the funds grow; none of no amount, nor more than is held.
            functions[362941] = r =>
            {
                var order = Redeem(Account(r.Str("fund_account")), r.Str("prodta_no"), r.Str("prod_code"), r.Number("amount"));
                return new[] { new T2Row { { "init_date", Today }, { "serial_no", order.No }, { "allot_no", order.No.ToString() } } };
            };
            // OTCApi.SecumApply (the OTC order panel's purchase, the mode it opens in): a money purchase as the
            // subscription is (its balance sent under amount), under the purchase's flag; its number read as allotno.
            functions[362940] = r =>
            {
                var order = OTCBuy(r, "amount", 44122);
                return new[] { new T2Row { { "init_date", Today }, { "serial_no", order.No }, { "allotno", order.No.ToString() } } };
            };
            // OTCApi.SecumExchange (the order panel's conversion) and SecumSuperTransfer (its super conversion):
            // shares held of a fund become as many shares of another fund of its company (362959's relations),
            // or of a fund of another company (362953's).
            functions[362943] = r =>
            {
                var into = OTCProducts(r.Str("prodta_no"), r.Str("switch_prod_code")).FirstOrDefault(c => c.Code == r.Str("switch_prod_code") && c.Code != r.Str("prod_code"));
                var order = Switch(Account(r.Str("fund_account")), r.Str("prodta_no"), r.Str("prod_code"), into, r.Number("trans_amount"), 44124);
                return new[] { new T2Row { { "init_date", Today }, { "serial_no", order.No }, { "allot_no", order.No.ToString() } } };
            };
            functions[362954] = r =>
            {
                var into = OTCProducts(r.Str("switch_prodta_no"), r.Str("switch_prod_code")).FirstOrDefault(c => c.Code == r.Str("switch_prod_code") && c.ExchangeType != r.Str("prodta_no"));
                var order = Switch(Account(r.Str("fund_account")), r.Str("prodta_no"), r.Str("prod_code"), into, r.Int("entrust_amount"), 44324);
                return new[] { new T2Row { { "init_date", Today }, { "serial_no", order.No }, { "allot_no", order.No.ToString() } } };
            };
            // OTCApi.QuerySecumHisEntrust (022's OTC order history): the account's OTC orders of the
            // dates asked, each under the business flag of its kind (OTCBusinessNames; source '9').
            functions[362950] = r => Page(OTCOrders(r),
                r, "position_str", "query_request_num", (o, position) => new T2Row
            {
                { "prodta_no", o.Order.ExchangeType }, { "allotno", o.Order.No.ToString() }, { "prod_code", o.Order.Code }, { "prod_name", o.Order.Code }, { "entrust_date", o.Order.Date },
                { "entrust_balance", o.Order.Bs == '1' ? o.Order.Price : 0d }, { "entrust_amount", o.Order.Bs == '1' ? 0L : o.Order.Amount }, { "entrust_price", 1d },
                { "entrust_no", o.Order.No }, { "business_name", OTCBusinessNames[o.Flag] }, { "business_flag", o.Flag }, { "switch_prod_code", o.SwitchCode },
                { "prod_entrustsrc_type", '9' }, { "position_str", position }
            });
            // OTCApi.QuerySecumShare (OTCFundService's shares, the share query): each product held, with the
            // dividend way set for it (362945, or an executed direct order; none before).
            functions[362948] = r => Page(Account(r.Str("fund_account")).Shares.Values.Where(h => Match(r.Str("prod_code"), h.Code)), r, "position_str", "query_request_num", (h, position) => new T2Row
            {
                { "prodta_no", h.ExchangeType }, { "prod_code", h.Code }, { "prod_name", Code(h.Code).Name }, { "current_amount", h.Amount }, { "enable_amount", h.Amount },
                { "cost_price", h.CostPrice }, { "market_value", (double)h.Amount }, { "dividend_way", DividendWay(r.Str("fund_account"), h.Code) }, { "position_str", position }
            });
            // PTradeApi.StrategySchemeEntrust (063's scheme dialog): a T+0 scheme numbered, with a
            // running detail ('1') for each stock of its list, answered in a list of the same kind.
            // The counter's strategy stands in by placing each detail's first leg at once, an order
            // of the account for the reported amount at the code's last price (a buy-first detail
            // buys, a sell-first one sells), each order and fill pushed on the scheme topics; it
            // trades nothing back. A scheme with a stock of no amount, or of a code the counter does
            // not list, is refused whole; one whose sells of a code exceed what the account may sell
            // of it or whose buys together exceed its funds is kept failed to start ('4', its details
            // too), with no orders. A kept one is pushed on the status topic.
            functions[362504] = r =>
            {
                var account = Account(r.Str("fund_account"));
                var scheme = new T2Scheme { No = NextNo().ToString(), Name = r.Str("scheme_name"), StrategyNo = (int)r.Int("strategy_no"), Date = Today, ValidDate = (int)r.Int("valid_date"), TotalQuota = r.Number("total_quota") };
                foreach (var stock in r.Rows("scheme_stock_list"))
                {
                    scheme.Details.Add(new T2Order { No = NextNo(), Code = stock.Str("scheme_code"), ExchangeType = stock.Str("exchange_type"), Amount = stock.Int("report_amount"), Bs = stock.Char("entrust_bs"), Status = '1', Date = Today });
                }
                if (scheme.Details.Any(d => d.Amount <= 0)) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The report amount of each stock must be positive.");
                foreach (var detail in scheme.Details) Listed(detail.Code, detail.ExchangeType, "");
                account.Schemes.Add(scheme);
                TakeUp(account, scheme);
                var result = scheme.Details.Select(d => new T2Row { { "scheme_code", d.Code }, { "exchange_type", d.ExchangeType }, { "scheme_detail_no", d.No.ToString() }, { "scheme_detail_status", d.Status } }).ToList();
                return new[] { new T2Row { { "scheme_no", scheme.No }, { "scheme_status", scheme.Status }, { "scheme_stock_result", result.Count > 0 ? T2StandInServer.Pack(result) : new byte[0] } } };
            };
            // PTradeApi.QueryStrategySchemeInfo and QueryStrategySchemeDetail (T0TradeService): the
            // account's schemes of a strategy, with their strategy's name, plan, what each traded (its net buy, and the shares
            // reported and dealt of its details) and their details, each with the shares it dealt, the account's holding of its
            // stock (and what of it may be sold) and the shares it has still to deal.
            functions[362502] = r => Page(Account(r.Str("fund_account")).Schemes.Where(s => r.Int("strategy_no") == 0 || s.StrategyNo == r.Int("strategy_no")), r, "position_str", "request_num", (s, position) =>
            {
                var traded = Traded(s, null);
                return new T2Row
                {
                    { "init_date", s.Date }, { "scheme_no", s.No }, { "scheme_name", s.Name }, { "scheme_status", s.Status }, { "strategy_no", s.StrategyNo }, { "strategy_name", Strategy(s.StrategyNo)?.Name ?? "" },
                    { "buy_balance", traded.BuyBalance },
                    { "sell_balance", traded.SellBalance }, { "today_income", traded.Income }, { "valid_date", s.ValidDate }, { "total_quota", s.TotalQuota },
                    { "net_buy_shock", traded.BuyBalance - traded.SellBalance }, { "report_amount", (double)s.Details.Sum(d => d.Amount) }, { "deal_amount", (double)(traded.Bought + traded.Sold) },
                    { "position_str", position }
                };
            });
            functions[362503] = r => Page(Details(r.Str("fund_account"), r.Str("scheme_no")), r, "position_str", "request_num", (p, position) =>
            {
                var traded = Traded(p.Key, p.Value.Code);
                var account = Account(r.Str("fund_account"));
                return new T2Row
                {
                    { "init_date", p.Value.Date }, { "scheme_no", p.Key.No }, { "strategy_no", p.Key.StrategyNo }, { "exchange_type", p.Value.ExchangeType }, { "scheme_code", p.Value.Code },
                    { "current_amount", account.Holdings.TryGetValue(p.Value.Code, out var held) ? held.Amount : 0 }, { "enable_amount", Sellable(account, p.Value.Code) },
                    { "leave_amount", p.Value.Amount - traded.Bought - traded.Sold },
                    { "scheme_detail_no", p.Value.No.ToString() }, { "scheme_detail_status", p.Value.Status }, { "report_amount", p.Value.Amount }, { "buy_amount", traded.Bought },
                    { "buy_balance", traded.BuyBalance }, { "sell_amount", traded.Sold }, { "sell_balance", traded.SellBalance }, { "income_balance", traded.Income }, { "today_fare", 0d },
                    { "entrust_bs", p.Value.Bs }, { "business_amount", (double)(traded.Bought + traded.Sold) }, { "position_str", position }
                };
            });
            // PTradeApi.QueryDayTradeStrategyHisFloatIncome and QueryDayTradeStrategyFloatIncome
            // (T0TradeService's history screen, 018's income statistics of a detail): each scheme, and
            // each of its details (the one asked), with its strategy's name and what it traded, on the scheme's date
            // when that lies between the dates asked.
            functions[362540] = r => Page(Account(r.Str("FundAccount")).Schemes.Where(s => Match(r.Str("SchemeNo"), s.No) && Between(s.Date, r.Int("BeginDate"), r.Int("EndDate"))),
                r, "PositionStr", "QueryRequestNum", (s, position) =>
                {
                    var traded = Traded(s, null);
                    return new T2Row
                    {
                        { "FundAccount", r.Str("FundAccount") }, { "InitDate", s.Date }, { "SchemeNo", s.No }, { "SchemeName", s.Name }, { "SchemeStatus", s.Status }, { "StrategyName", Strategy(s.StrategyNo)?.Name ?? "" },
                        { "BuyBalance", traded.BuyBalance },
                        { "SellBalance", traded.SellBalance }, { "TodayIncome", traded.Income }, { "TodayFare", 0d }, { "ReportAmount", (double)s.Details.Sum(d => d.Amount) },
                        { "DealAmount", (double)(traded.Bought + traded.Sold) }, { "PositionStr", position }
                    };
                });
            functions[362525] = r => Page(Details(r.Str("fund_account"), r.Str("scheme_no")).Where(p => Match(r.Str("scheme_code"), p.Value.Code) && Match(r.Str("scheme_detail_no"), p.Value.No.ToString()) && Between(p.Value.Date, r.Int("begin_date"), r.Int("end_date"))),
                r, "position_str", "query_request_num", (p, position) =>
                {
                    var traded = Traded(p.Key, p.Value.Code);
                    return new T2Row
                    {
                        { "fund_account", r.Str("fund_account") }, { "init_date", p.Value.Date }, { "strategy_no", p.Key.StrategyNo }, { "scheme_no", p.Key.No },
                        { "scheme_detail_no", p.Value.No.ToString() }, { "scheme_code", p.Value.Code }, { "exchange_type", p.Value.ExchangeType }, { "scheme_detail_status", p.Value.Status },
                        { "report_amount", p.Value.Amount }, { "buy_amount", traded.Bought }, { "buy_balance", traded.BuyBalance }, { "sell_amount", traded.Sold },
                        { "sell_balance", traded.SellBalance }, { "income_balance", traded.Income }, { "today_income", traded.Income }, { "today_fare", 0d }, { "position_str", position }
                    };
                });
            // PTradeApi.QueryStrategySchemeEntrust and QueryStrategySchemeDeal (T0TradeService, when
            // a scheme is selected): the orders that its strategy placed for its details, and their fills.
            functions[362542] = r => Page(SchemeOrders(r.Str("FundAccount"), r.Str("SchemeNo"), r.Int("StrategyNo")), r, "PositionStr", "QueryRequestNum", (p, position) => new T2Row
            {
                { "InitDate", p.Value.Date }, { "SchemeNo", p.Key.No }, { "SchemeDetailNo", p.Key.Details[p.Key.Orders.IndexOf(p.Value)].No.ToString() }, { "StrategyNo", p.Key.StrategyNo },
                { "StockCode", p.Value.Code }, { "ExchangeType", p.Value.ExchangeType }, { "entrust_no", p.Value.No.ToString() }, { "PositionStr", position }
            });
            functions[362543] = r =>
            {
                var account = Account(r.Str("fund_account"));
                var orders = SchemeOrders(account.FundAccount, r.Str("pt_scheme_no"), r.Int("pt_strategy_no")).ToList();
                return Page(account.Deals.SelectMany(d => orders.Where(p => p.Value == d.Order).Select(p => new KeyValuePair<T2Scheme, T2Deal>(p.Key, d))),
                    r, "position_str", "query_request_num", (p, position) => new T2Row
                    {
                        { "init_date", p.Value.Order.Date }, { "pt_scheme_no", p.Key.No }, { "pt_scheme_detail_no", p.Key.Details[p.Key.Orders.IndexOf(p.Value.Order)].No.ToString() },
                        { "pt_strategy_no", p.Key.StrategyNo }, { "business_id", p.Value.SerialNo.ToString() }, { "stock_code", p.Value.Order.Code }, { "exchange_type", p.Value.Order.ExchangeType },
                        { "entrust_no", p.Value.Order.No.ToString() }, { "position_str", position }
                    });
            };
            // IntentionApi.IntentionEntrust (008's borrowing order panel): an intention to borrow or
            // lend a stock (its order side, 401 or 402), kept reported in the account's book with its rate and
            // term; none of no amount, nor of a code the channel does not lend (T2Counter.BorrowSecu.cs),
            // nor a lend above what the code summary gives the account to lend.
            // One at a standard term and rate of its code deals at once with the channel.
            functions[363100] = r =>
            {
                var account = Account(r.Str("fund_account"));
                if (!intentionRates.ContainsKey(r.Str("code"))) throw new T2Refusal(ErrorNoCode, $"The channel lends no {r.Str("code")}.");
                char side = (char)('0' + r.Int("order_side") - 400);
                if (side == '2' && r.Int("entrust_amount") > IntentionEnable(account, r.Str("code")).Lend) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The lend is more than the account's lend enable amount.");
                var order = Reported(account, r.Str("code"), side, r.Int("entrust_amount"), r.Str("trade_type"), "intention");
                intentions[order.No] = (r.Int("entrust_term"), r.Number("entrust_rate"));
                if (intentionRates[order.Code].Contains(intentions[order.No])) IntentionDeal(account, order, r.Str("stock_account"));
                return new[] { new T2Row { { "order_id", order.No.ToString() } } };
            };
            // IntentionApi.IntentionWithdraw (the cancel of 008's intention order query, which names
            // the order as the original one; IntentionWithdrawAsync as order_id): a reported
            // intention order is cancelled and its number answers.
            functions[363101] = r => new[] { new T2Row { { "order_id", Withdraw(Account(r.Str("fund_account")), r.Int("original_order_id", "order_id"), "intention").No.ToString() } } };
            // IntentionApi.QueryIntentionEntrust (008's intention order query, once per holder
            // account) and IntentionEntrustQry (its fields under other names; the counter reads a
            // name in any case): the intention orders of the account and holder account (none of
            // no holder account), paged by the position string, under the names IntentionEntrustQry reads.
            functions[363115] = r => Page(Account(r.Str("fund_account")).Orders.Where(o => o.Business == "intention" && r.Str("stock_account", "stockaccount") == StockAccount(r.Str("fund_account"), o)
                && Match(r.Str("order_id", "orderid"), o.No.ToString()) && Match(r.Str("code"), o.Code)), r, "position_str", r.Str("request_num") != "" ? "request_num" : "query_request_num", (o, position) => new T2Row
            {
                { "STOCKACCOUNT", StockAccount(r.Str("fund_account"), o) }, { "ORDERID", o.No.ToString() }, { "ORDER_SIDE", (long)IntentionSide(o.Bs) }, { "ORDER_STATUS", o.Status },
                { "STOCK_CODE", o.Code }, { "STOCK_NAME", o.Name }, { "EXCHANGE_TYPE", o.ExchangeType }, { "ENTRUST_TERM", intentions[o.No].Term }, { "ENTRUST_RATE", intentions[o.No].Rate },
                { "ENTRUST_AMOUNT", o.Amount }, { "WITHDRAW_AMOUNT", o.WithdrawAmount }, { "BUSINESS_AMOUNT", o.BusinessAmount }, { "ENTRUST_DATE", o.Date }, { "START_DATE", o.Date },
                { "TRADE_TYPE", o.Prop }, { "POSITION_STR", position }
            });
        }

        /// <summary>The OTC fund orders (subscriptions and purchases '1' by money, in Price, redemptions and conversions '2' by shares),
        /// each with its fund account, business flag and the fund a conversion goes into.</summary>
        private readonly List<(string FundAccount, T2Order Order, int Flag, string SwitchCode)> otcOrders = new List<(string, T2Order, int, string)>();

        /// <summary>The name of each OTC order's business flag: of the two groups that the OTC API's reader labels (ResolveLabel), the
        /// money purchases take 44022 (a subscription) and 44122 (a purchase), the shares leaving 44024 (a redemption), 44124 (a
        /// conversion) and 44324 (a super conversion).</summary>
        private static readonly Dictionary<int, string> OTCBusinessNames = new Dictionary<int, string> { { 44022, "认购" }, { 44122, "申购" }, { 44024, "赎回" }, { 44124, "转换" }, { 44324, "超级转换" } };

        /// <summary>The OTC orders of the fund account a query names, made within its dates (begindate or initdate, enddate).</summary>
        private IEnumerable<(string FundAccount, T2Order Order, int Flag, string SwitchCode)> OTCOrders(T2Request r) =>
            otcOrders.Where(o => o.FundAccount == Account(r.Str("fund_account")).FundAccount && Between(o.Order.Date, r.Int("begindate", "initdate"), r.Int("enddate")));

        private T2Order OTCOrder(T2Account account, string prodtaNo, string prodCode, char bs, double amount, int flag, string switchCode = "")
        {
            var order = new T2Order { No = NextNo(), Code = prodCode, ExchangeType = prodtaNo, Bs = bs, Amount = (long)amount, Price = amount, Status = '8', Date = Today, Time = Now };
            otcOrders.Add((account.FundAccount, order, flag, switchCode));
            return order;
        }

        /// <summary>A subscription (or, under its flag, a purchase) of a product: the amount leaves the funds and buys shares of it
        /// at 1.00 each; none of no amount, nor of more than the enable balance.</summary>
        private T2Order Subscribe(T2Account account, string prodtaNo, string prodCode, double amount, int flag = 44022)
        {
            if (amount <= 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The subscription amount must be positive.");
            if (amount > EnableBalance(account)) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The subscription amount exceeds the enable balance.");
            account.Balance -= amount;
            SharesOf(account, prodtaNo, prodCode).Amount += (long)amount;
            return OTCOrder(account, prodtaNo, prodCode, '1', amount, flag);
        }

        /// <summary>The OTC order panel's money order (362939's subscription, 362940's purchase) of a fund of [otc], its balance
        /// under the field named, under its flag; a product of no fund company of [otc] is refused.</summary>
        private T2Order OTCBuy(T2Request r, string balance, int flag)
        {
            if (!OTCProducts(r.Str("prodta_no"), r.Str("prod_code")).Any()) throw new T2Refusal(ErrorNoCode, $"No OTC fund {r.Str("prod_code")} of company {r.Str("prodta_no")}.");
            return Subscribe(Account(r.Str("fund_account")), r.Str("prodta_no"), r.Str("prod_code"), r.Number(balance), flag);
        }

        /// <summary>The account's shares of a product, kept from the first that it takes.</summary>
        private static T2Holding SharesOf(T2Account account, string prodtaNo, string prodCode) =>
            account.Shares.TryGetValue(prodCode, out var share) ? share : account.Shares[prodCode] = new T2Holding { Code = prodCode, ExchangeType = prodtaNo, CostPrice = 1 };

        /// <summary>A conversion of shares held into a fund (none when the relation names no fund) at 1.00 each, under its flag;
        /// none of no amount, nor more than is held.</summary>
        private T2Order Switch(T2Account account, string prodtaNo, string prodCode, T2Code into, double amount, int flag)
        {
            if (into == null || !OTCProducts(prodtaNo, prodCode).Any()) throw new T2Refusal(ErrorNoCode, $"No conversion of OTC fund {prodCode} of company {prodtaNo} into that fund.");
            if (amount <= 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The conversion amount must be positive.");
            if (!account.Shares.TryGetValue(prodCode, out var share) || share.Amount < amount) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The conversion exceeds the shares held.");
            share.Amount -= (long)amount;
            SharesOf(account, into.ExchangeType, into.Code).Amount += (long)amount;
            return OTCOrder(account, prodtaNo, prodCode, '2', amount, flag, into.Code);
        }

        /// <summary>A redemption of shares held: they leave at 1.00 each and the funds grow; none of no amount, nor more than is held.</summary>
        private T2Order Redeem(T2Account account, string prodtaNo, string prodCode, double amount)
        {
            if (amount <= 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The redemption amount must be positive.");
            if (!account.Shares.TryGetValue(prodCode, out var share) || share.Amount < amount) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The redemption exceeds the shares held.");
            share.Amount -= (long)amount;
            account.Balance += amount;
            return OTCOrder(account, prodtaNo, prodCode, '2', amount, 44024);
        }

        /// <summary>The term and rate of each intention order (363100), by its number.</summary>
        private readonly Dictionary<int, (long Term, double Rate)> intentions = new Dictionary<int, (long, double)>();

        /// <summary>The topics on which the counter pushes its T+0 schemes' orders, fills, status, details, holding, funds
        /// and trade-day income (server.registry names them under the same keys, the income under SchemeTradeDayIncomeTopic).</summary>
        public const string SchemeEntrustTopic = "scheme.entrust", SchemeDealTopic = "scheme.deal", SchemeStatusTopic = "scheme.status", SchemeDetailTopic = "scheme.detail",
            SchemeHoldTopic = "scheme.hold", SchemeFundTopic = "scheme.fund", SchemeIncomeTopic = "scheme.income";

        /// <summary>A push of the counter: its topic, the fields its subscribers filter by, and its packet (the server sends it).</summary>
        public event Action<string, IDictionary<string, string>, byte[]> Pushed;

        /// <summary>
        /// Starts a T+0 scheme (362504's new one, 362544's changed one that failed to start) or keeps it failed to start ('4'):
        /// its details not hidden take its status, and a started one's with a side (one 362544 adds has none) each place their
        /// first leg. The details that place one come first, as the orders follow them.
        /// </summary>
        private void TakeUp(T2Account account, T2Scheme scheme)
        {
            var legs = scheme.Details.Where(d => d.Status != 'h' && d.Bs != '\0').ToList();
            scheme.Details.RemoveAll(legs.Contains);
            scheme.Details.InsertRange(0, legs);
            scheme.Status = legs.Where(d => d.Bs == '2').GroupBy(d => d.Code).Any(g => g.Sum(d => d.Amount) > Sellable(account, g.Key))
                || OverBalance(account, legs.Where(d => d.Bs == '1').Select(d => (Code(d.Code), d.Amount, LastPrice(d.Code)))) ? '4' : '1';
            foreach (var detail in scheme.Details.Where(d => d.Status != 'h')) detail.Status = scheme.Status;
            if (scheme.Status == '1') foreach (var detail in legs) scheme.Orders.Add(Entrust(account, detail.ExchangeType, detail.Code, detail.Bs, detail.Amount, LastPrice(detail.Code), "0"));
            // T0TradeService.HandleStrategySchemeStatusReturn: the scheme's status.
            PushStatus(account, scheme);
            foreach (var order in scheme.Orders) PushScheme(account, scheme, order);
        }

        /// <summary>
        /// Pushes a scheme's order, under the names the trade API reads it by (OnSchemeEntrustReturn: its hidden
        /// lookup's long ids), and each of its fills (OnSchemeDealReturn, plain names); then what the order changed,
        /// under the names T0TradeService reads: its detail, the detail's and the scheme's trade, and, for a fill,
        /// the scheme's income (valued at the fill's price).
        /// </summary>
        private void PushScheme(T2Account account, T2Scheme scheme, T2Order order)
        {
            var detail = scheme.Details[scheme.Orders.IndexOf(order)];
            string detailNo = detail.No.ToString();
            Push(SchemeEntrustTopic, account, new T2Row
            {
                { L(151246288659), scheme.No }, { L(151246438985), detailNo }, { L(151246728961), scheme.StrategyNo }, { L(151246296297), order.Date },
                { L(151246160963), account.FundAccount }, { L(151246133788), order.ExchangeType }, { L(151246744961), order.Code }, { L(151246844711), order.Name },
                { L(151246050649), order.Bs }, { L(151246078795), order.Amount }, { L(151246579866), order.Price }, { L(151246530182), order.Status },
                { L(151246260779), order.BusinessAmount }, { L(151246802938), order.BusinessPrice }, { L(151246163929), order.Time }, { "entrust_no", order.No.ToString() }
            });
            foreach (var deal in account.Deals.Where(d => d.Order == order)) Push(SchemeDealTopic, account, new T2Row
            {
                { "scheme_no", scheme.No }, { "scheme_details_no", detailNo }, { "strategy_no", scheme.StrategyNo }, { "init_date", order.Date }, { "fund_account", account.FundAccount },
                { "exchange_type", order.ExchangeType }, { "stock_code", order.Code }, { "stock_name", order.Name }, { "entrust_bs", order.Bs }, { "entrust_amount", order.Amount },
                { "entrust_price", order.Price }, { "entrust_status", order.Status }, { "business_amount", deal.Amount }, { "business_price", deal.Price },
                { "business_balance", deal.Amount * deal.Price }, { "business_id", deal.SerialNo.ToString() }, { "business_time", deal.Time }, { "real_type", '0' }, { "real_status", '0' },
                { "entrust_no", order.No.ToString() }
            });
            var fill = account.Deals.LastOrDefault(d => d.Order == order);
            var traded = Traded(scheme, order.Code, fill);
            var total = Traded(scheme, null, fill);
            PushDetail(account, scheme, detail);
            // T0TradeService.HandleStrategySchemeFundReturn: what the detail's stock bought and sold, and its income.
            Push(SchemeFundTopic, account, new T2Row
            {
                { "fund_account", account.FundAccount }, { "init_date", detail.Date }, { "scheme_no", scheme.No }, { "strategy_no", scheme.StrategyNo }, { "scheme_detail_no", detailNo },
                { "chipansl", traded.Sold }, { "chipanru", traded.Bought }, { "maichuzje", traded.SellBalance }, { "mairuzje", traded.BuyBalance }, { "jinrisy", traded.Income }, { "jinrify", 0d }
            });
            // T0TradeService.HandleStrategySchemeHoldReturn: the scheme's trade and income (the book keeps today's only, so the totals are today's).
            Push(SchemeHoldTopic, account, new T2Row
            {
                { "fund_account", account.FundAccount }, { "scheme_no", scheme.No }, { "strategy_no", scheme.StrategyNo }, { "jinrify", 0d }, { "jinrisy", total.Income },
                { "mairuzje", total.BuyBalance }, { "maichuzje", total.SellBalance }, { "leijimairu", total.BuyBalance }, { "leijimaichu", total.SellBalance }, { "leijishouyi", total.Income }
            });
            // T0TradeService.HandleStrategyTradeDayIncomeReturn (which reloads the schemes): the scheme's income changed with a fill.
            if (fill != null) Push(SchemeIncomeTopic, account, new T2Row { { "fund_account", account.FundAccount }, { "init_date", scheme.Date }, { "scheme_no", scheme.No }, { "strategy_no", scheme.StrategyNo } });
        }

        /// <summary>T0TradeService.HandleStrategySchemeDetailReturn: a detail's status, pushed on the detail topic.</summary>
        private void PushDetail(T2Account account, T2Scheme scheme, T2Order detail) => Push(SchemeDetailTopic, account, new T2Row
        {
            { "fund_account", account.FundAccount }, { "init_date", detail.Date }, { "scheme_no", scheme.No }, { "strategy_no", scheme.StrategyNo },
            { "scheme_detail_no", detail.No.ToString() }, { "scheme_detail_status", detail.Status }
        });

        /// <summary>Pushes one row on a topic, for the subscribers of the account's fund account.</summary>
        private void Push(string topic, T2Account account, T2Row row) => Pushed?.Invoke(topic, new Dictionary<string, string> { { "fund_account", account.FundAccount } }, T2StandInServer.Pack(new List<T2Row> { row }));

        /// <summary>The name under which the trade API reads a field of its hidden lookup's long ids (FieldNames.Get(long)), asked of that lookup at run time.</summary>
        private static string L(long n) => (string)Type.GetType("FieldNameTable.FieldNames, Bribebex.TradeApi", true).GetMethod("Get", new[] { typeof(long) }).Invoke(null, new object[] { n });

        /// <summary>The details of an account's schemes (those of one scheme when it is named), each with its scheme.</summary>
        private IEnumerable<KeyValuePair<T2Scheme, T2Order>> Details(string fundAccount, string schemeNo) =>
            Account(fundAccount).Schemes.Where(s => Match(schemeNo, s.No)).SelectMany(s => s.Details.Select(d => new KeyValuePair<T2Scheme, T2Order>(s, d)));

        /// <summary>The orders of an account's schemes (of one scheme and strategy when they are named), each with its scheme.</summary>
        private IEnumerable<KeyValuePair<T2Scheme, T2Order>> SchemeOrders(string fundAccount, string schemeNo, long strategyNo) =>
            Account(fundAccount).Schemes.Where(s => Match(schemeNo, s.No) && (strategyNo == 0 || s.StrategyNo == strategyNo)).SelectMany(s => s.Orders.Select(o => new KeyValuePair<T2Scheme, T2Order>(s, o)));

        /// <summary>What a scheme's strategy bought and sold (of one code, or of all when none is named), and its income at the last prices
        /// (a fill's code at the fill's price, when one is given).</summary>
        private (long Bought, double BuyBalance, long Sold, double SellBalance, double Income) Traded(T2Scheme scheme, string code, T2Deal fill = null)
        {
            var legs = scheme.Orders.Where(o => code == null || o.Code == code).ToList();
            long bought = legs.Where(o => o.Bs == '1').Sum(o => o.BusinessAmount), sold = legs.Where(o => o.Bs != '1').Sum(o => o.BusinessAmount);
            double buyBalance = legs.Where(o => o.Bs == '1').Sum(o => o.BusinessAmount * o.BusinessPrice), sellBalance = legs.Where(o => o.Bs != '1').Sum(o => o.BusinessAmount * o.BusinessPrice);
            double held = legs.Sum(o => (o.Bs == '1' ? 1 : -1) * o.BusinessAmount * (fill?.Order.Code == o.Code ? fill.Price : LastPrice(o.Code)));
            return (bought, buyBalance, sold, sellBalance, sellBalance - buyBalance + held);
        }

        /// <summary>Whether a date lies between the dates a query asks for (a date it leaves at 0 bounds nothing).</summary>
        private static bool Between(long date, long begin, long end) => (begin == 0 || date >= begin) && (end == 0 || date <= end);
    }
}
