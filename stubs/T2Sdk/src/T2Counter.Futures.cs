// Stand-in for the trading counter (see T2Counter.cs): the futures functions that FutuUFTApi sends
// (LoginHelper.FutuLogin, which logs in through 331100 as the securities login does, and logs it
// through 370900; the futures trade data, the futures order panel and the baskets): the order under
// its hidden lookup (F), the cancel and the queries under their plain names.
using System.Linq;

namespace T2Sdk
{
    public sealed partial class T2Counter
    {
        /// <summary>The key of the holding an order fills: its code, but a futures short's (opened by a sell, closed by a buy) apart
        /// from the long, so that a contract's long and short are two holdings (the short's amount negative).</summary>
        private static string HoldingKey(string code, string business, char bs, char flag) => business == "futures" && (bs == '2') == (flag == '1' || flag == 'O') ? code + " short" : code;

        /// <summary>The margin a holding stands for at the last price: its value times its code's margin rate (the data file's margin line, 1 without one).</summary>
        private double HeldMargin(T2Holding h) => System.Math.Abs(h.Amount) * LastPrice(h.Code) * Code(h.Code).Unit * Code(h.Code).Margin;

        /// <summary>A holding's profit at the last price against its cost price (a short's grows as the price falls).</summary>
        private double Profit(T2Holding h) => h.Amount * (LastPrice(h.Code) - h.CostPrice) * Code(h.Code).Unit;

        /// <summary>What a holding cost: its cost price times its amount (a short's unsigned) times its code's units.</summary>
        private double Cost(T2Holding h) => h.CostPrice * System.Math.Abs(h.Amount) * Code(h.Code).Unit;

