// Stand-in for the trading counter (see T2Counter.cs): the swap functions, under the plain names
// their APIs write: the OTC swap login, contract signature and contract query (OTCSwapApi, the OTC
// swap screens through LoginHelper.OTCSwapLogin's user), and the return swap's order (SwapApi),
// which names its account by the token of its login alone.
using System;
using System.Collections.Generic;
using System.Linq;

namespace T2Sdk
{
    public sealed partial class T2Counter
    {
        /// <summary>The swap logins' tokens, each with its account.</summary>
        private readonly Dictionary<string, T2Account> tokens = new Dictionary<string, T2Account>();
        /// <summary>The signed OTC swap contracts: each one's account and number, underlying, amounts, dates and status.</summary>
        private readonly List<(string FundAccount, string No, char ExchangeType, string Code, double Balance, double Amount, long BeginDate, long EndDate)> swapContracts =
            new List<(string, string, char, string, double, double, long, long)>();

        private void AddSwapFunctions()
        {
            // OTCSwapApi.OTCSwapLogin: the account named in account_content.
            functions[5621750] = r =>
            {
                var account = Login(r.Str("account_content"), r.Str("password"));
                return new[] { new T2Row { { "init_date", Today }, { "branch_no", account.BranchNo }, { "client_id", account.ClientId }, { "client_name", account.ClientName },
                    { "fund_account", account.FundAccount }, { "account_content", account.FundAccount }, { "sys_status", '0' }, { "user_token", Guid.NewGuid().ToString("N") } } };
            };
            // OTCSwapApi.OTCSwapContractSign (the add-contract panel) and OTCSwapContractQry
            // (OTCSwapService.RefreshContractInfos): a contract numbered and kept, and the
            // account's contracts, running ('0').
            functions[5621894] = r =>
            {
                var account = Account(r.Str("fund_account"));
                if (r.Number("occur_balance") <= 0 && r.Number("occur_amount") <= 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The contract names no balance or amount.");
                var no = NextNo().ToString();
                swapContracts.Add((account.FundAccount, no, r.Char("opt_exchange_type"), r.Str("opt_underly_code"), r.Number("occur_balance"), r.Number("occur_amount"), r.Int("begin_date"), r.Int("end_date")));
                return new[] { new T2Row { { "init_date", Today }, { "serial_no", NextNo() }, { "allot_no", no }, { "confirm_archive_no", no } } };
            };
            functions[5623209] = r => Page(swapContracts.Where(c => c.FundAccount == Account(r.Str("fund_account")).FundAccount && Match(r.Str("swapcompact_no"), c.No)
                && Match(r.Str("opt_underly_code"), c.Code)), r, "position_str", "query_request_num", (c, position) => new T2Row
                {
                    { "fund_account", c.FundAccount }, { "swapcompact_no", c.No }, { "confirm_archive_no", c.No }, { "swapcompact_status", '0' }, { "opt_exchange_type", c.ExchangeType },
                    { "opt_underly_code", c.Code }, { "opt_underly_name", Code(c.Code).Name }, { "begin_date", c.BeginDate }, { "end_date", c.EndDate }, { "compact_balance", c.Balance },
                    { "compact_amount", c.Amount }, { "position_str", position }
                });
            // SwapApi.SwapLogin's token (its answer, kept) names the account of the swap orders
            // that follow: SwapApi.SwapSecuEntrust sends the token ("142") with the code, side
            // (1 buy), type, amount and price, and reads the order's number under "1790".
            var login = functions[365100];
            functions[365100] = r => login(r).Select(row =>
            {
                tokens[(string)row.Single(f => f.Key == "User_token").Value] = Account(r.Str("fund_account"));
                return row;
            }).ToList();
            functions[363017] = r =>
            {
                if (!tokens.TryGetValue(r.Str("142"), out var account)) throw new T2Refusal(ErrorNoAccount, "The swap order's token names no logged-in account.");
                var order = Entrust(account, r.Str("1002"), r.Str("3440"), r.Int("3272") == 1 ? '1' : '2', r.Int("456"), r.Number("488"), r.Str("3330"), "swap");
                return new[] { new T2Row { { "1790", order.No.ToString() } } };
            };
        }
    }
}
