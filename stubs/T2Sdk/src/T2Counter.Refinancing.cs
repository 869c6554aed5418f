// Stand-in for the trading counter (see T2Counter.cs): the refinancing functions of 040's contract
// screens and lending screen beside the apply and lending orders (T2Counter.PTrade.cs): an apply
// contract's extension, a lending contract's extension confirm and early-end report, the lending
// screen's code check and lendable amount and the apply screen's enable amount (PTradeApi), each under
// the names its API reads.
using System;
using System.Collections.Generic;
using System.Linq;

namespace T2Sdk
{
    public sealed partial class T2Counter
    {
        /// <summary>The extensions applied for of each apply contract (by its apply's number).</summary>
        private readonly Dictionary<int, int> applyExtensions = new Dictionary<int, int>();
        /// <summary>The lending contracts (by their order's number) whose extension was confirmed, and those reported to end early, with the date.</summary>
        private readonly HashSet<int> lendExtended = new HashSet<int>();
        private readonly Dictionary<int, long> lendPreEnds = new Dictionary<int, long>();

        /// <summary>A kept order of the account of one business by its number, open ('2'); another is refused.</summary>
        private T2Order Contract(T2Account account, string no, string business) =>
            account.Orders.FirstOrDefault(o => o.Business == business && o.No.ToString() == no && o.Status == '2')
            ?? throw new T2Refusal(ErrorNoOrder, $"No {business} contract {no} of account {account.FundAccount}.");

        private void AddRefinancingFunctions()
        {
            // RefApplyExt (QueryRefApplyCompactViewModel's extension, the contract named by cashcompact_id):
            // an extension of a kept apply is numbered, and the apply list then counts it (postpone_times).
            functions[362242] = r =>
            {
                var apply = Contract(Account(r.Str("fund_account")), r.Str("cashcompact_id"), "refinancing apply");
                applyExtensions[apply.No] = (applyExtensions.TryGetValue(apply.No, out var times) ? times : 0) + 1;
                return new[] { new T2Row { { "refpreapply_id", NextNo().ToString() } } };
            };
            // RefExtConfirm and RefAdvanceReport (QueryRefLendCompactViewModel's extension and early end of a
            // lending contract, named by CompactId): each once per open contract, which the lending contract
            // list then shows (its postpone and pre-end status '1'); an extension names an amount of the
            // contract and an end date after today.
            functions[362246] = r =>
            {
                var lending = Contract(Account(r.Str("fund_account")), r.Str("CompactId"), "refinancing lending");
                if (r.Int("CompactAmount") <= 0 || r.Int("CompactAmount") > lending.Amount) throw new T2Refusal(T2StandInServer.ErrorBadAmount, $"The extension's amount is not of the contract {lending.No}.");
                if (r.Int("PreendDate") <= Today) throw new T2Refusal(ErrorNoOrder, $"The extension of the contract {lending.No} names no end date after today.");
                if (!lendExtended.Add(lending.No)) throw new T2Refusal(ErrorNoOrder, $"The contract {lending.No} is extended already.");
                return new[] { new T2Row { { "entrust_no", NextNo().ToString() } } };
            };
            functions[362247] = r =>
            {
                var lending = Contract(Account(r.Str("fund_account")), r.Str("CompactId"), "refinancing lending");
                if (lendPreEnds.ContainsKey(lending.No) || r.Int("PreendDate") == 0) throw new T2Refusal(ErrorNoOrder, $"The contract {lending.No} is reported to end early already, or no date is named.");
                lendPreEnds[lending.No] = r.Int("PreendDate");
                return new[] { new T2Row { { "entrust_no", NextNo().ToString() } } };
            };
            // RefStockCodeConfirm (RefStkLendEntrustViewModel's code check, an awaited call naming the code
            // alone) and QueryRefLendAmount (its lendable amount): a stock of the data file, and what of it
            // the account may lend (its enable amount); another code is refused.
            functions[5200076] = r =>
            {
                var code = Listed(r.Str("StockCode"), r.Str("MarketNo"));
                return new[] { new T2Row { { "StockCode", code.Code }, { "StockName", code.Name }, { "MarketNo", code.ExchangeType }, { "RetCode", 0 }, { "RetMsg", "" } } };
            };
            functions[362982] = r =>
            {
                var code = Listed(r.Str(F(1712)), r.Str(F(1002)));
                return new[] { new T2Row { { F(6768), Sellable(Account(r.Str(F(1032))), code.Code) } } };
            };
            // QueryRefApplyAmount (RefApplySloEntrustViewModel's enable amount of the code it checked, an awaited call
            // that names no account): what the lending orders kept lent of the code, less what the applies kept took.
            functions[5200065] = r =>
            {
                var code = Listed(r.Str("StockCode"), r.Str("MarketNo"));
                long Kept(string business) => accounts.Values.Sum(a => a.Orders.Where(o => o.Business == business && o.Status == '2' && o.Code == code.Code).Sum(o => o.Amount));
                return new[] { new T2Row { { "MarketNo", code.ExchangeType }, { "StockCode", code.Code }, { "ApplyMaxAmount", Math.Max(0, Kept("refinancing lending") - Kept("refinancing apply")) } } };
            };
        }
    }
}