        private void AddFuturesFunctions()
        {
            // FutuUFTApi.Entrust: a futures order, opened or closed (futures_direction), answered as booked: its fill
            // comes after the answer, pushed (PushReturns).
            functions[338202] = r =>
            {
                char booked = '\0';
                var order = Entrust(Account(r.Str(F(1032))), r.Str(F(292)), r.Str(F(324)), r.Char(F(394)), r.Int(F(456)), r.Number(F(4306)), r.Str(F(1328)), "futures", r.Char(F(418)), o => booked = o.Status);
                return new[] { new T2Row { { F(346), order.No.ToString() }, { F(584), order.Time.ToString() }, { F(518), booked } } };
            };
            // FutuUFTApi.FutuWithdraw (Withdraw, and WithdrawAsync for the baskets): the cancelled
            // order's status and the amount taken back.
            functions[338217] = r =>
            {
                var order = Withdraw(Account(r.Str("fund_account")), r.Int("entrust_no"));
                return new[] { new T2Row { { "entrust_status", order.Status }, { "withdraw_amount", order.WithdrawAmount } } };
            };
            // FutuUFTApi.FutuLoginLogInsert (the futures login and logout log), its fund account
            // under "1206": an account the counter knows is answered, with the log's number.
            functions[370900] = r => new[] { new T2Row { { "1206", Account(r.Str("1206")).FundAccount }, { "serial_no", NextNo() } } };
            // FutuUFTApi.FutuSubscribe2 (FutuUFTTradeData, after its login, each reconnection and while no
            // heartbeat comes): the account's pushes of the issue type in item 53 (PushReturns), which the
            // server keeps for the connection, once; nothing comes back.
            functions[620001] = r => NoneOf(r.Str("fund_account"));
            // FutuUFTApi.QryBalance, QryEntrust, QryDeal, QryHold and QryContractCode.
            functions[338300] = r =>
            {
                // What the holdings hold of margin at the last price.
                var account = Account(r.Str("fund_account"));
                double margin = account.Holdings.Values.Sum(HeldMargin);
                return new[] { new T2Row { { "v_money_type", "0" }, { "fund_balance", account.Balance }, { "fund_asset", account.Balance + margin },
                    { "hold_banlance", margin }, { "fund_in", 0d }, { "fund_out", 0d }, { "hold_profit", 0d }, { "drop_profit", 0d } } };
            };
            functions[338301] = r => Page(Account(r.Str("fund_account")).Orders.Where(o => Match(r.Str("futu_code"), o.Code)), r, "position_str", "request_num", (o, position) => new T2Row
            {
                { "exchange_type", o.ExchangeType }, { "futu_code", o.Code }, { "entrust_no", o.No.ToString() }, { "hedge_type", '0' }, { "entrust_bs", o.Bs }, { "futures_direction", o.Flag },
                { "entrust_amount", o.Amount }, { "entrust_price", o.Price }, { "entrust_status", o.Status }, { "business_amount", o.BusinessAmount },
                { "business_balance", o.BusinessAmount * o.BusinessPrice * Code(o.Code).Unit }, { "entrust_time", o.Time.ToString() }, { "error_message", "" }, { "position_str", position }
            });
            functions[338302] = r => Page(Account(r.Str("fund_account")).Deals, r, "position_str", "query_request_num", (d, position) => new T2Row
            {
                { "exchange_type", d.Order.ExchangeType }, { "v_contract_code", d.Order.Code }, { "business_id", d.SerialNo.ToString() }, { "hedge_type", '0' }, { "entrust_bs", d.Order.Bs },
                { "futures_direction", d.Order.Flag }, { "business_price", d.Price }, { "business_amount", d.Amount }, { "entrust_no", d.Order.No.ToString() }, { "business_time", d.Time },
                { "position_str", position }
            });
            functions[338303] = r => Page(Account(r.Str("fund_account")).Holdings.Values.Where(h => h.Amount != 0), r, "position_str", "request_num", (h, position) => new T2Row
            {
                { "exchange_type", h.ExchangeType }, { "futu_code", h.Code }, { "entrust_bs", h.Amount > 0 ? '1' : '2' }, { "enable_amount", System.Math.Abs(h.Amount) },
                { "prize_enable_amount", 0L }, { "today_enable_amount", 0L }, { "bid_enable_amount", System.Math.Abs(h.Amount) }, { "hedge_type", '0' },
                { "basic_price", h.CostPrice }, { "hedge_profit_ratio1", LastPrice(h.Code) }, { "xyy1", HeldMargin(h) },
                { "hiss_assure_income", Profit(h) }, { "position_str", position }
            });
            // FutuUFTApi.QryMarginRate (FutuUFTTradeData's contracts): each futures contract's margin
            // rate (the data file's margin line), a row for its long side ('1') and one for its short
            // side ('2'), of the speculative hedge type ('0').
            functions[338305] = r =>
            {
                Account(r.Str("fund_account"));
                return Page(codes.Values.Where(c => c.Kind == "futures").SelectMany(c => new[] { (Code: c, Bs: '1'), (Code: c, Bs: '2') }), r, "position_str", "request_num", (x, position) => new T2Row
                {
                    { "futu_code", x.Code.Code }, { "hedge_type", '0' }, { "entrust_bs", x.Bs }, { "warranty_quota", x.Code.Margin }, { "position_str", position }
                });
            };
            // FutuUFTApi.QryHisEntrust and QryHisDeal (the history order and deal screens through
            // HSCompany): the account's futures orders and their deals made within the dates asked, paged.
            functions[339852] = r =>
            {
                var account = Account(r.Str("fund_account"));
                return Page(account.Orders.Where(o => o.Business == "futures" && Between(o.Date, r.Int("begin_date"), r.Int("end_date"))), r, "position_str", "request_num", (o, position) => new T2Row
                {
                    { "init_date", o.Date }, { "fund_account", account.FundAccount }, { "client_name", account.ClientName }, { "futures_account", StockAccount(account.FundAccount, o) },
                    { "futu_code", o.Code }, { "money_type", "0" }, { "report_time", o.Time }, { "amount_per_hand", Code(o.Code).Unit }, { "exchange_type", o.ExchangeType },
                    { "entrust_no", o.No.ToString() }, { "hedge_type", '0' }, { "entrust_bs", o.Bs }, { "futures_direction", o.Flag }, { "entrust_price", o.Price },
                    { "entrust_status", o.Status }, { "business_amount", o.BusinessAmount }, { "business_balance", o.BusinessAmount * o.BusinessPrice * Code(o.Code).Unit },
                    { "entrust_amount", o.Amount }, { "withdraw_amount", o.WithdrawAmount }, { "entrust_type", '0' }, { "entrust_prop", o.Prop }, { "entrust_time", o.Time },
                    { "position_str", position }
                });
            };
            functions[339853] = r =>
            {
                var account = Account(r.Str("fund_account"));
                return Page(account.Deals.Where(d => d.Order.Business == "futures" && Between(d.Order.Date, r.Int("begin_date"), r.Int("end_date"))), r, "position_str", "request_num", (d, position) => new T2Row
                {
                    { "init_date", d.Order.Date }, { "business_no", d.SerialNo }, { "entrust_no", d.Order.No.ToString() }, { "exchange_type", d.Order.ExchangeType }, { "fund_account", account.FundAccount },
                    { "futu_code", d.Order.Code }, { "money_type", "0" }, { "hedge_type", '0' }, { "entrust_bs", d.Order.Bs }, { "business_price", d.Price }, { "contract_unit", Code(d.Order.Code).Unit },
                    { "business_time", d.Time }, { "business_amount", d.Amount }, { "business_fare", 0d }, { "business_id", d.SerialNo.ToString() }, { "position_str", position }
                });
            };
            functions[330851] = r => Page(codes.Values.Where(c => c.Kind == "futures" && Match(r.Str("exchange_type"), c.ExchangeType) && Match(r.Str("v_contract_code"), c.Code)),
                r, "position_str", "query_request_num", (c, position) => new T2Row
                {
                    { "contractcode", c.Code }, { "contractcodename", c.Name }, { "exchangetype", c.ExchangeType }, { "multiplier", c.Unit }, { "pricetick", c.PriceTick },
                    { "expiredate", c.ExpireDate }, { "position_str", position }
                });
        }
    }
}
