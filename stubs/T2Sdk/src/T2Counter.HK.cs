// Stand-in for the trading counter (see T2Counter.cs): the Hong Kong connect functions that UFTApi
// sends (under the plain names it writes and reads) and PTradeApi sends (under its hidden lookup's
// names, F, or the plain names of its queries): the code check, the buyable amount, the order and its
// cancel, the price bands, the funds and the order and deal queries of 074's Hong Kong connect panel
// and screens, the trade data and the tools' Hong Kong rows. Its orders (of the codes of exchange type
// "G" or "H") enter the same book as the others, and its price bands and board lots are those of the
// data file's [hkconnect] section.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace T2Sdk
{
    public sealed partial class T2Counter
    {
        /// <summary>The data file's section of the Hong Kong connect board lots and price bands.</summary>
        private const string HKSection = "hkconnect";

        /// <summary>The shares of a board lot of each Hong Kong connect code (lot lines).</summary>
        private readonly Dictionary<string, long> hkLots = new Dictionary<string, long>();

        /// <summary>The price bands of each spread type (spread lines), in the file's order.</summary>
        private readonly List<(char Type, double Begin, double End, double Step)> hkSpreads = new List<(char, double, double, double)>();

        /// <summary>A line of [hkconnect]: "lot.code = shares of a board lot", or "spread.type = begin end step; …".</summary>
        private void HKConnect(string key, string value)
        {
            if (key.StartsWith("lot.")) hkLots[key.Substring(4)] = long.Parse(value, CultureInfo.InvariantCulture);
            else if (key.StartsWith("spread."))
            {
                foreach (var band in value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(b => b.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)))
                {
                    hkSpreads.Add((key[7], Number(band[0]), Number(band[1]), Number(band[2])));
                }
            }
        }

        private void AddHKFunctions()
        {
            // HKInputConfirm (the panel's code check, 028 HSCompany.GetHKStockInfo): a Hong Kong
            // connect code of the data file, its limits a tenth either side of its last price, its
            // board lot for a buy and a sell, and what of it the account may sell.
            functions[332710] = r =>
            {
                var c = HKConfirm(r.Str("fund_account"), r.Str("stock_code"), r.Str("exchange_type"));
                return new[] { new T2Row { { "exchange_type", c.Code.ExchangeType }, { "stock_code", c.Code.Code }, { "stock_name", c.Code.Name }, { "stock_type", "0" }, { "money_type", "0" },
                    { "last_price", c.Code.LastPrice }, { "up_price", c.Up }, { "down_price", c.Down }, { "buy_unit", c.Lot }, { "sell_unit", c.Lot }, { "enable_amount", c.Enable } } };
            };
            functions[362835] = r =>
            {
                var c = HKConfirm(r.Str(F(1032)), r.Str(F(1712)), r.Str(F(1002)));
                return new[] { new T2Row { { F(1002), c.Code.ExchangeType }, { F(1712), c.Code.Code }, { F(1736), c.Code.Name }, { F(1760), "0" }, { F(3650), "0" },
                    { F(13388), c.Code.LastPrice }, { F(24486), c.Up }, { F(24506), c.Down }, { F(31310), c.Lot }, { F(42798), c.Lot }, { F(6768), c.Enable }, { F(6194), c.Lot } } };
            };
            // QueryHKEnableBuy (the panel's buyable amount): the board lots that the funds buy at
            // the price, and what of the code the account may sell.
            functions[332711] = r => new[] { new T2Row { { "enable_amount", HKBuyable(Account(r.Str("fund_account")), r.Str("stock_code"), r.Str("exchange_type"), r.Number("entrust_price")) } } };
            functions[362836] = r =>
            {
                var account = Account(r.Str(F(1032)));
                long buyable = HKBuyable(account, r.Str(F(1712)), r.Str(F(1002)), r.Number(F(488)));
                return new[] { new T2Row { { F(6768), r.Char(F(394)) == '2' ? Sellable(account, r.Str(F(1712))) : buyable }, { F(25326), buyable },
                    { F(25364), Sellable(account, r.Str(F(1712))) }, { F(5818), EnableBalance(account) } } };
            };
            // HKEntrust (the panel's order, awaited) and HKEntrustAsync (the tools' Hong Kong rows,
            // request-numbered; PTradeApi's under the lookup's names): an order of the book, filled at
            // the last price as the others are; none of a code of another exchange.
            functions[332712] = r =>
            {
                var order = HKEntrust(Account(r.Str("fund_account")), r.Str("exchange_type"), r.Str("stock_code"), r.Char("entrust_bs"), r.Int("entrust_amount"), r.Number("entrust_price"), r.Str("entrust_prop"));
                return new[] { new T2Row { { "ENTRUST_NO", order.No.ToString() }, { "INIT_DATE", order.Date }, { "ENTRUST_TIME", order.Time } } };
            };
            functions[362211] = r =>
            {
                var order = HKEntrust(Account(r.Str(F(1032))), r.Str(F(1002)), r.Str(F(1712)), r.Char(F(394)), r.Int(F(456)), r.Number(F(488)), r.Str(F(1328)));
                return new[] { new T2Row { { "entrust_no", order.No.ToString() }, { "init_date", order.Date }, { "entrust_time", order.Time }, { "initdate", order.Date }, { "entrusttime", order.Time } } };
            };
            // HKWithdraw and HKWithdrawAsync (the order list's cancel of a Hong Kong row, SecuUser.BatchWithdraw):
            // the cancel of an open Hong Kong connect order; the cancelled order's number comes back.
            functions[332713] = r => new[] { new T2Row { { "ENTRUST_NO", HKWithdraw(Account(r.Str("fund_account")), r.Int("entrust_no")).No.ToString() } } };
            functions[362212] = r => new[] { new T2Row { { "entrust_no", HKWithdraw(Account(r.Str(F(1032))), r.Int(F(346))).No.ToString() } } };
            // QueryHKPrice (QueryHKPriceViewModel, which hands the bands to the panel): the price bands
            // of the spread type asked (of all when it sends none), paged by their position string.
            functions[332780] = r => Page(Spreads(r.Char("spread_type")), r, "position_str", "request_num", (s, position) => new T2Row
            {
                { "Spread_Type", s.Type }, { "Begin_Price", s.Begin }, { "End_Price", s.End }, { "Step_Price", s.Step }, { "Position_Str", position }
            });
            functions[362918] = r => Page(Spreads(r.Char("spread_type")), r, "position_str", "request_num", (s, position) => new T2Row
            {
                { "spread_type", s.Type }, { "reserve_1", s.Begin }, { "end_price", s.End }, { "future_holder_code", s.Step }, { "position_str", position }
            }, "page_flag");
            // QueryHKCapital (the panel's enable balance and QueryHKCapitalViewModel; UFTApi sends it
            // through its PTradeApi member): the account's funds in one row. The vote results query
            // sends the same number with a page size (T2Counter.MarginQueries.cs).
            functions[362899] = r =>
            {
                var account = Account(r.Str("fund_account"));
                return new[] { new T2Row { { "asset_prop", account.AssetProp }, { "can_out_balance", EnableBalance(account) }, { "enable_balance", EnableBalance(account) },
                    { "fund_balance", account.Balance }, { "money_types", "0" } } };
            };
            // QueryHKEntrust and QueryHKDeal (the trade data's order and deal queries, after each
            // login and on refresh): the Hong Kong connect orders and deals of the book. UFTApi's are
            // paged by the position string; PTradeApi's come in one page (its order query asks again
            // while pageflag is '0', its deal query while locate_dir is '1', and that one sends the
            // same position string each time).
            functions[332772] = r => Page(HKOrders(r.Str("fund_account")), r, "position_str", "request_num", (o, position) => new T2Row
            {
                { "INIT_DATE", o.Date }, { "ENTRUST_NO", o.No.ToString() }, { "FUND_ACCOUNT", r.Str("fund_account") }, { "EXCHANGE_TYPE", o.ExchangeType },
                { "STOCK_ACCOUNT", StockAccount(r.Str("fund_account"), o) }, { "STOCK_CODE", o.Code }, { "STOCK_NAME", o.Name }, { "ENTRUST_BS", o.Bs }, { "ENTRUST_TYPE", '0' },
                { "ENTRUST_PROP", o.Prop }, { "ENTRUST_PRICE", o.Price }, { "ENTRUST_AMOUNT", o.Amount }, { "BUSINESS_AMOUNT", o.BusinessAmount }, { "ENTRUST_STATUS", o.Status },
                { "POSITION_STR", position }
            });
            functions[332773] = r => Page(HKDeals(r.Str("fund_account")), r, "position_str", "request_num", (d, position) => new T2Row
            {
                { "Init_Date", d.Order.Date }, { "Entrust_No", d.Order.No.ToString() }, { "Fund_Account", r.Str("fund_account") }, { "Exchange_Type", d.Order.ExchangeType },
                { "Stock_Account", StockAccount(r.Str("fund_account"), d.Order) }, { "Stock_Name", d.Order.Name }, { "Stock_Code", d.Order.Code }, { "Entrust_Bs", d.Order.Bs },
                { "Entrust_Prop", d.Order.Prop }, { "Business_Price", d.Price }, { "Business_Amount", d.Amount }, { "Business_Balance", d.Price * d.Amount },
                { "Business_Id", d.SerialNo.ToString() }, { "Real_Type", '0' }, { "Real_Status", '0' }, { "Business_time", d.Time }, { "Position_Str", position }
            });
            functions[361219] = r => HKOrders(r.Str("fundaccount")).Select(o => new T2Row
            {
                { "initdate", o.Date }, { "entrustno", o.No.ToString() }, { "fundaccount", r.Str("fundaccount") }, { "exchangetype", o.ExchangeType },
                { "sharenoex", StockAccount(r.Str("fundaccount"), o) }, { "securitiescodeex", o.Code }, { "securitiescodename", o.Name }, { "bsflagex", o.Bs },
                { "legentrustflag", '0' }, { "entrustpropex", o.Prop }, { "entrustpriceex", o.Price }, { "entrustamountex", o.Amount }, { "businessamount", o.BusinessAmount },
                { "businessbalance", o.BusinessAmount * o.BusinessPrice }, { "entruststatus", o.Status }, { "posistr", o.No.ToString() }, { "entrustdate", o.Date },
                { "entrusttime", o.Time }, { "pageflag", '1' }
            });
            functions[362854] = r => HKDeals(r.Str("fund_account")).Select(d => new T2Row
            {
                { "serial_no", d.SerialNo }, { "match_date", d.Order.Date }, { "curr_type", d.Order.ExchangeType }, { "fund_account", r.Str("fund_account") },
                { "secu_account", StockAccount(r.Str("fund_account"), d.Order) }, { "secu_code", d.Order.Code }, { "secu_name", d.Order.Name }, { "bs_flag", d.Order.Bs },
                { "match_price", d.Price }, { "qty", d.Amount }, { "match_balance", d.Price * d.Amount }, { "match_time", d.Time }, { "match_id", d.SerialNo.ToString() },
                { "entrust_no", d.Order.No.ToString() }, { "entrust_prop", d.Order.Prop }, { "entrust_type", '0' }, { "position_str", d.SerialNo.ToString() }, { "locate_dir", '0' }
            });
        }

        private static bool IsHK(string exchangeType) => exchangeType == "G" || exchangeType == "H";

        /// <summary>A Hong Kong connect code of the data file (of exchange type "G" or "H"); another is refused.</summary>
        private T2Code HKListed(string code, string exchangeType)
        {
            var known = Listed(code, exchangeType);
            if (!IsHK(known.ExchangeType)) throw new T2Refusal(ErrorNoCode, $"{code} is no Hong Kong connect code.");
            return known;
        }

        /// <summary>A board lot of a code: its lot line, else one share.</summary>
        private long HKLot(string code) => hkLots.TryGetValue(code, out var lot) ? lot : 1;

        /// <summary>A code check's code, its limits a tenth either side of its last price, its board lot, and what of it the account may sell.</summary>
        private (T2Code Code, double Up, double Down, long Lot, long Enable) HKConfirm(string fundAccount, string code, string exchangeType)
        {
            var known = HKListed(code, exchangeType);
            return (known, Math.Round(known.LastPrice * 1.1, 2), Math.Round(known.LastPrice * 0.9, 2), HKLot(known.Code), Sellable(Account(fundAccount), known.Code));
        }

        /// <summary>The shares, in whole board lots, that the enable balance buys of a code at a price.</summary>
        private long HKBuyable(T2Account account, string code, string exchangeType, double price) => Lots(EnableBalance(account), price, HKLot(HKListed(code, exchangeType).Code));

        private T2Order HKEntrust(T2Account account, string exchangeType, string code, char bs, long amount, double price, string prop) =>
            Entrust(account, exchangeType, HKListed(code, exchangeType).Code, bs, amount, price, prop);

        /// <summary>The cancel of a Hong Kong connect order; one of another exchange, or none, is refused.</summary>
        private T2Order HKWithdraw(T2Account account, long no) => Withdraw(account, no, o => IsHK(o.ExchangeType), "Hong Kong connect");

        private IEnumerable<T2Order> HKOrders(string fundAccount) => Account(fundAccount).Orders.Where(o => IsHK(o.ExchangeType));

        private IEnumerable<T2Deal> HKDeals(string fundAccount) => Account(fundAccount).Deals.Where(d => IsHK(d.Order.ExchangeType));

        /// <summary>The price bands of a spread type; all of them when none is asked.</summary>
        private IEnumerable<(char Type, double Begin, double End, double Step)> Spreads(char type) => hkSpreads.Where(s => type == '\0' || s.Type == type);
    }
}
