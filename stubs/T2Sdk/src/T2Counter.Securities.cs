// Stand-in for the trading counter (see T2Counter.cs): the securities functions that UFTApi sends,
// the menu-rights query that it sends as PTradeApi does, and its password change as FutuUFTApi (331101)
// and OTCSwapApi (5621754) send it too. Plain field names are those the API writes; the others are
// asked of its hidden lookup (F).
using System;
using System.Collections.Generic;
using System.Linq;

namespace T2Sdk
{
    public sealed partial class T2Counter
    {
        /// <summary>The agreements each account signed, by fund account and file code.</summary>
        private readonly HashSet<string> signedAgreements = new HashSet<string>();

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
            // UFTApi.ModifyPwd (331131, under the lookup's names), PTradeApi's and OptionPTradeApi's (362101, under
            // plain names or numbers), FutuUFTApi's (331101, under its own numbers; FutuPTradeApi's and OptionApi's under
            // plain names) and OTCSwapApi.OTCSwapModPassword (5621754): the password page's change, checked against the
            // old password sent; the account's next login takes the new one.
            functions[331131] = r =>
            {
                Login(r.Str(F(1032), "fund_account", "1032", "1206"), r.Str(F(94), "password", "94", "1208")).Password = r.Str(F(8040), "new_password", "8040");
                return new T2Row[0];
            };
            functions[362101] = functions[331131];
            functions[331101] = functions[331131];
            functions[5621754] = functions[331131];
            // PTradeApi.QueryAgreementInfo (which UFTApi hands it to: the logins' agreement check, the OTC
            // account opening's): the account's agreements (its "agreement.<file code> = title, version, text"
            // lines) that it has not signed. SignAgreementInfo (362602, after the agreement dialog's OK) signs
            // those it lists, packed under hk_electronic_doc (their file code first) or, in XC mode, onlined.
            functions[362601] = r =>
            {
                var account = Account(r.Str("fundAccount"));
                return account.LinesOf("agreement").Where(a => !signedAgreements.Contains(account.FundAccount + "|" + a.Key)).Select(a =>
                {
                    var parts = a.Value.Split(new[] { ',' }, 3).Select(p => p.Trim()).ToArray();
                    return new T2Row
                    {
                        { "chr_file_code", a.Key }, { "chr_file_title", parts[0] }, { "n_doc_version", parts[1] }, { "chr_file_body", parts[2] }, { "entrust_date", Today }, { "entrust_time", Now }
                    };
                });
            };
            functions[362602] = r =>
            {
                var account = Account(r.Str("fundAccount"));
                foreach (var agreement in r.Rows("hk_electronic_doc").Concat(r.Rows("onlined"))) signedAgreements.Add(account.FundAccount + "|" + agreement.Str("", "chr_file_code"));
                return new T2Row[0];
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
            // PTradeApi.SecuBatchEntrust (which UFTApi hands it to: the batch of an order panel's or
            // the fast-trade panel's split parts): each part enters the book as an order of its own,
            // its code, price and amount listed with "|" after each, its exchange, side and property
            // one character each. The results ('0' taken, '1' refused), the numbers and the
            // refusals come back in the batch's order, "|" after each, with the counts.
            functions[362245] = r =>
            {
                var account = Account(r.Str("fund_account"));
                string[] codes = Parts(r, "stock_code_str"), prices = Parts(r, "entrust_price_str"), amounts = Parts(r, "entrust_amount_str");
                string exchanges = r.Str("exchange_type_str"), sides = r.Str("entrust_bs_str"), props = r.Str("entrust_prop_str"), results = "", numbers = "", errors = "";
                for (int i = 0; i < amounts.Length; i++)
                {
                    try
                    {
                        var order = Entrust(account, exchanges.Substring(i, 1), codes[i], sides[i], (long)T2Packer.Convert(amounts[i], 'I'), (double)T2Packer.Convert(prices[i], 'D'), props.Substring(i, 1));
                        results += '0';
                        numbers += order.No + "|";
                        errors += "|";
                    }
                    catch (T2Refusal refusal)
                    {
                        results += '1';
                        numbers += "|";
                        errors += refusal.Message + "|";
                    }
                }
                return new[] { new T2Row { { "init_date", Today }, { "success_num", results.Count(c => c == '0') }, { "fail_num", results.Count(c => c == '1') },
                    { "entrust_result", results }, { "entrust_no_str", numbers }, { "entrust_errinfo_str", errors } } };
            };
            // UFTApi.InputConfirmAsync (028 HSCompany.GetStockInfo: the order panels' confirm of a
            // code, and the screens that look a code up before they order): a stock of the data
            // file, its stock type ("type.<code>" lines, else '0'), a reverse repo's days ("days.<code>"), its limits a tenth either side of its
            // last price, and what of it the account may sell.
            functions[333000] = r =>
            {
                var c = Confirm(r);
                return new[] { new T2Row { { "stock_code", c.Code.Code }, { "exchange_type", c.Code.ExchangeType }, { "stock_name", c.Code.Name }, { "stock_type", c.Code.StockType }, { "fund_used_days", c.Code.Days },
                    { "last_price", c.Code.LastPrice }, { "up_price", c.Up }, { "down_price", c.Down }, { "enable_amount", c.Enable } } };
            };
            // UFTApi.EntrustQryAsync, DealQryAsync, FundPositionQry and FundAvailablQry: the trade
            // data's order, deal, holding and fund queries. An order row carries its entrust type
            // ('0', an ordinary order), as PTradeApi's rows do.
            functions[333101] = r => Page(Account(r.Str("fund_account")).Orders.Where(o => Match(r.Str("exchange_type"), o.ExchangeType) && Match(r.Str("stock_code"), o.Code)),
                r, "position_str", "request_num", (o, position) => new T2Row
                {
                    { F(1002), o.ExchangeType }, { F(1032), r.Str("fund_account") }, { F(4210), StockAccount(r.Str("fund_account"), o) }, { F(1712), o.Code },
                    { F(1736), o.Name }, { F(394), o.Bs }, { F(1328), o.Prop }, { F(346), o.No.ToString() }, { F(456), o.Amount }, { F(488), o.Price },
                    { F(518), o.Status }, { F(550), o.BusinessAmount }, { F(1516), o.BusinessPrice }, { F(2756), o.WithdrawAmount },
                    { F(3222), o.Date }, { F(584), o.Time }, { F(1356), o.Date }, { F(1176), '0' }, { F(3536), position }
                });
            functions[333102] = r => Page(Account(r.Str("fund_account")).Deals, r, "position_str", "request_num", (d, position) => new T2Row
            {
                { F(6678), d.SerialNo }, { F(26150), d.Order.Date }, { F(1002), d.Order.ExchangeType }, { F(1032), r.Str("fund_account") },
                { F(4210), StockAccount(r.Str("fund_account"), d.Order) }, { F(1712), d.Order.Code }, { F(1736), d.Order.Name }, { F(394), d.Order.Bs },
                { F(1516), d.Price }, { F(550), d.Amount }, { F(1204), Turnover(d.Order, d.Price, d.Amount) }, { F(808), d.Time }, { F(1378), '0' }, { F(1400), '0' },
                { F(346), d.Order.No.ToString() }, { F(1328), d.Order.Prop }, { F(740), d.SerialNo.ToString() }, { F(3536), position }
            });
            functions[333104] = r =>
            {
                var account = Account(r.Str("fund_account"));
                return Page(account.Holdings.Values.Where(h => h.Amount != 0 && Match(r.Str("exchange_type"), h.ExchangeType) && Match(r.Str("stock_code"), h.Code)),
                    r, "position_str", "request_num", (h, position) => new T2Row
                    {
                        { F(1032), account.FundAccount }, { F(1002), h.ExchangeType }, { F(4210), account.StockAccounts.TryGetValue(h.ExchangeType, out var holder) ? holder : "" },
                        { F(1712), h.Code }, { F(1736), Code(h.Code).Name }, { F(1760), Code(h.Code).StockType }, { F(16054), h.Amount }, { F(7028), h.Amount }, { F(6768), EnableAmount(account, h) },
                        { F(13388), LastPrice(h.Code) }, { F(13336), h.CostPrice }, { F(26324), h.CostPrice }, { F(13360), h.Amount * LastPrice(h.Code) },
                        { F(16112), h.Amount * h.CostPrice }, { F(13464), h.Amount * (LastPrice(h.Code) - h.CostPrice) }, { F(3536), position }
                    });
            };
            functions[332255] = r =>
            {
                var account = Account(r.Str(F(1032)));
                double market = account.MarketValue(this);
                return new[] { new T2Row { { F(3650), "0" }, { F(5784), account.Balance }, { F(5818), EnableBalance(account) }, { F(15996), EnableBalance(account) },
                    { F(13360), market }, { F(13934), account.Balance + market }, { F(28132), account.Balance } } }
                    .Concat(Currencies(account).Select(c => new T2Row { { F(3650), c.MoneyType }, { F(5784), c.Balance }, { F(5818), c.Balance }, { F(15996), c.Balance }, { F(13360), 0d }, { F(13934), c.Balance }, { F(28132), c.Balance } }));
            };
            // UFTApi's bank transfer (072's transfer screen), its fields under the API's names "1032"
            // (fund account), "1098" (bank), "1068" (amount) and "1036" (direction), and FutuUFTApi's, under
            // "1206", "7750", "7814" and "7970": into the account from the bank ('1') or out of it
            // (T2Counter.Account.cs, BankTransfer), listed among its flows; the transfer's number comes back
            // under "1902" and "346".
            functions[332200] = r =>
            {
                var no = BankTransfer(Account(r.Str("1032", "1206")), r.Str("1098", "7750"), r.Number("1068", "7814"), r.Char("1036", "7970")).No.ToString();
                return new[] { new T2Row { { "1902", no }, { "346", no } } };
            };
            // UFTApi's HK-connect position query (the trade data, after each login): the ordinary
            // holding query lists every holding, so none is listed here (its order and deal queries
            // are in T2Counter.HK.cs).
            functions[332770] = r => NoneOf(r.Str("Fund_Account"));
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

        /// <summary>A stock of the data file's [codes] (a code of any of its sections when the kind asked is "";
        /// of the exchange type asked, when one is); another is refused.</summary>
        private T2Code Listed(string code, string exchangeType, string kind = "codes")
        {
            if (!codes.TryGetValue(code ?? "", out var known) || !Match(kind, known.Kind) || !Match(exchangeType, known.ExchangeType))
            {
                throw new T2Refusal(ErrorNoCode, $"No stock {code} of exchange type {exchangeType}.");
            }
            return known;
        }

        /// <summary>A code lookup's stock (or new issue) of the data file, its limits a tenth either side of its last price, and what of it the account may sell.</summary>
        private (T2Code Code, double Up, double Down, long Enable) Confirm(T2Request r)
        {
            var code = Listed(r.Str("stock_code", F(1712)), r.Str("exchange_type", F(1002)), IssueOf(r.Str("stock_code", F(1712))) != null ? NewShareSection : "codes");
            var account = Account(r.Str("fund_account", F(1032)));
            return (code, Math.Round(code.LastPrice * 1.1, 2), Math.Round(code.LastPrice * 0.9, 2), Sellable(account, code.Code));
        }

        /// <summary>The answer of a query of what the counter keeps nothing of, for an account it knows: no row.</summary>
        private IEnumerable<T2Row> NoneOf(string fundAccount)
        {
            Account(fundAccount);
            return new T2Row[0];
        }

        /// <summary>The values of a field that lists one per part, "|" after each (an empty part stays in its place).</summary>
        private static string[] Parts(T2Request request, string name) => request.Str(name).Split('|').Take(request.Str(name).Count(c => c == '|')).ToArray();

        private string StockAccount(string fundAccount, T2Order order) => Account(fundAccount).StockAccounts.TryGetValue(order.ExchangeType, out var holder) ? holder : "";

        /// <summary>The funds less what the reported buys and reverse repos hold back (not a Shenzhen renewal, which lends again what its contract lends).</summary>
        private double EnableBalance(T2Account account) => account.Balance - account.Orders.Where(o => o.Status == '2' && (o.Bs == '1' || o.Business == ReverseRepo)
            && !(bondOrders.TryGetValue(o, out var bond) && bond.Kind == "sz renewal")).Sum(o => Turnover(o, o.Price, o.Amount));

        /// <summary>The shares, in whole lots, that the money buys at a price; none at no price.</summary>
        private static long Lots(double money, double price, long lot = 100) => price > 0 ? Math.Max(0, (long)(money / price / lot) * lot) : 0;

        /// <summary>The holding less what the reported sells and fund merges hold back (not the reverse repos, which lend cash, nor the short sales, which sell borrowed shares),
        /// and what the dealt borrowing-channel lends lent.</summary>
        private static long EnableAmount(T2Account account, T2Holding holding) => holding.Amount - account.Orders.Where(o => (o.Status == '2' || o.Status == '8' && o.Business == "intention")
            && (o.Bs == '2' || o.Business == FundBusiness) && o.Code == holding.Code && o.Business != ReverseRepo && !ShortSale(o)).Sum(o => o.Amount);

        /// <summary>What a deal of an order moves: its price times its amount times the code's units (an option's contract unit), as the fill moves it;
        /// a reverse repo's, the funds it lends (its amount times the code's units).</summary>
        private double Turnover(T2Order order, double price, long amount) => (order.Business == ReverseRepo ? 1 : price) * amount * Code(order.Code).Unit;

        /// <summary>The account's funds in other currencies, each a capital row of its own: its "balance.&lt;money type&gt; = funds" lines.</summary>
        private static IEnumerable<(string MoneyType, double Balance)> Currencies(T2Account account) =>
            account.LinesOf("balance").Select(l => (l.Key, Number(l.Value)));

        /// <summary>What the account may sell of a code: its holding's enable amount, none when it holds none.</summary>
        private static long Sellable(T2Account account, string code) => account.Holdings.TryGetValue(code, out var held) ? EnableAmount(account, held) : 0;

        /// <summary>Whether buys (each of a code, an amount of lots and a price) cost more than the enable balance, a lot being the code's units.</summary>
        private bool OverBalance(T2Account account, IEnumerable<(T2Code Code, long Amount, double Price)> buys) => buys.Sum(b => b.Amount * b.Price * b.Code.Unit) > EnableBalance(account);
    }
}
