// Stand-in for the trading counter (see T2Counter.cs): the functions that PTradeApi sends (the
// securities and credit logins with System/EnablePTrade on, the order panels and the screens that
// cast the user's API to PTradeApi), and the functions beside them that either API sends (the
// login panel's branch query, the max-buy query, the ETF, income-bond, collateral and bond-repo
// orders, the multi-strategy data; the algo schemes are in T2Counter.Algo.cs). Its orders enter the same book
// as UFTApi's. A field is read
// under the name its senders give it: a plain one, its number as text, or the name the API's
// hidden lookup gives that number (F).
using System;
using System.Collections.Generic;
using System.Linq;

namespace T2Sdk
{
    public sealed partial class T2Counter
    {
        private void AddPTradeFunctions()
        {
            // PTradeApi.Login: OptionPTradeApi's login of the same number sends no fund_account.
            // It sends no kind (asset_prop), so the account is taken as of its own kind.
            var optionLogin = functions[362100];
            functions[362100] = r =>
            {
                if (r.Str("fund_account") == "") return optionLogin(r);
                var account = Login(r.Str("fund_account"), r.Str("password"), r.Char("asset_prop"));
                return new[] { new T2Row { { "branch_no", account.BranchNo }, { "init_date", Today }, { "client_id", account.ClientId }, { "fund_account", account.FundAccount },
                    { "client_name", account.ClientName }, { "user_token", Guid.NewGuid().ToString("N") }, { "asset_prop", account.AssetProp } } };
            };
            // PTradeApi.QueryStockAccount (the trade data's holder accounts); OptionPTradeApi's
            // query of the same number names the account through its lookup.
            var optionAccounts = functions[362817];
            functions[362817] = r =>
            {
                if (r.Str("fund_account") == "") return optionAccounts(r);
                var account = Account(r.Str("fund_account"));
                return account.StockAccounts.Where(a => Match(r.Str("exchange_type"), a.Key)).Select(a => new T2Row
                {
                    { "exchange_type", a.Key }, { "stock_account", a.Value }, { "seat_no", "" }, { "holder_status", '0' }, { "main_flag", '1' }, { "holder_name", account.ClientName }, { "id_no", "" }
                });
            };
            // EntrustAsync (the order panels' and the split orders'), the awaited Entrust and
            // SecuEntrustPriceStr; ThirdBoardEntrust (its fields under their numbers) and
            // ThirdBoardEntrustAsync: an order of the book.
            functions[362200] = r =>
            {
                var order = Entrust(Account(Field(r, 1032)), Field(r, 1002), Field(r, 1712), r.Char(F(394), "394"), r.Int(F(456), "456"), r.Number(F(488), "488"), Field(r, 1328));
                return new[] { new T2Row { { "entrust_no", order.No }, { "init_date", order.Date }, { "entrust_time", order.Time }, { F(1356), order.Date }, { F(584), order.Time }, { "1356", order.Date }, { "584", order.Time } } };
            };
            functions[362213] = functions[362200];
            // WithdrawAsync (SecuUser.BatchWithdraw) and the awaited Withdraw, whose fields stand
            // under other names: the cancelled order's number comes back.
            functions[362201] = r => new[] { new T2Row { { "entrust_no", Withdraw(Account(r.Str(F(1032), "android_mac_address")), r.Int(F(346), "por_entrust_no")).No } } };
            // MarginEntrust (its fields under the lookup's names) and MarginEntrustAsync (the split
            // orders', under plain names): a credit order of its credit type and cash group; the cancels of both.
            functions[362300] = r =>
            {
                var order = Entrust(Account(r.Str(F(1032), "fund_account")), r.Str(F(1002), "exchange_type"), r.Str(F(1712), "stock_code"), r.Char(F(394), "entrust_bs"),
                    r.Int(F(456), "entrust_amount"), r.Number(F(488), "entrust_price"), r.Str(F(1328), "entrust_prop"), "credit", r.Char(F(1176), "entrust_type"),
                    o => o.CashGroup = r.Char(F(4346), "cash_group_prop"));
                return new[] { new T2Row { { "entrust_no", order.No }, { "init_date", order.Date }, { "entrust_time", order.Time } } };
            };
            functions[362301] = r => new[] { new T2Row { { "entrust_no", Withdraw(Account(r.Str(F(1032), "fund_account")), r.Int(F(346), "entrust_no")).No } } };
            functions[362311] = functions[362301];
            // MarginCashReturn and MarginSecuReturn: a repayment in cash and one in shares, sent
            // under the names of UFTApi's, and answered as those are.
            functions[362828] = functions[335510];
            functions[362303] = functions[335511];
            // QueryMarginEntrust and QueryMarginDeal (the credit trade data with PTrade on): the
            // orders (of the cash group asked, all when none is) and deals, paged while spage_flag is '1',
            // read under YjTradeApiWord's names (the deal query also sends its fields under them).
            functions[362821] = r => Page(Account(r.Str("fund_account")).Orders.Where(o => Match(r.Str("stock_code"), o.Code) && Match(r.Str("locate_entrust_no"), o.No.ToString())
                && Match(r.Str("entrust_bs"), o.Bs.ToString()) && Match(r.Str("exchange_type"), o.ExchangeType) && Match(r.Str("cash_group_prop"), o.CashGroup.ToString())), r, "position_str", "request_num", (o, position) => new T2Row
            {
                { "init_date", o.Date }, { "sreport_no", o.No.ToString() }, { "report_no", o.No }, { "sexchange_type", o.ExchangeType }, { "sfund_account", r.Str("fund_account") },
                { "sholder_account", StockAccount(r.Str("fund_account"), o) }, { "sstock_code", o.Code }, { "sstock_name", o.Name }, { "sbuy_sell", o.Bs },
                { "entrust_price", o.Price }, { "entrust_amount", o.Amount }, { "business_amount", o.BusinessAmount }, { "business_price", o.BusinessPrice },
                { "business_balance", o.BusinessAmount * o.BusinessPrice }, { "sreport_type", o.Flag }, { "sreport_status", o.Status }, { "entrust_time", o.Time },
                { "report_time", o.Time }, { "sentrust_date", o.Date }, { "sentrust_prop", o.Prop }, { "withdraw_amount", o.WithdrawAmount }, { "scash_group_prop", o.CashGroup }, { "sposition_str", position }
            }, "spage_flag");
            functions[362822] = r => Page(Account(r.Str("sfund_account")).Deals.Where(d => Match(r.Str("sexchange_type"), d.Order.ExchangeType)), r, "sposition_str", "scursor_rec_count",
                (d, position) => new T2Row
                {
                    { "serial_no", d.SerialNo }, { "init_date", d.Order.Date }, { "sexchange_type", d.Order.ExchangeType }, { "sholder_account", StockAccount(r.Str("sfund_account"), d.Order) },
                    { "sstock_code", d.Order.Code }, { "sstock_name", d.Order.Name }, { "sbuy_sell", d.Order.Bs }, { "business_price", d.Price }, { "business_amount", d.Amount },
                    { "business_balance", d.Price * d.Amount }, { "business_time", d.Time }, { "sreal_type", '0' }, { "sreal_status", '0' }, { "sreport_no", d.Order.No.ToString() }, { "report_no", d.Order.No },
                    { "sreport_type", d.Order.Flag }, { "sentrust_prop", d.Order.Prop }, { "sbusiness_id", d.SerialNo.ToString() }, { "sposition_str", position }
                }, "spage_flag");
            // QueryMarginPosition (the credit holdings with PTrade on), paged by poststr: each value
            // under the name its reader takes it from (the amount under entruststatus and
            // futuresincome, the last price under entrustdate, the market value under lastprice,
            // the floating income under marketvalue).
            functions[362820] = r =>
            {
                var account = Account(r.Str("fundid"));
                return Page(account.Holdings.Values.Where(h => h.Amount != 0 && Match(r.Str("stockcode"), h.Code)), r, "poststr", "requestnum", (h, position) => new T2Row
                {
                    { "fundid", account.FundAccount }, { "exchtype", h.ExchangeType }, { "stkaccount", account.StockAccounts.TryGetValue(h.ExchangeType, out var holder) ? holder : "" },
                    { "stockcode", h.Code }, { "sidename", Code(h.Code).Name }, { "entruststatus", h.Amount }, { "futuresincome", h.Amount }, { "enableamount", EnableAmount(account, h) },
                    { "entrustdate", LastPrice(h.Code) }, { "cost", h.CostPrice }, { "lastprice", h.Amount * LastPrice(h.Code) },
                    { "marketvalue", h.Amount * (LastPrice(h.Code) - h.CostPrice) }, { "poststr", position }
                }, "pageflag");
            };
            // QueryEntrust, QueryDeal, QueryPosition and QueryCapital: the trade data's order, deal,
            // holding and fund queries, paged by position_str while last_flag is '1'. QueryHKPosition
            // sends 362839 too, under assetprop and with no exchange type: the Hong Kong connect holdings only,
            // which the plain query (no exchange type) leaves out, as the position list appends them.
            functions[362837] = r => Page(Account(r.Str("fund_account")).Orders.Where(o => Match(r.Str("exchange_type"), o.ExchangeType)), r, "position_str", "request_num",
                (o, position) => PTradeRow(r.Str("fund_account"), o, o.BusinessPrice, o.BusinessAmount, o.Time, o.No.ToString(), position), "last_flag");
            functions[362838] = r => Page(Account(r.Str("fund_account")).Deals.Where(d => Match(r.Str("exchange_type"), d.Order.ExchangeType)), r, "position_str", "request_num",
                (d, position) => PTradeRow(r.Str("fund_account"), d.Order, d.Price, d.Amount, d.Time, d.SerialNo.ToString(), position), "last_flag");
            functions[362839] = r =>
            {
                var account = Account(r.Str("fund_account"));
                return Page(account.Holdings.Values.Where(h => h.Amount != 0 && (r.Str("assetprop") != "" ? h.ExchangeType == "G" : r.Str("exchange_type") != "" ? h.ExchangeType == r.Str("exchange_type") : h.ExchangeType != "G") && Match(r.Str("stock_code"), h.Code)),
                    r, "position_str", "request_num", (h, position) => new T2Row
                    {
                        { "fund_account", account.FundAccount }, { "exchange_type", h.ExchangeType }, { "stk_account", account.StockAccounts.TryGetValue(h.ExchangeType, out var holder) ? holder : "" },
                        { "stock_name", Code(h.Code).Name }, { "stock_code", h.Code }, { "stock_type", "0" }, { "hold_amount", h.Amount }, { "current_amount", h.Amount }, { "business_price", h.CostPrice }, { "av_buy_price", h.CostPrice },
                        { "market_value", h.Amount * LastPrice(h.Code) }, { "enable_amount", EnableAmount(account, h) }, { "position_str", position }, { "account_code", "" }
                    }, "last_flag");
            };
            // The funds of all exchanges in one row, under exchange type "0" and money type "0", with
            // the market value of the holdings, and a row for each other currency's funds, as UFTApi's
            // funds (332255) are answered.
            functions[362840] = r =>
            {
                var account = Account(r.Str("fund_account"));
                return new[] { new T2Row { { "farval0", EnableBalance(account) }, { "fetch_balance", EnableBalance(account) }, { "current_balance", account.Balance }, { "market_value", account.MarketValue(this) }, { "money_type", "0" }, { "33001", "0" } } }
                    .Concat(Currencies(account).Select(c => new T2Row { { "farval0", c.Balance }, { "fetch_balance", c.Balance }, { "current_balance", c.Balance }, { "market_value", 0d }, { "money_type", c.MoneyType }, { "33001", "0" } }));
            };
            // InputConfirm (the order panels' confirm of a code with PTrade on): a stock of the data
            // file, its stock type, a reverse repo's days (as 333000), its limits a tenth either side of its last price, and what of it the account may sell.
            functions[362805] = r =>
            {
                var c = Confirm(r);
                return new[] { new T2Row { { "secu_name", c.Code.Name }, { "stock_type", c.Code.StockType }, { "fund_used_days", c.Code.Days }, { "rise_limit_price", c.Up }, { "fall_limit_price", c.Down },
                    { "pre_close_price", c.Code.LastPrice }, { "stock_code", c.Code.Code }, { "exchange_type", c.Code.ExchangeType }, { "enable_amount", c.Enable } } };
            };
            // SecuCodeEnter (the margin order panels' confirm of a code with PTrade on): answered as UFTApi's
            // (335000), under the names of the hidden lookup.
            functions[362823] = r =>
            {
                var c = Confirm(r);
                return new[] { new T2Row { { F(1712), c.Code.Code }, { F(1002), c.Code.ExchangeType }, { F(1736), c.Code.Name }, { F(1760), "0" },
                    { F(13388), c.Code.LastPrice }, { F(24486), c.Up }, { F(24506), c.Down }, { F(6768), c.Enable } } };
            };
            // QueryDeliveryOrder (the day's delivery query): a row per deal of the account, paged by
            // position_str while more is '1'.
            functions[362900] = r => Page(Account(r.Str("fund_account")).Deals, r, "position_str", "query_request_num", (d, position) => new T2Row
            {
                { "init_date", d.Order.Date }, { "entrust_date", d.Order.Date }, { "stock_code", d.Order.Code }, { "stock_name", d.Order.Name }, { "entrust_bs", d.Order.Bs },
                { "business_price", d.Price }, { "occur_amount", d.Order.Bs == '1' ? d.Amount : -d.Amount }, { "entrust_no", d.Order.No.ToString() }, { "business_no", d.SerialNo },
                { "business_time", d.Time }, { "business_balance", d.Price * d.Amount }, { "occur_balance", (d.Order.Bs == '1' ? -1 : 1) * d.Price * d.Amount },
                { "position_str", position }, { "exchange_type", d.Order.ExchangeType }, { "business_id", d.SerialNo.ToString() }, { "business_amount", d.Amount },
                { "entrust_time", d.Order.Time }, { "entrust_amount", d.Order.Amount }, { "entrust_price", d.Order.Price }, { "entrust_prop", d.Order.Prop },
                { "stock_account", StockAccount(r.Str("fund_account"), d.Order) }
            }, "more");
            // QueryCreditAsset (the credit trade data with PTrade on), CreditAssetQry and QueryCYLENOCreditAsset: the quota and what is
            // owed on it and by the short sales, the funds and the assets, under the names of the hidden lookup, as UFTApi's (335504) are
            // answered (the funds that may repay the financing: the enable balance, up to what is owed).
            functions[362825] = r =>
            {
                var account = Account(r.Str(F(1032)));
                double slo = ShortDebt(account), market = account.MarketValue(this), assets = account.Balance + market, enable = EnableBalance(account);
                // The financed shares the debt still stands for and the shares the short sales still owe, at the last prices, and their incomes against what is owed.
                var open = Compacts(account).Where(c => c.Owed > 0.005).ToList();
                double fin = open.Where(c => c.Type == '0').Sum(c => c.Owed), finValue = open.Where(c => c.Type == '0').Sum(c => c.Owed / c.Deal.Price * LastPrice(c.Deal.Order.Code)),
                    sloValue = open.Where(c => c.Type == '1').Sum(c => c.OwedAmount * LastPrice(c.Deal.Order.Code));
                return new[] { new T2Row { { F(35726), account.Quota }, { F(35756), account.Quota - account.Debt }, { F(35792), account.Debt }, { F(35234), account.Debt },
                    { F(35484), account.Debt + slo }, { F(35456), assets }, { F(15822), enable }, { F(35556), enable }, { F(13360), market }, { F(37704), market }, { F(35276), slo }, { F(36118), slo },
                    { F(37434), account.Debt }, { F(37728), account.Debt }, { F(37750), slo }, { F(37466), slo }, { F(35682), Math.Min(enable, account.Debt) }, { F(35994), account.Quota },
                    { F(35510), account.Debt + slo > 0 ? assets / (account.Debt + slo) : 0d }, { F(28202), account.Balance }, { F(28132), account.Balance }, { F(5784), account.Balance },
                    { F(5818), enable }, { F(15996), enable }, { F(13934), assets }, { F(37024), assets }, { F(5880), assets - account.Debt - slo },
                    { F(35934), finValue }, { F(35970), finValue - fin }, { F(36260), sloValue }, { F(36296), slo - sloValue } } };
            };
            // The financing funds query: the account's funds (its fund account stands under currency_value).
            functions[362826] = r => new[] { new T2Row { { F(5818), EnableBalance(Account(r.Str("currency_value", "fund_account"))) }, { F(27312), 0d }, { F(7332), 0d } } };
            // Sent at the login with PTrade on: the logout, the terminal config and notices, the risk
            // settings and the op-station format. The counter keeps none of these, so none is listed.
            foreach (int query in new[] { 362614, 362613, 362620, 362641, 362657 }) functions[query] = r => new T2Row[0];
            // QueryUserInfo (the PTrade shell's user info, whose notice marquee splits it by line; the
            // fund account stands under accno): the account's notices, one a line, under the name
            // each mode reads.
            functions[362647] = r =>
            {
                var notices = string.Join("\n", Account(r.Str("accno")).Notices);
                return new[] { new T2Row { { "WTFF_config_StrConfig", notices }, { "XMLDATA", notices } } };
            };
            // QueryRiskMonitorStock (the abnormal-behaviour risk service, after the risk settings;
            // the fund account stands under sfp5_account_num): the counter keeps no monitored
            // stock, so none is listed.
            functions[362642] = r => NoneOf(r.Str("sfp5_account_num"));
            // RiskStockPromptInfoQry (the trade data's risk prompts after each login; UFTApi hands it on):
            // the data file's prompts, each its risk type, force and enable flags and text.
            functions[362652] = r =>
            {
                Account(r.Str(F(1032)));
                return riskPrompts.Select(p => new T2Row { { F(44314), p[0][0] }, { F(44348), p[1][0] }, { F(14062), p[2][0] }, { F(44386), p[3] } });
            };
            AddPTradeServiceFunctions();
        }

