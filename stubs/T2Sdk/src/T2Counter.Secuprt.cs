// Stand-in for the trading counter (see T2Counter.cs): the Secuprt functions of the block-trade, LOF,
// REITs, AH and fund panels (orders, cancels, enable balance, their order, deal and history lists), the
// fund split, merge and transfer with their amounts, list and cancel, the ETF cancel, the order history
// and the income-trade order. Their orders enter the same book as the others and push their returns as
// they do. Each is read and answered under the names the calling API uses (its hidden lookup's through F).
using System.Collections.Generic;
using System.Linq;

namespace T2Sdk
{
    public sealed partial class T2Counter
    {
        /// <summary>The business of the orders the Secuprt order function books, which its lists show.</summary>
        private const string SecuprtBusiness = "secuprt";

        /// <summary>The business of a fund split, merge or transfer, which the fund list shows.</summary>
        private const string FundBusiness = "fund split";

        /// <summary>The fund a transfer goes to, by its order's number.</summary>
        private readonly Dictionary<int, string> transferCodes = new Dictionary<int, string>();

        private void AddSecuprtFunctions()
        {
            // SecuprtEntrust, UFTApi's (332702, plain names) and PTradeApi's (362209, the lookup's): an
            // order of the book, checked as any other, which the Secuprt lists show; one that names a meeting
            // of the account (its conference id) is the Shanghai online vote.
            functions[332702] = r =>
            {
                var order = Secuprt(r.Str("FundAccount"), r.Str("ExchangeType"), r.Str("StockCode"), r.Char("EntrustBS"), r.Int("EntrustAmount"), r.Number("EntrustPrice"), r.Str("EntrustProp"), r.Str("CbpconferId"));
                return new[] { new T2Row { { "EntrustNo", order.No.ToString() } } };
            };
            functions[362209] = r =>
            {
                var order = Secuprt(r.Str(F(1032)), r.Str(F(1002)), r.Str(F(1712)), r.Char(F(394)), r.Int(F(456)), r.Number(F(488)), r.Str(F(1328)), r.Str("cbpconfer_id", F(11486)));
                return new[] { new T2Row { { "entrust_no", order.No.ToString() }, { F(346), order.No.ToString() }, { F(1356), order.Date } } };
            };
            // SecuprtWithdraw, UFTApi's (332703) and PTradeApi's (362210): the cancel of an open Secuprt order.
            functions[332703] = r => new[] { new T2Row { { "EntrustNo", Withdraw(Account(r.Str("FundAccount")), OrderNo(r.Str("EntrustNo")), SecuprtBusiness).No.ToString() } } };
            functions[362210] = r => new[] { new T2Row { { "entrust_no", Withdraw(Account(r.Str(F(1032))), OrderNo(r.Str(F(346))), SecuprtBusiness).No.ToString() } } };
            // QuerySecuprtEnableBalance, UFTApi's (332700) and PTradeApi's (362851): the enable balance, money type "0".
            functions[332700] = r => new[] { new T2Row { { "MoneyType", "0" }, { "EnableBalance", EnableBalance(Account(r.Str("FundAccount"))) } } };
            functions[362851] = r => new[] { new T2Row { { "money_type", "0" }, { "enable_balance", EnableBalance(Account(r.Str("fund_account"))) } } };
            // QuerySecuprtEntrust, UFTApi's (332704, plain names) and PTradeApi's (362812, paged while page_flag
            // is '1'): the Secuprt orders of the account, and its money-market fund purchases and redemptions (074's
            // money-market lists ask these). Their en_entrust_prop filters (tokens, or props no Secuprt panel books) narrow nothing.
            functions[332704] = r => Page(Secuprts(r.Str("FundAccount"), 0, 0), r, "PositionStr", "RequestNum", (o, position) => new T2Row
            {
                { "BusinessAmount", o.BusinessAmount }, { "EntrustAmount", o.Amount }, { "EntrustBS", o.Bs }, { "EntrustNo", o.No.ToString() }, { "EntrustPrice", o.Price },
                { "EntrustProp", o.Prop }, { "EntrustStatus", o.Status }, { "EntrustType", '0' }, { "ExchangeType", o.ExchangeType }, { "FundAccount", r.Str("FundAccount") },
                { "InitDate", o.Date }, { "EntrustTime", o.Time }, { "ReportTime", o.Time }, { "StockAccount", StockAccount(r.Str("FundAccount"), o) }, { "StockCode", o.Code },
                { "StockName", o.Name }, { "PositionStr", position }
            });
            functions[362812] = r => Page(Secuprts(r.Str("fund_account"), 0, 0), r, "position_str", "request_num", (o, position) => SecuprtRow(r.Str("fund_account"), o, position), "page_flag");
            // QuerySecuprtDeal, UFTApi's (332705) and PTradeApi's (362813, asked again until a page is empty): their fills.
            functions[332705] = r => SecuprtDeals(r);
            functions[362813] = functions[332705];
            // QuerySecuprtHisEntrust, UFTApi's (339650) and PTradeApi's (362911, its names capitalised, paged while
            // Page_Flag is '1'): the Secuprt orders made within the dates.
            functions[339650] = r => Page(Secuprts(r.Str("fund_account"), r.Int("start_date"), r.Int("end_date")), r, "position_str", "request_num",
                (o, position) => SecuprtRow(r.Str("fund_account"), o, position));
            functions[362911] = r => Page(Secuprts(r.Str("Fund_Account"), r.Int("Start_Date"), r.Int("End_Date")), r, "Position_Str", "Query_Request_Num", (o, position) => new T2Row
            {
                { "Business_Amount", o.BusinessAmount }, { "Entrust_Amount", o.Amount }, { "Entrust_Bs", o.Bs }, { "Entrust_No", o.No.ToString() }, { "Entrust_Price", o.Price },
                { "Entrust_Prop", o.Prop }, { "Entrust_Status", o.Status }, { "Entrust_Type", '0' }, { "Exchange_Type", o.ExchangeType }, { "Fund_Account", r.Str("Fund_Account") },
                { "Init_Date", o.Date }, { "Stock_Account", StockAccount(r.Str("Fund_Account"), o) }, { "Stock_Code", o.Code }, { "Stock_Name", o.Name }, { "Position_Str", position }
            }, "Page_Flag");
            // QueryHisEntrust, UFTApi's (339303) and PTradeApi's (362906, its names in capitals, paged while
            // URL_PAGE_FLAG is '1'): the account's orders made within the dates.
            functions[339303] = r => Page(Account(r.Str("fund_account")).Orders.Where(o => Between(o.Date, r.Int("begin_date"), r.Int("end_date"))), r, "position_str", "request_num",
                (o, position) => With(SecuprtRow(r.Str("fund_account"), o, position), new T2Row { { "entrust_date", o.Date }, { "entrust_time", o.Time } }));
            functions[362906] = r => Page(Account(r.Str("FUND_ACCOUNT")).Orders.Where(o => Between(o.Date, r.Int("START_DATE"), r.Int("END_DATE"))), r, "POSITION_STR", "REQUEST_NUM", (o, position) => new T2Row
            {
                { "FUND_ACCOUNT", r.Str("FUND_ACCOUNT") }, { "EXCHANGE_TYPE", o.ExchangeType }, { "STOCKHOLDER_ID", StockAccount(r.Str("FUND_ACCOUNT"), o) }, { "STOCK_CODE", o.Code },
                { "ENTRUST_BS", o.Bs }, { "BUSINESS_PRICE", o.BusinessPrice }, { "BUSINESS_AMOUNT", o.BusinessAmount }, { "ENTRUST_NO", o.No.ToString() }, { "STOCK_NAME", o.Name },
                { "ENTRUST_PROP", o.Prop }, { "ENTRUST_AMOUNT", o.Amount }, { "ENTRUST_DATE", o.Date }, { "ENTRUST_PRICE", o.Price }, { "ENTRUST_STATUS", o.Status },
                { "ENTRUST_TIME", o.Time }, { "ENTRUST_TYPE", '0' }, { "REPORT_TIME", o.Time }, { "WITHDRAW_AMOUNT", o.WithdrawAmount }, { "BUSINESS_BALANCE", o.BusinessAmount * o.BusinessPrice },
                { "CURRENT_DATE", o.Date }, { "POSITION_STR", position }
            }, "URL_PAGE_FLAG");
            // The fund merge, split and transfer (AHFundMerge, AHFundSplit, AHFundTrans): UFTApi's (333034 under
            // numbers, 333035 and 333036 under plain names) and PTradeApi's (362205-362207). Each is kept reported
            // until the counter's clearing; none of a fund the account holds less of.
            functions[333034] = r => FundOrder(r.Str("1032"), r.Str("1002"), r.Str("1712"), r.Int("456"), "8G", "", "346");
            functions[333035] = r => FundOrder(r.Str("fund_account"), r.Str("exchange_type"), r.Str("stock_code"), r.Int("entrust_amount"), "8H", "", "entrust_no");
            functions[333036] = r => FundOrder(r.Str("fund_account"), r.Str("exchange_type"), r.Str("stock_code"), r.Int("entrust_amount"), "8A", r.Str("trans_code"), "entrust_no");
            functions[362205] = r => FundOrder(r.Str("fund_account"), r.Str("exchange_type"), r.Str("stock_code"), r.Int("entrust_amount"), "8G", "", "entrust_no");
            functions[362206] = r => FundOrder(r.Str("fund_account"), r.Str("exchange_type"), r.Str("stock_code"), r.Int("entrust_amount"), "8H", "", "entrust_no");
            functions[362207] = r => FundOrder(r.Str("fund_account"), r.Str("exchange_type"), r.Str("stock_code"), r.Int("entrust_amount"), "8A", r.Str("trans_code"), "entrust_no");
            // What of a listed fund the account may merge or split (its holding's enable amount): UFTApi's
            // 333033 and 332635, PTradeApi's 362816 (merge under sum_7, split under sum_8) and 362230 (the
            // side asked second, after the order number that it reads first).
            functions[333033] = r =>
            {
                long amount = FundAmount(r.Str("sFundAccount"), r.Str("sStockCode"));
                return new[] { new T2Row { { "nMergeAmount", amount }, { "nSplitAmount", amount } } };
            };
            functions[362816] = r =>
            {
                long amount = FundAmount(r.Str("fund_account"), r.Str("stock_code"));
                return new[] { new T2Row { { "sum_7", amount }, { "sum_8", amount } } };
            };
            functions[332635] = r =>
            {
                long amount = FundAmount(r.Str("fund_account"), r.Str("stock_code"));
                return new[] { new T2Row { { "merge_amount", amount }, { "split_amount", amount }, { "enable_amount", amount } } };
            };
            functions[362230] = r => new[] { new T2Row { { "entrust_no", 0 }, { "max_qty", FundAmount(r.Str("fund_account"), r.Str("stock_code")) } } };
            // QueryAHFundEntrust, UFTApi's (333111) and PTradeApi's (362815, paged while page_flag is '1'; its
            // history query sends the same number with the dates): the merges, splits and transfers.
            functions[333111] = r => FundOrders(r, "request_num");
            functions[362815] = r => FundOrders(r, F(6116));
            // AHFundWithdraw, UFTApi's (333037, under numbers) and PTradeApi's (362208): the cancel of an open
            // merge, split or transfer.
            functions[333037] = r => new[] { new T2Row { { "entrust_no", Withdraw(Account(r.Str("1032")), OrderNo(r.Str("346")), FundBusiness).No.ToString() } } };
            functions[362208] = r => new[] { new T2Row { { "entrust_no", Withdraw(Account(r.Str("useraccountcode")), OrderNo(r.Str("tentrustno")), FundBusiness).No.ToString() } } };
            // SecuETFWithdraw (PTradeApi's; UFTApi hands it on): the ETF and money-market lists' cancel of an open order.
            functions[362228] = r => new[] { new T2Row { { "tentrustno", Withdraw(Account(r.Str("useraccountcode")), OrderNo(r.Str("tentrustno"))).No.ToString() } } };
            // IncomeEntrust (074's income-trade panel; PTradeApi's, UFTApi hands it on): an order of the book at
            // its price and prop. IncomeEnableBuyAsync (the same panel's buyable amount) shares its number with
            // another query: told apart by the code it names, it answers the lots of 100 the enable balance buys.
            functions[362220] = r =>
            {
                var order = Entrust(Account(r.Str("fund_account")), r.Str("exchange_type"), r.Str("stock_code"), r.Char("entrust_bs"), r.Int("entrust_amount"), r.Number("entrust_price"), r.Str("entrust_prop"));
                return new[] { new T2Row { { "entrust_no", order.No.ToString() }, { "init_date", order.Date } } };
            };
            Shared(362885, r => r.Str(F(1712)) != "", r =>
            {
                Listed(r.Str(F(1712)), r.Str(F(1002)), "");
                return new[] { new T2Row { { F(25326), Lots(EnableBalance(Account(r.Str(F(1032)))), r.Number(F(488))) } } };
            });
        }

