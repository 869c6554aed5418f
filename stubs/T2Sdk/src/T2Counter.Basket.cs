// Stand-in for the trading counter (see T2Counter.cs): the functions of the rows 019's baskets (the auto
// import and the simple basket) send beside their stock orders that no screen's function answered yet:
// the collateral freeze and its release, the strategy scheme's withdraw, the third-board cancel, the
// Shanghai and Shenzhen bond repo cancels, the refinancing lending cancel and the option covered
// position's close. Each acts on the account's book as the order it names was booked, and is read and
// answered under the names the calling API uses (its hidden lookup's through F).
using System.Collections.Generic;
using System.Linq;

namespace T2Sdk
{
    public sealed partial class T2Counter
    {
        /// <summary>The collateral freezes still open, by serial number: the account and the code frozen.</summary>
        private readonly Dictionary<int, (T2Account Account, string Code)> collateralFreezes = new Dictionary<int, (T2Account, string)>();

        private void AddBasketFunctions()
        {
            // MarginCollateralFroze (PTradeApi's, which UFTApi hands it to; 033's collateral transfer and the
            // baskets' pledge rows, before the commit): a freeze of shares the cash account may sell, kept open
            // under its serial, which the commit carries; none of no amount or of more than the enable amount.
            // 362831 is also the credit subscription quota (T2Counter.NewShares.cs), which names no code.
            Shared(362831, r => r.Str("stock_code") != "", r =>
            {
                var account = Account(r.Str("fund_account"));
                var code = Listed(r.Str("stock_code"), r.Str("exchange_type"), "").Code;
                long amount = r.Int("occur_amount");
                if (amount <= 0 || Sellable(account, code) < amount) throw new T2Refusal(T2StandInServer.ErrorBadAmount, $"The account {account.FundAccount} may not freeze {amount} of {code}.");
                int serial = NextNo();
                collateralFreezes[serial] = (account, code);
                return new[] { new T2Row { { "serial_no", serial } } };
            });
            // MarginAssureCommit with a freeze's serial (PTradeApi's, awaited under the lookup's names or
            // request-numbered under plain ones): the commit (T2Counter.PTrade.cs) moves the shares, and the
            // freeze it names, if any, is no longer open.
            var commit = functions[362302];
            functions[362302] = r =>
            {
                var rows = commit(r).ToList();
                collateralFreezes.Remove((int)r.Int(F(35104), "serial_no"));
                return rows;
            };
            // MarginCollateralUnfroze (PTradeApi's, under the lookup's names): the release of an open freeze of
            // the account by its serial, with what the account then holds of the code; another is refused.
            functions[362916] = r =>
            {
                var serial = (int)r.Int(F(6678));
                if (!collateralFreezes.TryGetValue(serial, out var freeze) || freeze.Account != Account(r.Str(F(1032))))
                {
                    throw new T2Refusal(ErrorNoOrder, $"No open freeze {serial} of account {r.Str(F(1032))}.");
                }
                collateralFreezes.Remove(serial);
                freeze.Account.Holdings.TryGetValue(freeze.Code, out var holding);
                return new[] { new T2Row { { F(6678), serial }, { F(7028), holding?.Amount ?? 0 }, { F(6768), Sellable(freeze.Account, freeze.Code) } } };
            };
            // StrategySchemeWithdraw (PTradeApi's, under its members' names; 018's smart algo scheme list and the
            // auto import's scheme rows): the account's scheme stops, each detail not yet withdrawn is withdrawn
            // ('6', pushed on the detail topic) and its strategy's open orders are cancelled; a scheme of no
            // detail left, or none of the account, is refused.
            functions[362546] = r =>
            {
                var account = Account(r.Str("FundAccount"));
                var scheme = account.Schemes.FirstOrDefault(s => s.No == r.Str("SchemeNo"));
                var open = scheme?.Details.Where(d => d.Status != '6').ToList();
                if (open == null || open.Count == 0) throw new T2Refusal(ErrorNoOrder, $"No running scheme {r.Str("SchemeNo")} of account {account.FundAccount}.");
                foreach (var detail in open)
                {
                    detail.Status = '6';
                    PushDetail(account, scheme, detail);
                }
                foreach (var order in scheme.Orders.Where(o => o.Status == '2')) Withdraw(account, order.No);
                return new[] { new T2Row { { "serial_no", NextNo() } } };
            };
            // ThirdBoardWithdrawAsync (PTradeApi's, under the lookup's names; the baskets' third-board cancel
            // rows): the cancel of an open third-board order (exchange type 9), answered under the request id.
            functions[362214] = r => new[] { new T2Row { { "entrust_no", Withdraw(Account(r.Str(F(1032))), OrderNo(r.Str(F(346))), o => o.ExchangeType == "9", "third-board").No.ToString() } } };
            // ExtfinWithdraw (the Shenzhen bond repo, under the lookup's names) and SecuBprWithdraw (the Shanghai
            // one, plain names): the cancel of the account's open repo order of that market (a Shenzhen one or
            // its renewal), as the repo panels booked it (T2Counter.Bond.cs).
            functions[362224] = r => RepoWithdraw(Account(r.Str(F(1032))), r.Str(F(346)), k => k == "sz repo" || k == "sz renewal", F(346));
            functions[362226] = r => RepoWithdraw(Account(r.Str("fund_account")), r.Str("entrust_no"), k => k == "sh repo", "entrust_no");
            // RefLendWithdraw (FUNC_REFSTK_WITHDRAW; the auto import's lending cancel rows): the cancel of an
            // open lending order of 040's lending screen (362239).
            functions[362240] = r => new[] { new T2Row { { "entrust_no", Withdraw(Account(r.Str("fund_account")), OrderNo(r.Str("entrust_no")), "refinancing lending").No.ToString() } } };
            // OptionCoveredCoverTransferAsync (OptionApi's and OptionPTradeApi's; the auto import's covered
            // transfer rows): the close of a covered short position at the price, a buy to close booked as the
            // option order panels' are; none of more than the short position the account holds.
            functions[681145750] = r =>
            {
                var account = Account(r.Str("fund_account"), r.Str("stock_account"));
                string code = r.Str("option_code", "stock_code");
                long amount = r.Int("entrust_amount");
                if (!account.Holdings.TryGetValue(code, out var held) || -held.Amount < amount)
                {
                    throw new T2Refusal(T2StandInServer.ErrorBadAmount, $"The account {account.FundAccount} holds no short position of {amount} of {code}.");
                }
                var order = Entrust(account, r.Str("exchange_type"), code, '1', amount, r.Number("entrust_price"), "0", "option", 'C');
                return new[] { new T2Row { { "entrust_no", order.No }, { "title_status", order.No.ToString() }, { "init_date", order.Date }, { "entrust_time", order.Time } } };
            };
        }

        /// <summary>The cancel of an open repo order of the account whose platform kind the test lets through; its number answers under the name given.</summary>
        private IEnumerable<T2Row> RepoWithdraw(T2Account account, string entrustNo, System.Func<string, bool> kind, string numberName)
        {
            long no = OrderNo(entrustNo);
            if (!BondOrders(account, kind).Any(o => o.No == no)) throw new T2Refusal(ErrorNoOrder, $"No repo order {entrustNo} of account {account.FundAccount}.");
            var order = Withdraw(account, no);
            return new[] { new T2Row { { numberName, order.No.ToString() }, { F(6678), order.No } } };
        }
    }
}