        /// <summary>The risk prompts of the data file ([codes] prompt lines): risk type, force flag, enable flag and text.</summary>
        private readonly List<string[]> riskPrompts = new List<string[]>();

        /// <summary>The multi-strategy data each account saved last (362648), which the load (362649) answers.</summary>
        private readonly Dictionary<string, string> strategyData = new Dictionary<string, string>();

        /// <summary>
        /// The other functions that the login panel, the screens and the services send to the same
        /// counter: the branch query, the max-buy query, the ETF creation and redemption, the
        /// income-bond orders, the collateral transfer, the multi-strategy data, the bond repos,
        /// the refinancing lending and apply, and the simple basket's stock-account option orders.
        /// </summary>
        private void AddPTradeServiceFunctions()
        {
            // QueryBranchInfo (the login panel's account check before the login and its organisation
            // query after it): the branch of an account the counter keeps; none of another.
            functions[362799] = r => accounts.TryGetValue(r.Str("fund_account"), out var account)
                ? new[] { new T2Row { { "fund_account", account.FundAccount }, { "asset_prop", account.AssetProp }, { "branch_no", account.BranchNo.ToString() },
                    { "branch_name", account.BranchNo.ToString() }, { "client_id", account.ClientId }, { "orgid", account.BranchNo.ToString() } } }
                : new T2Row[0];
            // UFTApi.EnableBuyQryAsync (the multi-account and swerve panels): the lots of 100 that
            // the funds buy at the price; of a money-market fund's purchase (074's money-market panel, whose amount is
            // sent times 100 at 0.01), the funds themselves, whole.
            functions[333001] = r =>
            {
                double price = r.Number("entrust_price"), funds = EnableBalance(Account(r.Str("fund_account")));
                long amount = r.Str("entrust_prop") == MoneyMarketProps[0] ? (long)funds : Lots(funds, price);
                return new[] { new T2Row { { "enable_buy_amount", amount }, { "enable_amount", amount } } };
            };
            // UFTApi's ETF creation and redemption (332630 and 332631, the awaited ones read under
            // the lookup's names, the request-numbered ones as 362202 and 362203) and PTradeApi's
            // (362202 and 362203, the awaited redemption 362204, their fields under their numbers),
            // which 018's ETF screens send: a creation ('1') or redemption ('2') of the ETF, dealt at once from
            // its basket (CreateOrRedeem, T2Counter.Tools.cs); none of no amount, of a code that is no
            // ETF the counter lists (as 330401), of an ETF on the ban list (status '1'), a redemption of more
            // of the ETF than the account may sell, or a creation whose cash is more than the enable balance.
            functions[332630] = r =>
            {
                // A money-market fund's purchase or redemption (074's money-market panel's props) is an order of the book (T2Counter.cs).
                string code = Field(r, 1712), prop = Field(r, 1328);
                char bs = r.Char(F(394), "394");
                long amount = r.Int(F(456), "456");
                bool fund = MoneyMarketProps.Contains(prop);
                if (!fund && Etf(code).Status == '1') throw new T2Refusal(ErrorNoCode, $"The ETF {code} is on the creation and redemption ban list.");
                var account = Account(Field(r, 1032));
                if (!fund && bs == '2' && amount > Sellable(account, code)) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The redemption is more than the ETF's enable amount.");
                var order = fund ? Entrust(account, Field(r, 1002), code, bs, amount, r.Number(F(488), "488"), prop) : CreateOrRedeem(account, code, bs, amount, prop);
                return new[] { new T2Row { { F(346), order.No.ToString() }, { "entrust_no", order.No }, { "init_date", order.Date }, { "1356", order.Date }, { F(584), order.Time } } };
            };
            functions[362202] = functions[332630];
            functions[332631] = functions[332630];
            functions[362203] = functions[332630];
            functions[362204] = functions[332630];
            // The income-bond subscription and put-back (019's basket rows) and their cancels, the
            // fund account under FUND_ACCOUNT. Each order is kept reported; one of a code the data
            // file does not list, or of no amount, is refused, and a cancel is refused unless it
            // names an open order of its kind.
            functions[362250] = r => IncomeBond(r, '1', "income bond");
            functions[362252] = r => IncomeBond(r, '2', "income bond put-back");
            functions[362251] = r => IncomeBondWithdraw(r, "income bond");
            functions[362253] = r => IncomeBondWithdraw(r, "income bond put-back");
            // MarginAssureCommit (033's collateral transfer panel and 019's pledge rows; PTradeApi's,
            // awaited and request-numbered, and UFTApi's as 332502): the shares move from the cash
            // account's holdings to the credit account's ('1') or back ('2'), and the transfer is kept
            // in the credit account's book, filled. The credit account is the one named, else the
            // one of the cash account's client; none of no amount or of more than the source holds.
            functions[362302] = r =>
            {
                var cash = Account(r.Str(F(1032), "fund_account"));
                var credit = r.Str(F(4452), "fund_account_crdt") != "" ? Account(r.Str(F(4452), "fund_account_crdt"))
                    : accounts.Values.FirstOrDefault(a => a.Kind == "credit" && a.ClientId == cash.ClientId) ?? throw new T2Refusal(ErrorNoAccount, $"The client {cash.ClientId} holds no credit account.");
                char bs = r.Char(F(394), "entrust_bs");
                string code = r.Str(F(1712), "stock_code");
                long amount = r.Int(F(456), "entrust_amount");
                T2Account from = bs == '2' ? credit : cash, to = bs == '2' ? cash : credit;
                from.Holdings.TryGetValue(code, out var held);
                if (amount > 0 && (held == null || EnableAmount(from, held) < amount))
                {
                    throw new T2Refusal(T2StandInServer.ErrorBadAmount, $"The account {from.FundAccount} holds fewer than {amount} of {code}.");
                }
                var order = Reported(credit, code, bs, amount, r.Str(F(1328), "entrust_prop"), "collateral transfer");
                if (!to.Holdings.TryGetValue(order.Code, out var holding)) to.Holdings[order.Code] = holding = new T2Holding { Code = order.Code, ExchangeType = held.ExchangeType };
                holding.CostPrice = (holding.CostPrice * holding.Amount + held.CostPrice * order.Amount) / (holding.Amount + order.Amount);
                holding.Amount += order.Amount;
                held.Amount -= order.Amount;
                order.Status = '8';
                order.BusinessAmount = order.Amount;
                PushReturns(credit, order);
                return new[] { new T2Row { { "entrust_no", order.No }, { "init_date", order.Date }, { "entrust_time", order.Time } } };
            };
            functions[332502] = functions[362302];
            // MultiStrategyDataSet and MultiStrategyDataQry (the multi-strategy screen's sheets): the
            // save keeps the account's data, sent in chunks; the load, which names no type, answers
            // the last saved data in chunks of 30000 characters.
            functions[362648] = r =>
            {
                strategyData[Account(r.Str("1032")).FundAccount] = string.Concat(r.Rows("15086").Select(c => c.Str("44266")));
                return new T2Row[0];
            };
            functions[362649] = r =>
            {
                strategyData.TryGetValue(Account(r.Str(F(44498))).FundAccount, out var data);
                data = data ?? "";
                return Enumerable.Range(0, Math.Max(1, (data.Length + 29999) / 30000))
                    .Select(i => new T2Row { { F(44266), data.Substring(i * 30000, Math.Min(30000, data.Length - i * 30000)) } });
            };
            // ExtfinBpnEntrust (074's Shenzhen bond-repo panel, 019's repo rows) and SecuBprBpnEntrust
            // (074's Shanghai one): an order of the book at its rate, with its serial number, kept as a
            // repo contract with its counterparty (T2Counter.Bond.cs). Each is a reverse repo,
            // dealt at once as the Shenzhen one's confirmed renewal is: its principal is taken from the funds.
            // A Shanghai contract's id is its number; an action of 074's repo list names it (cbpconfer_id) and acts on it:
            // 购回 ("3") ends a running one, giving its principal back, its cancel ("4") takes an ended one up again, and
            // 出库 and 入库 ("0", "1") move its pledged bonds, which the book does not keep apart from it. An action naming no
            // contract of the account is refused.
            functions[362222] = r =>
            {
                var account = Account(r.Str(F(1032)));
                var order = Entrust(account, r.Str(F(1002)), r.Str(F(1712)), r.Char(F(394)), r.Int(F(456)), r.Number(F(31704)), "0", ReverseRepo, booked: o => bondOrders[o] = SZRepo(r));
                if (order.Status == '2') Fill(account, order, order.Price);
                return new[] { new T2Row { { "entrust_no", order.No }, { F(6678), order.No.ToString() }, { F(1356), order.Date } } };
            };
            functions[362225] = r =>
            {
                var account = Account(r.Str("fund_account"));
                var contract = BondOrders(account, k => k == "sh repo").FirstOrDefault(o => bondOrders[o].CbpConferId == r.Str("cbpconfer_id"));
                if (contract == null && r.Str("cbpconfer_id") != "") throw new T2Refusal(ErrorNoOrder, $"No repo contract {r.Str("cbpconfer_id")} of account {account.FundAccount}.");
                if (contract != null)
                {
                    string prop = r.Str("entrust_prop");
                    if ((prop == "3" || prop == "4") && bondOrders[contract].Contract != (prop == "3" ? '1' : '2')) throw new T2Refusal(ErrorNoOrder, $"The repo contract {contract.No} is not {(prop == "3" ? "running" : "repurchased")}.");
                    if (prop == "3") Repurchase(account, contract);
                    if (prop == "4")
                    {
                        bondOrders[contract].Contract = '1';
                        Flow(account, "repo", "购回撤销", -Turnover(contract, contract.Price, contract.Amount), "", contract.ExchangeType);
                    }
                    return new[] { new T2Row { { "entrust_no", contract.No }, { "init_date", Today }, { "entrust_time", Now } } };
                }
                var order = Entrust(account, r.Str("exchange_type"), r.Str("stock_code"), r.Char("entrust_bs"), r.Int("entrust_amount"), r.Number("expire_year_rate"), r.Str("entrust_prop"),
                    ReverseRepo, booked: o => (bondOrders[o] = SHRepo(r)).CbpConferId = o.No.ToString());
                if (order.Status == '2') Fill(account, order, order.Price);
                return new[] { new T2Row { { "entrust_no", order.No }, { "init_date", order.Date }, { "entrust_time", order.Time } } };
            };
            // RefStkLendAsync (040's lending screen): a lending order kept reported, under its business
            // code and with its term; none of no amount, nor of more than the screen's lendable amount
            // (362982: what of the code the account may sell).
            functions[362239] = r =>
            {
                var account = Account(r.Str("fund_account"));
                if (r.Int("entrust_amount") > Sellable(account, r.Str("stock_code"))) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The lending is more than the enable amount held.");
                var order = Reported(account, r.Str("stock_code"), '2', r.Int("entrust_amount"), r.Str("refbusi_code"), "refinancing lending");
                lendTerms[order.No] = r.Int("ref_term");
                return new[] { new T2Row { { "entrust_no", order.No.ToString() }, { "real_report_no", order.No.ToString() }, { "ref_base_rate", r.Number("ref_base_rate") },
                    { "init_date", order.Date }, { "entrust_time", order.Time } } };
            };
            // RefApplySloAsync (040's refinancing apply screen): an apply kept reported under its mode,
            // numbered under refpreapply_id; none of no amount.
            functions[362241] = r =>
            {
                var order = Reported(Account(r.Str("fund_account")), r.Str("stock_code"), '1', r.Int("entrust_amount"), r.Str("refpreapply_mode"), "refinancing apply");
                return new[] { new T2Row { { "refpreapply_id", order.No.ToString() }, { "init_date", order.Date }, { "entrust_time", order.Time } } };
            };
            // QueryRefLendCompact (040's lending contract query): a contract per lending order kept and
            // running (not cancelled), with its term and whether its extension was confirmed and its early end reported
            // (T2Counter.Refinancing.cs), under the lookup's names, paged by its position string.
            functions[362981] = r => Page(Account(r.Str(F(1032))).Orders.Where(o => o.Business == "refinancing lending" && o.Status == '2' && Match(r.Str(F(1002)), o.ExchangeType)), r, F(3536), F(6116),
                (o, position) => new T2Row
                {
                    { F(1002), o.ExchangeType }, { F(1032), r.Str(F(1032)) }, { F(4210), StockAccount(r.Str(F(1032)), o) }, { F(1712), o.Code }, { F(1736), o.Name },
                    { F(3536), position }, { F(22960), o.Amount }, { F(2532), o.Date }, { F(346), o.No.ToString() }, { F(10052), o.No.ToString() }, { F(52304), '0' },
                    { F(51804), lendTerms[o.No] }, { F(52542), lendExtended.Contains(o.No) ? '1' : '0' }, { F(52576), lendPreEnds.ContainsKey(o.No) ? '1' : '0' }
                }, F(17582));
            // QueryRefApplyCompact (040's apply contract query, an awaited call): a contract per apply
            // kept and not withdrawn, under the names its reply's properties are read by. The call
            // names no fund account, only a holder account (which the screens leave empty), so it
            // takes the applies of the accounts holding the one sent, of all when it sends none,
            // made within the dates sent, each with the extensions applied for (T2Counter.Refinancing.cs).
            functions[5200074] = r => accounts.Values.Where(a => r.Str("StockAccount") == "" || a.StockAccounts.ContainsValue(r.Str("StockAccount")))
                .SelectMany(a => a.Orders.Where(o => o.Business == "refinancing apply" && o.Status == '2' && Between(o.Date, r.Int("Date_start"), r.Int("Date_end")))
                .Select(o => new T2Row
                {
                    { "refpreapply_id", o.No.ToString() }, { "cashcompact_id", o.No.ToString() }, { "fund_account", a.FundAccount }, { "exchange_type", o.ExchangeType },
                    { "stock_account", StockAccount(a.FundAccount, o) }, { "stock_code", o.Code }, { "stock_name", o.Name }, { "compact_amount", o.Amount }, { "create_date", o.Date }, { "refcompact_status", '0' },
                    { "postpone_times", applyExtensions.TryGetValue(o.No, out var times) ? times : 0 }
                }));
            // QueryRefApplyEntrust (040's apply screen's report tab, an awaited call): each apply kept, with
            // its status, chosen as the contract query chooses them.
            functions[5200060] = r => accounts.Values.Where(a => r.Str("StockAccount") == "" || a.StockAccounts.ContainsValue(r.Str("StockAccount")))
                .SelectMany(a => a.Orders.Where(o => o.Business == "refinancing apply" && Between(o.Date, r.Int("Date_start"), r.Int("Date_end")))
                .Select(o => new T2Row
                {
                    { "refpreapply_id", o.No.ToString() }, { "init_date", o.Date }, { "curr_date", o.Date }, { "curr_time", o.Time }, { "start_date", o.Date }, { "fund_account", a.FundAccount },
                    { "exchange_type", o.ExchangeType }, { "stock_account", StockAccount(a.FundAccount, o) }, { "stock_code", o.Code }, { "stock_name", o.Name },
                    { "refpreapply_mode", o.Prop }, { "entrust_amount", o.Amount }, { "refpreapply_status", o.Status.ToString() }
                }));
            // OptAcctStockEntrustAsync and its cancel (019's simple basket, the stock-account option
            // lines): a buy of the cover contract kept reported, and a cancel checked against them.
            functions[BasketStockOptionOrder] = r =>
            {
                var order = Reported(Account(r.Str("fund_account")), r.Str("CoverContractId"), '1', r.Int("CoverQuantity"), "0", "stock-account option");
                return new[] { new T2Row { { "entrust_no", order.No.ToString() }, { "init_date", order.Date }, { "entrust_time", order.Time } } };
            };
            functions[BasketStockOptionWithdraw] = r => new[] { new T2Row { { "entrust_no", Withdraw(Account(r.Str("fund_account")), r.Int("entrust_no"), "stock-account option").No.ToString() } } };
        }

