// Stand-in for the trading counter (see T2Counter.cs): the securities functions that UFTApi sends,
// and the menu-rights query that it sends as PTradeApi does. Plain field names are those the API
// writes; the others are asked of its hidden lookup (F).
using System;
using System.Collections.Generic;
using System.Linq;

namespace T2Sdk
{
    public sealed partial class T2Counter
    {
        private void AddSecuritiesFunctions()
        {
            // UFTApi.Login (LoginHelper.SecuLogin and CreditLogin) and FutuUFTApi.Login (FutuLogin):
            // the kind asked for stands under the asset property's name (the futures login's '9').
            functions[331100] = r =>
            {
                var account = Login(r.Str(F(8098)), r.Str(F(94)), r.Char(F(2732)));
                return new[] { new T2Row { { F(1690), account.BranchNo }, { F(1356), Today }, { F(3628), account.ClientId }, { F(3732), account.ClientName },
                    { F(1032), account.FundAccount }, { F(142), Guid.NewGuid().ToString("N") }, { F(2732), account.AssetProp } } };
            };
            // SwapApi.SwapLogin (LoginHelper.SwapLogin, in swap mode).
            functions[365100] = r =>
            {
                var account = Login(r.Str("fund_account"), r.Str("password"));
                return new[] { new T2Row { { "fund_account", account.FundAccount }, { "User_token", Guid.NewGuid().ToString("N") } } };
            };
            // UFTApi.StockAccountQry (the trade data's holder accounts).
            functions[331300] = r => Account(r.Str(F(1032))).StockAccounts.Where(a => Match(r.Str(F(1002)), a.Key))
                .Select(a => new T2Row { { F(1002), a.Key }, { F(4210), a.Value } });
            // UFTApi.EntrustAsync (333002) and WithdrawAsync (333017): the order panels, the split
            // orders and SecuUser.BatchWithdraw.
            functions[333002] = r =>
            {
                var order = Entrust(Account(r.Str("fund_account")), r.Str("exchange_type"), r.Str("stock_code"), r.Char("entrust_bs"), r.Int("entrust_amount"), r.Number("entrust_price"), r.Str("entrust_prop"));
                return new[] { new T2Row { { "entrust_no", order.No }, { "entrust_time", order.Time }, { "init_date", order.Date } } };
            };
            functions[333017] = r =>
            {
                Withdraw(Account(r.Str("fund_account")), r.Int("entrust_no"));
                return new[] { new T2Row { { "entrust_no", NextNo() } } };
            };
            // UFTApi.EntrustQryAsync, DealQryAsync, FundPositionQry and FundAvailablQry: the trade
            // data's order, deal, holding and fund queries.
            functions[333101] = r => Page(Account(r.Str("fund_account")).Orders.Where(o => Match(r.Str("exchange_type"), o.ExchangeType) && Match(r.Str("stock_code"), o.Code)),
                r, "position_str", "request_num", (o, position) => new T2Row
                {
                    { F(1002), o.ExchangeType }, { F(1032), r.Str("fund_account") }, { F(4210), StockAccount(r.Str("fund_account"), o) }, { F(1712), o.Code },
                    { F(1736), o.Name }, { F(394), o.Bs }, { F(1328), o.Prop }, { F(346), o.No.ToString() }, { F(456), o.Amount }, { F(488), o.Price },
                    { F(518), o.Status }, { F(550), o.BusinessAmount }, { F(1516), o.BusinessPrice }, { F(2756), o.WithdrawAmount },
                    { F(3222), o.Date }, { F(584), o.Time }, { F(1356), o.Date }, { F(3536), position }
                });
            functions[333102] = r => Page(Account(r.Str("fund_account")).Deals, r, "position_str", "request_num", (d, position) => new T2Row
            {
                { F(6678), d.SerialNo }, { F(26150), d.Order.Date }, { F(1002), d.Order.ExchangeType }, { F(1032), r.Str("fund_account") },
                { F(4210), StockAccount(r.Str("fund_account"), d.Order) }, { F(1712), d.Order.Code }, { F(1736), d.Order.Name }, { F(394), d.Order.Bs },
                { F(1516), d.Price }, { F(550), d.Amount }, { F(1204), d.Price * d.Amount }, { F(808), d.Time }, { F(1378), '0' }, { F(1400), '0' },
                { F(346), d.Order.No.ToString() }, { F(1328), d.Order.Prop }, { F(740), d.SerialNo.ToString() }, { F(3536), position }
            });
            functions[333104] = r =>
            {
                var account = Account(r.Str("fund_account"));
                return Page(account.Holdings.Values.Where(h => h.Amount != 0 && Match(r.Str("exchange_type"), h.ExchangeType) && Match(r.Str("stock_code"), h.Code)),
                    r, "position_str", "request_num", (h, position) => new T2Row
                    {
                        { F(1032), account.FundAccount }, { F(1002), h.ExchangeType }, { F(4210), account.StockAccounts.TryGetValue(h.ExchangeType, out var holder) ? holder : "" },
                        { F(1712), h.Code }, { F(1736), Code(h.Code).Name }, { F(16054), h.Amount }, { F(7028), h.Amount }, { F(6768), EnableAmount(account, h) },
                        { F(13388), LastPrice(h.Code) }, { F(13336), h.CostPrice }, { F(13360), h.Amount * LastPrice(h.Code) },
                        { F(16112), h.Amount * h.CostPrice }, { F(13464), h.Amount * (LastPrice(h.Code) - h.CostPrice) }, { F(3536), position }
                    });
            };
            functions[332255] = r =>
            {
                var account = Account(r.Str(F(1032)));
                double market = account.MarketValue(this);
                return new[] { new T2Row { { F(3650), "0" }, { F(5784), account.Balance }, { F(5818), EnableBalance(account) }, { F(15996), EnableBalance(account) },
                    { F(13360), market }, { F(13934), account.Balance + market }, { F(28132), account.Balance } } };
            };
            // PTradeApi.QueryAcquireMenu (SecuUser.LoadUserMenu): the account's menu ids, each group
            // a one-character site and each id under it that site and one character more.
            functions[362603] = r =>
            {
                const string sites = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
                var account = Account(r.Str("100") == "" ? r.Str("fund_account") : r.Str("100"));
                var rows = new List<T2Row>();
                for (int g = 0; g < account.Menus.Count; g++)
                {
                    string site = sites[g].ToString();
                    rows.Add(new T2Row { { "menu_id", account.Menus[g].Key }, { "menu_name", account.Menus[g].Key }, { "menu_site", site }, { "company_name", "" } });
                    rows.AddRange(account.Menus[g].Value.Select((id, i) => new T2Row { { "menu_id", id }, { "menu_name", id }, { "menu_site", site + sites[i] }, { "company_name", "" } }));
                }
                return rows;
            };
        }

        private string StockAccount(string fundAccount, T2Order order) => Account(fundAccount).StockAccounts.TryGetValue(order.ExchangeType, out var holder) ? holder : "";

        /// <summary>The funds less what the reported buys hold back.</summary>
        private static double EnableBalance(T2Account account) => account.Balance - account.Orders.Where(o => o.Status == '2' && o.Bs == '1').Sum(o => o.Amount * o.Price);

        /// <summary>The holding less what the reported sells hold back.</summary>
        private static long EnableAmount(T2Account account, T2Holding holding) => holding.Amount - account.Orders.Where(o => o.Status == '2' && o.Bs == '2' && o.Code == holding.Code).Sum(o => o.Amount);
    }
}
