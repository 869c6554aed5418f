// Stand-in for the trading counter (see T2Counter.cs): the account screens' functions (072's bank
// transfers and their flows, the one-key transfer, the client capital of each system and the transfers
// between them, the exchange allocation, the securities transfer), under the names each API sends and
// reads. A bank's accounts are the account's "bank.<no>" lines of the data file; a transfer moves the
// funds the counter keeps and is listed among the flows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace T2Sdk
{
    /// <summary>
    /// A movement of an account's funds that no deal makes (a bank transfer, funds into or out of the fast
    /// system or an exchange's allocation, a cash repayment, a repo contract's repurchase), or a bank balance query, which the transfer
    /// result query answers by its number.
    /// </summary>
    public sealed class T2Flow
    {
        public int No, Date, Time;
        /// <summary>"bank", "balance" (a balance query, which moves nothing), "system", "exchange", "repay" or "repo" (a Shenzhen repo contract's repurchase).</summary>
        public string Kind, Name, BankNo = "", ExchangeType = "";
        /// <summary>The change of the funds (into the account positive); a balance query's bank balance.</summary>
        public double Amount;
    }

    public sealed partial class T2Counter
    {
        /// <summary>The flows of each account (by fund account), in the order they were made.</summary>
        private readonly Dictionary<string, List<T2Flow>> flows = new Dictionary<string, List<T2Flow>>();

        /// <summary>What of each account's funds (by exchange type sent, "" for none) and shares (by code) stands in the fast system,
        /// by fund account; an exchange's allocations are kept under the fund account and "|exchange".</summary>
        private readonly Dictionary<string, Dictionary<string, double>> fastFunds = new Dictionary<string, Dictionary<string, double>>();
        private readonly Dictionary<string, Dictionary<string, long>> fastShares = new Dictionary<string, Dictionary<string, long>>();

        /// <summary>The balance of each bank account linked to an account (by fund account and bank number), from its data file line at first.</summary>
        private readonly Dictionary<string, double> bankBalances = new Dictionary<string, double>();

        private List<T2Flow> Flows(T2Account account) => flows.TryGetValue(account.FundAccount, out var list) ? list : flows[account.FundAccount] = new List<T2Flow>();

        private static Dictionary<string, TValue> Of<TValue>(Dictionary<string, Dictionary<string, TValue>> book, string key) =>
            book.TryGetValue(key, out var kept) ? kept : book[key] = new Dictionary<string, TValue>();

        /// <summary>Keeps a flow and moves the funds by its amount (a balance query moves none).</summary>
        private T2Flow Flow(T2Account account, string kind, string name, double amount, string bankNo = "", string exchangeType = "")
        {
            var flow = new T2Flow { No = NextNo(), Date = Today, Time = Now, Kind = kind, Name = name, Amount = amount, BankNo = bankNo ?? "", ExchangeType = exchangeType ?? "" };
            if (kind != "balance") account.Balance += amount;
            Flows(account).Add(flow);
            return flow;
        }

        /// <summary>The banks of an account: its "bank.&lt;no&gt; = bank account, bank name, balance" lines.</summary>
        private static IEnumerable<(string No, string Account, string Name, double Balance)> Banks(T2Account account) => account.LinesOf("bank")
            .Select(l => (l.Key, l.Value.Split(',').Select(p => p.Trim()).ToArray())).Select(b => (b.Key, b.Item2[0], b.Item2[1], Number(b.Item2[2])));

        /// <summary>A bank of the account, with its balance now; one it does not link is refused.</summary>
        private (string No, string Account, string Name, double Balance) Bank(T2Account account, string bankNo)
        {
            var bank = Banks(account).FirstOrDefault(b => b.No == bankNo);
            if (bank.No == null) throw new T2Refusal(ErrorNoAccount, $"The account {account.FundAccount} links no bank {bankNo}.");
            bank.Balance = bankBalances.TryGetValue(account.FundAccount + "|" + bankNo, out var now) ? now : bank.Balance;
            return bank;
        }

        /// <summary>
        /// A transfer between an account's funds and one of its banks: into the account ('1') no more than the bank's
        /// balance, out of it no more than its enable balance; none of no amount, nor with a bank the account does not link.
        /// </summary>
        private T2Flow BankTransfer(T2Account account, string bankNo, double amount, char direction)
        {
            if (amount <= 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The transfer amount must be positive.");
            double bankBalance = Bank(account, bankNo).Balance;
            if (direction == '1' && amount > bankBalance) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The transfer is more than the bank's balance.");
            if (direction != '1' && amount > EnableBalance(account)) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The transfer is more than the funds.");
            bankBalances[account.FundAccount + "|" + bankNo] = bankBalance + (direction == '1' ? -amount : amount);
            return Flow(account, "bank", direction == '1' ? "银行转证券" : "证券转银行", direction == '1' ? amount : -amount, bankNo);
        }

        /// <summary>
        /// Moves funds between the account's funds and what of them stands in the fast system (or in an exchange's
        /// allocation) under the exchange type sent: '0' into it, '1' back out; none of no amount or of more than the side
        /// it leaves holds.
        /// </summary>
        private T2Flow SystemTransfer(T2Account account, string kind, string exchangeType, double amount, char direction)
        {
            if (amount <= 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The transfer amount must be positive.");
            var kept = Of(fastFunds, kind == "system" ? account.FundAccount : account.FundAccount + "|" + kind);
            kept.TryGetValue(exchangeType ?? "", out var there);
            if (direction == '1' ? amount > there : amount > EnableBalance(account)) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The transfer is more than the funds it moves from.");
            kept[exchangeType ?? ""] = there + (direction == '1' ? -amount : amount);
            return Flow(account, kind, direction == '1' ? "资金调入" : "资金调出", direction == '1' ? amount : -amount, "", exchangeType);
        }

        private void AddAccountFunctions()
        {
            // UFTApi.QueryBankInfo (331157), FutuUFTApi's (331157), PTradeApi's and OptionPTradeApi's (362901, the option's
            // fund account under the lookup's name), which OneKeyTransferTradeViewModel and BankTransferTradeViewModel ask as
            // an account is chosen: the banks the account links, money type "0".
            functions[331157] = r => Banks(Account(r.Str("sFundAccount", "fund_account", F(1032)))).Select(b => new T2Row
            {
                { "sBankNo", b.No }, { "sBankName", b.Name }, { "sMoneyType", "0" }, { "f_date0", b.No }, { "zjzh", b.Name }, { "currency_type", "0" }, { "account", b.Account },
                { "bank_no", b.No }, { "bank_name", b.Name }, { "moneytype", "0" }, { F(7750), b.No }, { F(7728), b.Name }, { F(3650), "0" }
            });
            functions[362901] = functions[331157];
            // UFTApi.QuerySerialNo (332253), FutuUFTApi's (332253), PTradeApi's and OptionPTradeApi's (362902, beside
            // PTradeApi's UF20 capital flow): the transfer screens' bank balance query, kept under the number it answers,
            // which the transfer result query then answers with the balance; a bank the account does not link is refused.
            Func<T2Request, IEnumerable<T2Row>> serialNo = r =>
            {
                var account = Account(r.Str("sFundAccount", "fund_account"));
                var bank = Bank(account, r.Str("sBankNo", "f_date0", "bank_no"));
                var query = Flow(account, "balance", "查询银行余额", bank.Balance, bank.No);
                return new[] { new T2Row { { "nSerialNo", query.No }, { "serial_no", query.No }, { "reserve1", query.No } } };
            };
            functions[332253] = serialNo;
            Shared(362902, r => r.Str("passwd", "f_date0", "currency_type", "bank_no") != "", serialNo);
            // PTradeApi.BankSecuTransfer (362807, the amount under occ_balance) and OptionPTradeApi's (362904, under
            // occur_balance), BankTransferTradeViewModel's transfer: into the account from a bank ('1') or out of it,
            // listed among its flows (UFTApi's and FutuUFTApi's 332200 in T2Counter.Securities.cs).
            functions[362807] = functions[362904] = r => new[] { new T2Row
            {
                { "entrust_no", BankTransfer(Account(r.Str("fund_account", F(1032))), r.Str("bank_no"), r.Number("occ_balance", "occur_balance"), r.Char("transfer_direction")).No.ToString() }
            } };
            // PTradeApi.OneKeyTransfer (362905, beside its history capital flow), which UFTApi hands it to: a
            // transfer with a bank the account links ('1' from the bank, '2' to it).
            Shared(362905, r => r.Str("transfer_direction", "occ_balance", "bank_no") != "", r =>
            {
                var account = Account(r.Str("fund_account"));
                Bank(account, r.Str("bank_no"));
                return new[] { new T2Row { { "entrust_no", BankTransfer(account, r.Str("bank_no"), r.Number("occ_balance"), r.Char("transfer_direction")).No.ToString() } } };
            });
            // The bank transfer flows and one's result by its number: UFTApi.QueryBankTransfer (332250, its fields
            // under numbers, the fund account "1032") and FutuUFTApi's (its fund account "1206"), FutuPTradeApi's
            // (332250, plain names), PTradeApi's and OptionPTradeApi's (362903, beside PTradeApi's max-buy query),
            // each row under the names its reader takes. A number asked answers its transfer or balance query; none
            // asked lists the transfers, paged by position.
            Func<T2Request, IEnumerable<T2Row>> transfers = r =>
            {
                var account = Account(r.Str("1206", "1032", "fund_account"));
                // UFTApi sends the number as an integer field: 0 when none is asked.
                string no = r.Str("1902", "346", "entrust_no").TrimStart('0');
                var listed = Flows(account).Where(f => no != "" ? f.No.ToString() == no && (f.Kind == "bank" || f.Kind == "balance") : f.Kind == "bank");
                return Page(listed, r, Named(r, "1019", "position_str"), Named(r, "1038", "6116", "request_num", "query_request_num"), (f, position) =>
                {
                    var bank = Banks(account).FirstOrDefault(b => b.No == f.BankNo);
                    double balance = Math.Abs(f.Amount);
                    return new T2Row
                    {
                        { "1755", f.Time }, { "1792", bank.Name ?? "" }, { "1902", f.No.ToString() }, { "1034", "0" }, { "8765", f.Name }, { "1068", balance }, { "2278", '2' }, { "1019", position },
                        { "584", f.Time }, { "7728", bank.Name ?? "" }, { "346", f.No.ToString() }, { "3650", "0" }, { "7790", f.Name }, { "7814", balance }, { "7844", '2' }, { "3536", position },
                        { "entrust_time", f.Time }, { "entrust_date", f.Date }, { "bank_name", bank.Name ?? "" }, { "branch_name", bank.Name ?? "" }, { "exchange_name", bank.Name ?? "" }, { "entrust_no", f.No.ToString() },
                        { "money_type", "0" }, { "trans_name", f.Name }, { "business_name", f.Name }, { "occur_type", f.Name }, { "occur_balance", balance }, { "occ_balance", balance },
                        { "bktrans_status", '2' }, { "entrust_status", '2' }, { "bank_no", f.BankNo }, { "bank_acct", bank.Account ?? "" }, { "client_id", account.ClientId },
                        { "cust_name", account.ClientName }, { "position_str", position }
                    };
                }, "ver_ctrl_flag");
            };
            functions[332250] = transfers;
            Shared(362903, r => r.Str("action_in") != "", transfers);
            // UFTApi.QueryClientCapital (333612), PTradeApi's and OptionPTradeApi's (362917): the client capital of
            // each system, the account's funds (no holder account) and what stands in the fast system under each
            // exchange type (its holder account), under the names each reads.
            functions[333612] = r =>
            {
                var account = Account(r.Str("1032", F(1032), "fund_account"));
                var rows = new List<(string Holder, double Balance)> { ("", EnableBalance(account)) };
                rows.AddRange(Of(fastFunds, account.FundAccount).Select(s => (account.StockAccounts.TryGetValue(s.Key, out var holder) ? holder : s.Key, s.Value)));
                return rows.Select(s => new T2Row
                {
                    { "5784", s.Balance }, { "5818", s.Balance }, { "15996", s.Balance }, { "1034", "0" }, { F(5784), s.Balance }, { F(5818), s.Balance }, { F(15996), s.Balance },
                    { F(3650), "0" }, { F(4210), s.Holder }, { "current_balance", s.Balance }, { "enable_balance", s.Balance }, { "fetch_balance", s.Balance }, { "money_type", "0" }
                });
            };
            functions[362917] = functions[333612];
            // UFTApi.CapitalTransfer (332507, "1068" the amount, "5248" the direction), PTradeApi's, OptionApi's and
            // OptionPTradeApi's (362818): CapitalAllocateViewModel's transfer into the fast system or back.
            functions[332507] = r => new[] { new T2Row { { F(6678), SystemTransfer(Account(r.Str("1032")), "system", "", r.Number("1068"), r.Char("5248")).No.ToString() } } };
            functions[362818] = r =>
            {
                var flow = SystemTransfer(Account(r.Str(F(1032), "fund_account")), "system", r.Str(F(1002), "exchange_type"), r.Number(F(7814), "occur_balance"), r.Char(F(20544), "trans_direction"));
                return new[] { new T2Row { { F(6678), flow.No.ToString() }, { "serial_no", flow.No.ToString() } } };
            };
            // USTExchangeTransfer (362842, PTradeApi's, which UFTApi hands it to): ExchangeTypeAllocateViewModel's
            // allocation of funds to the exchange type sent, or back.
            functions[362842] = r => new[] { new T2Row { { F(6678), SystemTransfer(Account(r.Str(F(1032))), "exchange", r.Str(F(1002)), r.Number(F(7814)), r.Char(F(20544))).No.ToString() } } };
            // SecuTransfer (362890, UFTApi's with the fund account under "1032", PTradeApi's under the lookup's
            // names): SecuTransferViewModel's shares into the fast system ('0') or back ('1'); none of no amount or of
            // more than the side they leave holds.
            functions[362890] = r =>
            {
                var account = Account(r.Str("1032", F(1032)));
                string code = r.Str(F(1712));
                long amount = r.Int(F(22460));
                char direction = r.Char(F(20544));
                var kept = Of(fastShares, account.FundAccount);
                kept.TryGetValue(code, out var there);
                // Shares stand in the fast system only as moved there from a holding, which the book keeps.
                account.Holdings.TryGetValue(code, out var held);
                if (amount <= 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The transfer amount must be positive.");
                if (direction == '1' ? amount > there : held == null || amount > EnableAmount(account, held))
                {
                    throw new T2Refusal(T2StandInServer.ErrorBadAmount, $"The transfer is more than the shares of {code} it moves from.");
                }
                long signed = direction == '1' ? -amount : amount;
                kept[code] = there + signed;
                held.Amount -= signed;
                return new[] { new T2Row { { F(6678), NextNo().ToString() } } };
            };
            // QuerySecufastStock (362985, PTradeApi's, as SecuTransferViewModel's share list opens): the account's
            // shares of the code asked that stand in the fast system, paged by position.
            functions[362985] = r =>
            {
                var account = Account(r.Str(F(1032)));
                return Page(Of(fastShares, account.FundAccount).Where(s => s.Value > 0 && Match(r.Str(F(1712)), s.Key)), r, F(3536), F(6116), (s, position) => new T2Row
                {
                    { F(1032), account.FundAccount }, { F(1002), Code(s.Key).ExchangeType }, { F(4210), account.StockAccounts.TryGetValue(Code(s.Key).ExchangeType, out var holder) ? holder : "" },
                    { F(1712), s.Key }, { F(1736), Code(s.Key).Name }, { F(1760), "0" }, { F(16054), s.Value }, { F(7028), s.Value }, { F(6768), s.Value }, { F(13388), LastPrice(s.Key) },
                    { F(13360), s.Value * LastPrice(s.Key) }, { F(3536), position }
                }, F(17582));
            };
        }

        /// <summary>The first of the fields that a request fills (callers of one function page under several names), else the first named.</summary>
        private static string Named(T2Request request, params string[] names) => names.FirstOrDefault(n => request.Str(n) != "") ?? names[0];
    }
}