        /// <summary>An order of the Secuprt order function: booked as any other (checked, filled at the last price),
        /// under the Secuprt business its lists and cancel take; one naming a meeting of the account is its vote (Vote).</summary>
        private T2Order Secuprt(string fundAccount, string exchangeType, string code, char bs, long amount, double price, string prop, string meeting) =>
            Meetings(Account(fundAccount)).Any(m => m.Seq == meeting) ? Vote(Account(fundAccount), meeting, code, price, amount, prop, exchangeType, SecuprtBusiness)
            : Entrust(Account(fundAccount), exchangeType, code, bs, amount, price, prop, booked: o => o.Business = SecuprtBusiness);

        /// <summary>The Secuprt orders (and money-market fund orders) of an account made within the dates (0: no bound).</summary>
        private IEnumerable<T2Order> Secuprts(string fundAccount, long start, long end) =>
            Account(fundAccount).Orders.Where(o => InSecuprtLists(o) && Between(o.Date, start, end));

        /// <summary>Whether the Secuprt lists show an order: a Secuprt one or a money-market fund's.</summary>
        private static bool InSecuprtLists(T2Order o) => o.Business == SecuprtBusiness || MoneyMarketProps.Contains(o.Prop);

        /// <summary>A row of the Secuprt order lists under their plain names.</summary>
        private T2Row SecuprtRow(string fundAccount, T2Order o, string position) => new T2Row
        {
            { "business_amount", o.BusinessAmount }, { "business_balance", o.BusinessAmount * o.BusinessPrice }, { "business_price", o.BusinessPrice }, { "entrust_amount", o.Amount },
            { "entrust_bs", o.Bs }, { "entrust_no", o.No.ToString() }, { "entrust_price", o.Price }, { "entrust_prop", o.Prop }, { "entrust_status", o.Status }, { "entrust_type", '0' },
            { "exchange_type", o.ExchangeType }, { "fund_account", fundAccount }, { "init_date", o.Date }, { "stock_account", StockAccount(fundAccount, o) }, { "stock_code", o.Code },
            { "stock_name", o.Name }, { "position_str", position }, { "withdraw_amount", o.WithdrawAmount }, { "branch_no", Account(fundAccount).BranchNo }, { "report_time", o.Time }
        };

