// Stand-in for the trading counter (see T2Counter.cs): the functions of the services beside the
// order panels, under the plain names their APIs write: the OTC fund subscription (OTCApi), the T+0
// schemes (063, sent as PTradeApi sends them) and the borrowing intention order (IntentionApi).
using System.Collections.Generic;
using System.Linq;

namespace T2Sdk
{
    public sealed partial class T2Counter
    {
        private void AddServiceFunctions()
        {
            // OTCApi.SecumSubcribe (the OTC order panel's subscription): the amount leaves the funds
            // and buys shares of the product at 1.00 each, which the share query (QuerySecumShare) lists.
            functions[362939] = r =>
            {
                var account = Account(r.Str("fund_account"));
                double amount = r.Number("entrust_balance");
                if (amount <= 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The subscription amount must be positive.");
                account.Balance -= amount;
                if (!account.Shares.TryGetValue(r.Str("prod_code"), out var share))
                {
                    account.Shares[r.Str("prod_code")] = share = new T2Holding { Code = r.Str("prod_code"), ExchangeType = r.Str("prodta_no"), CostPrice = 1 };
                }
                share.Amount += (long)amount;
                return new[] { new T2Row { { "init_date", Today }, { "serial_no", NextNo() }, { "allot_no", "" } } };
            };
            functions[362948] = r => Page(Account(r.Str("fund_account")).Shares.Values.Where(h => Match(r.Str("prod_code"), h.Code)), r, "position_str", "query_request_num", (h, position) => new T2Row
            {
                { "prodta_no", h.ExchangeType }, { "prod_code", h.Code }, { "prod_name", h.Code }, { "current_amount", h.Amount }, { "enable_amount", h.Amount },
                { "cost_price", h.CostPrice }, { "market_value", (double)h.Amount }, { "position_str", position }
            });
            // PTradeApi.StrategySchemeEntrust (063's scheme dialog): a T+0 scheme numbered, with a
            // running detail ('1') for each stock of its list, answered in a list of the same kind.
            functions[362504] = r =>
            {
                var account = Account(r.Str("fund_account"));
                var scheme = new T2Scheme { No = NextNo().ToString(), Name = r.Str("scheme_name"), StrategyNo = (int)r.Int("strategy_no"), Date = Today };
                foreach (var stock in r.Rows("scheme_stock_list"))
                {
                    scheme.Details.Add(new T2Order { No = NextNo(), Code = stock.Str("scheme_code"), ExchangeType = stock.Str("exchange_type"), Amount = stock.Int("report_amount"), Bs = stock.Char("entrust_bs"), Status = '1', Date = Today });
                }
                account.Schemes.Add(scheme);
                var result = scheme.Details.Select(d => new T2Row { { "scheme_code", d.Code }, { "exchange_type", d.ExchangeType }, { "scheme_detail_no", d.No.ToString() }, { "scheme_detail_status", d.Status } }).ToList();
                return new[] { new T2Row { { "scheme_no", scheme.No }, { "scheme_status", '1' }, { "scheme_stock_result", result.Count > 0 ? T2StandInServer.Pack(result) : new byte[0] } } };
            };
            // PTradeApi.QueryStrategySchemeInfo and QueryStrategySchemeDetail (T0TradeService): the
            // account's schemes of a strategy, and their details.
            functions[362502] = r => Page(Account(r.Str("fund_account")).Schemes.Where(s => r.Int("strategy_no") == 0 || s.StrategyNo == r.Int("strategy_no")), r, "position_str", "request_num", (s, position) => new T2Row
            {
                { "init_date", s.Date }, { "scheme_no", s.No }, { "scheme_name", s.Name }, { "scheme_status", '1' }, { "strategy_no", s.StrategyNo }, { "position_str", position }
            });
            functions[362503] = r => Page(Account(r.Str("fund_account")).Schemes.Where(s => Match(r.Str("scheme_no"), s.No)).SelectMany(s => s.Details.Select(d => new KeyValuePair<T2Scheme, T2Order>(s, d))),
                r, "position_str", "request_num", (p, position) => new T2Row
                {
                    { "init_date", p.Value.Date }, { "scheme_no", p.Key.No }, { "strategy_no", p.Key.StrategyNo }, { "exchange_type", p.Value.ExchangeType }, { "scheme_code", p.Value.Code },
                    { "scheme_detail_no", p.Value.No.ToString() }, { "scheme_detail_status", p.Value.Status }, { "report_amount", p.Value.Amount }, { "sell_amount", p.Value.BusinessAmount },
                    { "entrust_bs", p.Value.Bs }, { "position_str", position }
                });
            // IntentionApi.IntentionEntrust (008's borrowing order panel): an intention to borrow or
            // lend a stock, numbered.
            functions[363100] = r =>
            {
                Account(r.Str("fund_account"));
                if (r.Int("entrust_amount") < 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The order amount must not be negative.");
                return new[] { new T2Row { { "order_id", NextNo().ToString() } } };
            };
        }
    }
}
