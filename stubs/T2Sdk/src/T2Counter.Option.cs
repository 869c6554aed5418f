// Stand-in for the trading counter (see T2Counter.cs): the option functions that OptionPTradeApi
// sends (LoginHelper.OptionLogin, the option trade data and the option order panel), each read and
// answered under the names that API uses for it: camelCase, PascalCase, plain numbers, or its hidden
// lookup (F).
using System.Collections.Generic;
using System.Linq;

namespace T2Sdk
{
    public sealed partial class T2Counter
    {
        private void AddOptionFunctions()
        {
            // OptionPTradeApi.LoginAsync: its values stand one field later than its names, so the
            // account comes under ver_no and the password under s_version_no.
            functions[362100] = r =>
            {
                var account = Login(r.Str("ver_no"), r.Str("s_version_no"));
                return new[] { new T2Row { { "branch_no", account.BranchNo }, { "init_date", Today }, { "client_id", account.ClientId }, { "client_name", account.ClientName },
                    { "fund_account", account.FundAccount }, { "user_token", System.Guid.NewGuid().ToString("N") }, { "asset_prop", account.AssetProp } } };
            };
            // OptionPTradeApi.StockAccountQryReq (OptionTradeData.QueryOptionStockAccount).
            functions[362817] = r => Account(r.Str(F(1032))).StockAccounts.Where(a => Match(r.Str(F(1002)), a.Key))
                .Select(a => new T2Row { { F(1002), a.Key }, { F(4210), a.Value } });
            // OptionPTradeApi.OptionQryOptionCode (OptionTradeData.QueryOptionCodes): the option
            // contracts of the data file, paged by the last row's entrustNo.
            functions[362843] = r => Page(codes.Values.Where(c => c.Kind == "options" && Match(r.Str("exchangeType"), c.ExchangeType) && Match(r.Str("optionCode"), c.Code)),
                r, "entrustNo", "moduleClass", (c, position) => new T2Row
                {
                    { "exchangeType", c.ExchangeType }, { "optionCode", c.Code }, { "contractCode", c.Code }, { "optionName", c.Name }, { "amountPerHand", c.Unit },
                    { "beginDate", Today }, { "endDate", Today }, { "entrustNo", position }
                }, "pageflag");
            // OptionPTradeApi.OptionEntrust (camelCase) and EntrustAsync (362400 too, naming the
            // account by its holder account): an option order, opened or closed. The awaited caller
            // reads the number under title_status, the numbered one under entrust_no.
            functions[362400] = r =>
            {
                var order = Entrust(Account(r.Str("fundAccount", "fund_account"), r.Str("shareholderID", "stock_account")), r.Str("exchangeType", "exchange_type"),
                    r.Str("optionCode", "stock_code"), r.Char("entrustBS", "entrust_bs"), r.Int("entrustAmount", "entrust_amount"), r.Number("entrustPrice", "entrust_price"),
                    r.Str("entrustProp", "entrust_prop"), "option", r.Char("entrustOC", "entrust_oc"));
                return new[] { new T2Row { { "entrust_no", order.No }, { "title_status", order.No.ToString() }, { "init_date", order.Date }, { "entrust_time", order.Time } } };
            };
            // OptionPTradeApi.OptionQryEntrust, ReqOptionQryDeal, ReqOptionQryAsset and
            // QryPositionAsync: the option trade data's orders, deals, funds and positions.
            functions[362844] = r => Page(Account(r.Str(F(1032))).Orders, r, F(3536), F(6116), (o, position) => new T2Row
            {
                { F(1356), o.Date }, { F(346), o.No.ToString() }, { F(1002), o.ExchangeType }, { F(1032), r.Str(F(1032)) }, { F(1060), o.Code }, { F(394), o.Bs },
                { F(1086), o.Flag }, { F(1110), '0' }, { F(456), o.Amount }, { F(1138), o.Price }, { F(550), o.BusinessAmount }, { F(1240), o.BusinessPrice },
                { F(2756), o.WithdrawAmount }, { F(518), o.Status }, { F(3222), o.Date }, { F(584), o.Time }, { F(1280), o.Time }, { F(1328), o.Prop }, { F(3536), position }
            }, F(17582));
            functions[362845] = r => Page(Account(r.Str("FundAccount", F(1032))).Deals, r, "position_str", "request_num", (d, position) => new T2Row
            {
                { "InitDate", d.Order.Date }, { "ExchangeType", d.Order.ExchangeType }, { "FundAccount", r.Str("FundAccount", F(1032)) }, { "OptionCode", d.Order.Code },
                { "EntrustBS", d.Order.Bs }, { "EntrustOC", d.Order.Flag }, { "CoveredFlag", '0' }, { "EntrustNo", d.Order.No.ToString() }, { "BusinessId", d.SerialNo.ToString() },
                { "BusinessAmount", d.Amount }, { "BusinessPrice", d.Price }, { "BusinessTime", d.Time }
            });
            functions[362846] = r =>
            {
                var account = Account(r.Str("FundAccount", F(1032)));
                return new[] { new T2Row { { "FundAccount", account.FundAccount }, { "MoneyType", "0" }, { "FundEquity", account.Balance }, { "EnableBalance", EnableBalance(account) },
                    { "WithdrawBalance", EnableBalance(account) }, { "OptionsMarketValue", account.MarketValue(this) }, { "Equity", account.Balance + account.MarketValue(this) } } };
            };
            functions[362847] = r =>
            {
                var account = Account(r.Str("1032"));
                return Page(account.Holdings.Values.Where(h => h.Amount != 0), r, "3536", "6116", (h, position) => new T2Row
                {
                    { "1032", account.FundAccount }, { "1002", h.ExchangeType }, { "1060", h.Code }, { "16026", h.Amount > 0 ? '0' : '1' }, { "394", h.Amount > 0 ? '1' : '2' },
                    { "1110", '0' }, { "21378", (double)System.Math.Abs(h.Amount) }, { "21412", (double)System.Math.Abs(h.Amount) }, { "21762", h.CostPrice * System.Math.Abs(h.Amount) * Code(h.Code).Unit },
                    { "20700", h.Amount * LastPrice(h.Code) * Code(h.Code).Unit }, { "3536", position }
                }, "17582");
            };
        }
    }
}