        private IEnumerable<T2Row> SecuprtDeals(T2Request r) => Page(Account(r.Str("fund_account")).Deals.Where(d => InSecuprtLists(d.Order)), r, "position_str", "request_num",
            (d, position) => new T2Row
            {
                { "init_date", d.Order.Date }, { "business_id", d.SerialNo.ToString() }, { "entrust_no", d.Order.No.ToString() }, { "fund_account", r.Str("fund_account") },
                { "exchange_type", d.Order.ExchangeType }, { "stock_account", StockAccount(r.Str("fund_account"), d.Order) }, { "stock_code", d.Order.Code }, { "stock_name", d.Order.Name },
                { "entrust_bs", d.Order.Bs }, { "entrust_type", '0' }, { "entrust_prop", d.Order.Prop }, { "entrust_price", d.Order.Price }, { "entrust_amount", d.Order.Amount },
                { "business_price", d.Price }, { "business_amount", d.Amount }, { "real_type", '0' }, { "real_status", '0' }, { "business_balance", d.Price * d.Amount },
                { "business_time", d.Time }, { "position_str", position }
            });

        /// <summary>What of a listed fund the account may merge or split: its holding's enable amount.</summary>
        private long FundAmount(string fundAccount, string code) => Sellable(Account(fundAccount), Listed(code, "", "").Code);