        /// <summary>The term of each lending order (362239), by its number.</summary>
        private readonly Dictionary<int, long> lendTerms = new Dictionary<int, long>();

        /// <summary>The simple basket's stock-account option order and its cancel (BasketSimpleFunctionNo).</summary>
        private const int BasketStockOptionOrder = 1941035020, BasketStockOptionWithdraw = 1346985643;

        /// <summary>An order kept in the book at no price (or the price given): reported, never filled; none of no amount. Its
        /// return is pushed as Entrust pushes one, when it is an order the order lists show (InOrderList).</summary>
        private T2Order Reported(T2Account account, string code, char bs, long amount, string prop, string business) => Reported(account, Code(code), bs, amount, prop, business);

        private T2Order Reported(T2Account account, T2Code known, char bs, long amount, string prop, string business, double price = 0)
        {
            if (amount <= 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The order amount must be positive.");
            var order = new T2Order { No = NextNo(), Code = known.Code, ExchangeType = known.ExchangeType, Name = known.Name, Bs = bs, Amount = amount, Price = price, Prop = prop, Date = Today, Time = Now, Business = business };
            account.Orders.Add(order);
            if (InOrderList(order)) PushReturns(account, order);
            return order;
        }

        /// <summary>Whether the order lists (the credit one, 335103) show an order: all but a refinancing apply, which its own query lists.</summary>
        private static bool InOrderList(T2Order order) => order.Business != "refinancing apply";

        /// <summary>An income-bond order kept in the book: reported at the code's price, which a subscription's money is held back at, never filled.</summary>
        private IEnumerable<T2Row> IncomeBond(T2Request r, char bs, string business)
        {
            var code = Listed(r.Str("STOCK_CODE"), "", "");
            var order = Reported(Account(r.Str("FUND_ACCOUNT")), code, bs, r.Int("ENTRUST_AMOUNT"), r.Str("ENTRUST_PROP"), business, code.LastPrice);
            return new[] { new T2Row { { "ENTRUST_NO", order.No.ToString() }, { "INIT_DATE", order.Date } } };
        }

        private IEnumerable<T2Row> IncomeBondWithdraw(T2Request r, string business) =>
            new[] { new T2Row { { "ENTRUST_NO", Withdraw(Account(r.Str("FUND_ACCOUNT")), r.Int("ENTRUST_NO"), business).No.ToString() } } };

        /// <summary>The cancel of an order of one kind of business: one of another kind, or none, is refused.</summary>
        private T2Order Withdraw(T2Account account, long no, string business) => Withdraw(account, no, o => o.Business == business, business);

        /// <summary>The cancel of an open order of the account that is of the kind asked (what names it); another is refused.</summary>
        private T2Order Withdraw(T2Account account, long no, Func<T2Order, bool> of, string what)
        {
            if (!account.Orders.Any(o => o.No == no && of(o))) throw new T2Refusal(ErrorNoOrder, $"No {what} order {no} of account {account.FundAccount}.");
            return Withdraw(account, no);
        }

        /// <summary>
        /// The account of a login that asks for an account of one kind by its asset property ('0'
        /// cash, '7' credit, 'B' option, '9' futures, as the login requests set it); one of another
        /// kind is refused. A login that names no such property takes any kind.
        /// </summary>
        private T2Account Login(string fundAccount, string password, char assetProp)
        {
            var account = Login(fundAccount, password);
            var kind = assetProp == '0' ? "cash" : assetProp == '7' ? "credit" : assetProp == 'B' ? "option" : assetProp == '9' ? "futures" : account.Kind;
            if (kind != account.Kind) throw new T2Refusal(ErrorLogin, $"The fund account {fundAccount} is no {kind} account.");
            return account;
        }

        /// <summary>A field that senders name by the lookup's name of its number or by the number itself.</summary>
        private static string Field(T2Request request, int n) => request.Str(F(n), n.ToString());

        /// <summary>A row of PTradeApi's order and deal queries: an order with what of it has been dealt and withdrawn.</summary>
        private T2Row PTradeRow(string fundAccount, T2Order order, double price, long amount, int time, string businessId, string position) => new T2Row
        {
            { "init_date", order.Date }, { "entrust_no", order.No.ToString() }, { "fund_account", fundAccount }, { "exchange_type", order.ExchangeType },
            { "stk_account", StockAccount(fundAccount, order) }, { "stock_name", order.Name }, { "stock_code", order.Code }, { "entrust_bs", order.Bs },
            { "entrust_prop", order.Prop }, { "entrust_amount", order.Amount }, { "entrust_price", order.Price }, { "entrust_status", order.Status }, { "withdraw_amount", order.WithdrawAmount }, { "business_price", price }, { "business_amount", amount }, { "business_balance", Turnover(order, price, amount) }, { "business_id", businessId },
            { "real_type", '0' }, { "real_status", '0' }, { "business_time", time }, { "position_str", position }, { "entrust_type", '0' }, { "account_code", "" }, { "entrust_reference", "" }
        };
    }
}
