// Stand-in for the trading counter (see T2Counter.cs): the credit (margin) functions that UFTApi
// sends for a credit account (CreUser, CreTradeData, the margin order and repay panels), and PTradeApi's
// credit funds (362819) and enable amount (362827) queries, each under the names its API writes and reads.
using System.Linq;

namespace T2Sdk
{
    public sealed partial class T2Counter
    {
        private void AddCreditFunctions()
        {
            // UFTApi.NormalEntrust (MarginEntrust, and MarginEntrustAsync for the split orders) and
            // MarginWithdraw: a margin order of any credit type (entrust_type) and cash group, and its cancel.
            functions[335002] = r =>
            {
                var order = Entrust(Account(r.Str("fund_account")), r.Str("exchange_type"), r.Str("stock_code"), r.Char("entrust_bs"), r.Int("entrust_amount"), r.Number("entrust_price"),
                    r.Str("entrust_prop"), "credit", r.Char("entrust_type"), o => o.CashGroup = r.Char("cash_group_prop"));
                return new[] { new T2Row { { "entrust_no", order.No }, { "entrust_time", order.Time }, { "init_date", order.Date } } };
            };
            functions[335004] = functions[333017];
            // UFTApi.InputConfirm (the margin order panels' confirm of a code): answered from the
            // data file's [codes] as the stock code lookup (333000) is.
            functions[335000] = functions[333000];

            // UFTApi.MarginCashReturn and MarginSecuReturn: a repayment in cash, which takes no more than is
            // owed (one with nothing owed, or more than the enable balance, is refused), and one in shares. The
            // return of shares is an order of the book: reported, its shares held back from sale, and
            // cancellable while open (the counter settles it at the day's clearing, which the stand-in never reaches).
            functions[335510] = r =>
            {
                var account = Account(r.Str("fund_account"));
                double amount = r.Number("occur_balance");
                if (amount <= 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The repayment must be positive.");
                if (account.Debt <= 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The account owes nothing to repay.");
                amount = System.Math.Min(amount, account.Debt);
                if (amount > EnableBalance(account)) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The repayment is more than the enable balance.");
                account.Debt -= amount;
                // Listed among the account's flows (T2Counter.Account.cs), and paid to its compacts (T2Counter.MarginQueries.cs).
                return new[] { new T2Row { { "entrust_no", Flow(account, "repay", "直接还款", -amount).No }, { "init_date", Today } } };
            };
            functions[335511] = r =>
            {
                var order = Reported(Account(r.Str("fund_account")), r.Str("stock_code"), '2', r.Int("entrust_amount"), r.Str("entrust_prop"), "credit");
                return new[] { new T2Row { { "entrust_no", order.No }, { "init_date", Today } } };
            };
            // UFTApi.PositionQryAsync, MarginEntrustQryAsync, MarginDealQry and CreditAssetQry: the
            // credit trade data's holdings, orders (not the refinancing applies; of the cash group asked, all when none is; an order's
            // report number its number, as its returns carry it), deals and credit assets.
            functions[335102] = r =>
            {
                var account = Account(r.Str("fund_account"));
                return Page(account.Holdings.Values.Where(h => h.Amount != 0 && Match(r.Str("stock_code"), h.Code)), r, "position_str", "request_num", (h, position) => new T2Row
                {
                    { "fund_account", account.FundAccount }, { "exchange_type", h.ExchangeType }, { "stock_account", account.StockAccounts.TryGetValue(h.ExchangeType, out var holder) ? holder : "" },
                    { "stock_code", h.Code }, { "stock_name", Code(h.Code).Name }, { "current_amount", h.Amount }, { "hold_amount", h.Amount }, { "enable_amount", EnableAmount(account, h) },
                    { "last_price", LastPrice(h.Code) }, { "cost_price", h.CostPrice }, { "market_value", h.Amount * LastPrice(h.Code) }, { "cost_balance", h.Amount * h.CostPrice },
                    { "income_balance", h.Amount * (LastPrice(h.Code) - h.CostPrice) }, { "position_str", position }
                });
            };
            functions[335103] = r => Page(Account(r.Str("fund_account")).Orders.Where(o => InOrderList(o) && Match(r.Str("cash_group_prop"), o.CashGroup.ToString())), r, "position_str", "request_num", (o, position) => new T2Row
            {
                { "exchange_type", o.ExchangeType }, { "fund_account", r.Str("fund_account") }, { "stock_account", StockAccount(r.Str("fund_account"), o) }, { "stock_code", o.Code },
                { "stock_name", o.Name }, { "entrust_bs", o.Bs }, { "entrust_prop", o.Prop }, { "entrust_type", o.Flag }, { "entrust_no", o.No.ToString() }, { "report_no", o.No }, { "entrust_amount", o.Amount },
                { "entrust_price", o.Price }, { "entrust_status", o.Status }, { "business_amount", o.BusinessAmount }, { "business_price", o.BusinessPrice },
                { "init_date", o.Date }, { "entrust_time", o.Time }, { "report_time", o.Time }, { "cash_group_prop", o.CashGroup }, { "position_str", position }
            });
            functions[335104] = r => Page(Account(r.Str("fund_account")).Deals, r, "position_str", "request_num", (d, position) => new T2Row
            {
                { "serial_no", d.SerialNo }, { "exchange_type", d.Order.ExchangeType }, { "stock_account", StockAccount(r.Str("fund_account"), d.Order) }, { "stock_code", d.Order.Code },
                { "stock_name", d.Order.Name }, { "entrust_bs", d.Order.Bs }, { "business_price", d.Price }, { "business_amount", d.Amount }, { "business_balance", d.Price * d.Amount },
                { "business_time", d.Time }, { "real_type", '0' }, { "real_status", '0' }, { "entrust_no", d.Order.No.ToString() }, { "entrust_prop", d.Order.Prop },
                { "business_id", d.SerialNo.ToString() }, { "position_str", position }
            });
            // PTradeApi.QueryMarginCapital (which UFTApi hands the credit funds query to): the
            // credit account's funds, under the names of its hidden lookup (F).
            functions[362819] = r =>
            {
                var account = Account(r.Str(F(1032)));
                double market = account.MarketValue(this);
                return new[] { new T2Row { { F(5784), account.Balance }, { F(5818), EnableBalance(account) }, { F(13360), market }, { F(13934), account.Balance + market },
                    { F(28132), account.Balance }, { F(35234), account.Debt }, { F(35204), account.Debt } } };
            };
            functions[335504] = r =>
            {
                var account = Account(r.Str("fund_account"));
                double slo = ShortDebt(account);
                return new[] { new T2Row { { "fin_max_quota", account.Quota }, { "fin_enable_quota", account.Quota - account.Debt }, { "fin_used_quota", account.Debt },
                    { "fin_compact_balance", account.Debt }, { "total_debit", account.Debt + slo }, { "assure_asset", account.Balance + account.MarketValue(this) },
                    { "enable_bail_balance", EnableBalance(account) }, { "assure_enbuy_balance", EnableBalance(account) }, { "slo_enable_quota", 0d }, { "slo_used_quota", slo } } };
            };
            // UFTApi.MarginEntransAmountQry (335512, its fields under numbers) and PTradeApi.QueryMarginEntransAmount (362827, plain
            // names): what the repay panel's return of shares and the collateral transfer's move out, each a sell ('2'), may take of a
            // code: the holding's enable amount (another side moves none out), and the shares that the account's short sales (its
            // compacts of type '1', T2Counter.MarginQueries.cs) owe of it. A code the data file does not list, or an account that is
            // no credit account of the counter, is refused.
            functions[335512] = r =>
            {
                var account = accounts.TryGetValue(r.Str("1032", "fund_account"), out var credit) && credit.Kind == "credit" ? credit
                    : throw new T2Refusal(ErrorNoAccount, $"No credit account {r.Str("1032", "fund_account")}.");
                var code = Listed(r.Str("1712", "stock_code"), r.Str("1002", "exchange_type"));
                long enable = r.Char("394", "entrust_bs") == '2' ? Sellable(account, code.Code) : 0;
                long owed = ShortOwed(account, code.Code);
                return new[] { new T2Row { { "6768", enable }, { "38410", owed }, { "enable_amount", enable }, { "CN13", owed } } };
            };
            functions[362827] = functions[335512];
            // PTradeApi.QueryCrdtAssureEnable (the collateral transfer's move in, the window message's; its fields under the lookup's
            // names): what the cash account named holds of a listed code and may move into the credit account, its enable amount.
            functions[362920] = r => new[] { new T2Row { { F(6768), Sellable(Account(r.Str(F(1032))), Listed(r.Str(F(1712)), r.Str(F(1002))).Code) } } };
        }
    }
}