        /// <summary>A merge ('1'), split or transfer ('2') of a listed fund, kept reported under its prop; none of no amount
        /// or of more than the account's enable amount of the fund. Its number comes back under the name the API reads.</summary>
        private IEnumerable<T2Row> FundOrder(string fundAccount, string exchangeType, string code, long amount, string prop, string transferCode, string numberName)
        {
            var account = Account(fundAccount);
            var fund = Listed(code, exchangeType, "");
            if (amount > Sellable(account, fund.Code)) throw new T2Refusal(T2StandInServer.ErrorBadAmount, $"The account {account.FundAccount} holds fewer than {amount} of {code}.");
            var order = Reported(account, fund, prop == "8G" ? '1' : '2', amount, prop, FundBusiness);
            transferCodes[order.No] = transferCode;
            return new[] { new T2Row { { numberName, order.No.ToString() } } };
        }

        /// <summary>The fund list's rows (333111, 362815): the account's merges, splits and transfers made within the dates (none asked: all).</summary>
        private IEnumerable<T2Row> FundOrders(T2Request r, string count)
        {
            var account = Account(r.Str("fund_account"));
            return Page(account.Orders.Where(o => o.Business == FundBusiness && Between(o.Date, r.Int(F(8856)), r.Int(F(6472)))), r, "position_str", count, (o, position) => new T2Row
            {
                { "entrust_no", o.No.ToString() }, { "allot_no", "" }, { "branch_no", account.BranchNo }, { "order_type", o.BusinessAmount }, { "business_amount", o.BusinessAmount },
                { "balance", 0d }, { "entrust_balance", 0d }, { "business_flag", 0 }, { "business_name", o.Prop }, { "client_id", account.ClientId }, { "curr_date", o.Date },
                { "curr_time", o.Time }, { "discount", 0d }, { "entrust_amount", o.Amount }, { "entrust_status", o.Status }, { "exchange_type", o.ExchangeType }, { "fare", 0d },
                { "fund_account", account.FundAccount }, { "report_time", o.Time }, { "return_code", "" }, { "return_info", "" }, { "stock_account", StockAccount(account.FundAccount, o) },
                { "stock_code", o.Code }, { "stock_name", o.Name }, { "trans_code", transferCodes[o.No] }, { "position_str", position }
            }, "page_flag");
        }
    }
}
