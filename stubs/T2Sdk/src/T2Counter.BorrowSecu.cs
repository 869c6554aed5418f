// Stand-in for the trading counter (see T2Counter.cs): the securities-borrowing channel's functions
// that IntentionApi sends for 008's screens, under the plain names of the calls they make: the codes
// the channel lends (the data file's "intention.code = term rate; …" lines, each a standard term and
// rate), their rates, summaries and lendable amounts, the deals that intentions at a standard make
// with the channel, the offers' confirms, the contracts they make and their confirms, and the
// contracts' extensions and their cancels. The intention orders themselves are in T2Counter.Services.cs.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace T2Sdk
{
    public sealed partial class T2Counter
    {
        /// <summary>The most the channel lends of a code to an account, and the fewest an intention names.</summary>
        private const long IntentionHighAmount = 1000000, IntentionLowAmount = 100;
        /// <summary>The codes the channel lends, each with its standard terms and rates.</summary>
        private readonly Dictionary<string, List<(long Term, double Rate)>> intentionRates = new Dictionary<string, List<(long, double)>>();
        private readonly List<IntentionContract> intentionDeals = new List<IntentionContract>();
        private readonly List<IntentionContract> intentionContracts = new List<IntentionContract>();
        private readonly List<IntentionContract> intentionExtensions = new List<IntentionContract>();

        /// <summary>
        /// A deal of an intention with the channel (its offer confirm '0' waiting, '1' agreed, '2' refused),
        /// the contract an agreed one makes ('0' waiting for its confirm, '1' in force; its extension
        /// status '1' while an extension is reported), or an extension of a contract ('2' reported, '6' cancelled).
        /// </summary>
        private sealed class IntentionContract
        {
            public string FundAccount, StockAccount, No, OrderId, Code, ExchangeType, ContractNo = "";
            public char Side, Status = '0', ExtendStatus = '0', BusinessType;
            public long Amount, Term;
            public double Rate;
            public int Date, Time, RecoverDate;
        }

        /// <summary>The standard terms and rates of a data-file line ("term rate; …").</summary>
        private static List<(long, double)> Standards(string value) => value.Split(';').Select(p => p.Trim().Split(' ')).Where(p => p.Length == 2)
            .Select(p => (long.Parse(p[0], CultureInfo.InvariantCulture), Number(p[1]))).ToList();

        /// <summary>An intention at a standard deals whole with the channel: filled, and its deal waits for the offer's confirm.</summary>
        private void IntentionDeal(T2Account account, T2Order order, string stockAccount)
        {
            order.Status = '8';
            order.BusinessAmount = order.Amount;
            PushReturns(account, order);
            intentionDeals.Add(new IntentionContract
            {
                FundAccount = account.FundAccount, StockAccount = stockAccount == "" ? StockAccount(account.FundAccount, order) : stockAccount, No = NextNo().ToString(),
                OrderId = order.No.ToString(), Code = order.Code, ExchangeType = order.ExchangeType, Side = order.Bs, Amount = order.Amount,
                Term = intentions[order.No].Term, Rate = intentions[order.No].Rate, Date = Today, Time = Now
            });
        }

        /// <summary>What the channel still lends of a code to an account (its high amount less what the account's borrowings dealt), and what the account may lend of it (what it may sell, its dealt lends kept out).</summary>
        private (long Borrow, long Lend) IntentionEnable(T2Account account, string code) => (IntentionHighAmount - IntentionDealt(account, code, '1'), Sellable(account, code));

        /// <summary>What the account's deals of a side (1 borrow, 2 lend) of a code came to.</summary>
        private long IntentionDealt(T2Account account, string code, char side) => intentionDeals.Where(d => d.FundAccount == account.FundAccount && d.Code == code && d.Side == side).Sum(d => d.Amount);

        /// <summary>The order side that the borrowing order panel sends and looks rates and summaries up by (401 borrow, 402 lend) of a kept side ('1' borrow, '2' lend).</summary>
        private static int IntentionSide(char side) => 400 + side - '0';

        /// <summary>The standards of the lendable codes, each a row per side (1 borrow, 2 lend).</summary>
        private IEnumerable<(string Code, char Side, long Term, double Rate)> IntentionStandards() =>
            intentionRates.SelectMany(c => c.Value.SelectMany(s => new[] { (c.Key, '1', s.Term, s.Rate), (c.Key, '2', s.Term, s.Rate) }));

        /// <summary>What is kept of the request's account and holder account (none of no holder account), and of its order (any, when it names none).</summary>
        private IEnumerable<IntentionContract> OfHolder(IEnumerable<IntentionContract> kept, T2Request r) =>
            kept.Where(c => c.FundAccount == Account(r.Str("fund_account")).FundAccount && r.Str("stock_account") == c.StockAccount && Match(r.Str("order_id"), c.OrderId));

        private void AddBorrowSecuFunctions()
        {
            // IntentionCodeInfoGetAsync (the channel's code list, which the order and extension
            // screens look a code up in): the lendable codes, of fixed rates (marker '0').
            functions[363110] = r => Page(intentionRates.Keys.Select(Code), r, "position_str", "query_request_num", (c, position) => new T2Row
            {
                { "init_date", Today }, { "exchange_type", c.ExchangeType }, { "stock_code", c.Code }, { "stock_name", c.Name }, { "stock_kind", '1' }, { "marker_refflag", '0' },
                { "stock_status", '0' }, { "report_unit", 100 }, { "high_amount", IntentionHighAmount }, { "low_amount", IntentionLowAmount },
                { "borrow_rate", intentionRates[c.Code][0].Rate }, { "lend_rate", intentionRates[c.Code][0].Rate }, { "position_str", position }
            });
            // OnIntentionCodeRateGetRequest (the order screen's rate choices) and IntentionTargetSummaryQry
            // (its declarable amount): each standard of each side, with what the account may borrow or lend.
            functions[363111] = r => Page(IntentionStandards(), r, "position_str", "query_request_num", (s, position) => new T2Row
            {
                { "stock_code", s.Code }, { "order_side", IntentionSide(s.Side) }, { "entrust_term", s.Term }, { "entrust_rate", s.Rate }, { "position_str", position }
            });
            functions[363114] = r =>
            {
                var account = Account(r.Str("fund_account"));
                return Page(IntentionStandards(), r, "position_str", "query_request_num", (s, position) => new T2Row
                {
                    { "stock_code", s.Code }, { "order_side", IntentionSide(s.Side) }, { "entrust_term", s.Term }, { "entrust_rate", s.Rate }, { "trade_type", '1' },
                    { "enable_amount", s.Side == '1' ? IntentionEnable(account, s.Code).Borrow : IntentionEnable(account, s.Code).Lend }, { "position_str", position }
                });
            };
            // OnIntentionExchangeRateGetRequest (the bargain path's bounds): the terms and rates that the
            // standards span.
            functions[363112] = r =>
            {
                var all = intentionRates.Values.SelectMany(v => v).ToList();
                return Page(all.Count == 0 ? new (long, double)[0] : new[] { (0L, 0d) }, r, "position_str", "query_request_num", (x, position) => new T2Row
                {
                    { "init_date", Today }, { "stock_type", "0" }, { "down_term", all.Min(s => s.Term) }, { "up_term", all.Max(s => s.Term) }, { "down_rate", all.Min(s => s.Rate) },
                    { "up_rate", all.Max(s => s.Rate) }, { "rate_diff", 0d }, { "modify_date", Today }, { "position_str", position }
                });
            };
            // OnIntentionCodeSummaryQryRequest (the code summary screen): what the account may borrow and lend of each code.
            functions[363113] = r =>
            {
                var account = Account(r.Str("fund_account"));
                return Page(intentionRates.Keys.Where(c => Match(r.Str("stock_code"), c)), r, "position_str", "query_request_num", (c, position) => new T2Row
                {
                    { "stock_code", c }, { "borrow_enable_amount", IntentionEnable(account, c).Borrow }, { "lend_enable_amount", IntentionEnable(account, c).Lend }, { "position_str", position }
                });
            };
            // LendCodeQueryAsync (the lendable code screen): each standard of each code, with what the
            // channel has lent of it and still lends.
            functions[363121] = r =>
            {
                Account(r.Str("fund_account"));
                return Page(IntentionStandards().Where(s => s.Side == '1'), r, "position_str", "query_request_num", (s, position) =>
                {
                    long matched = intentionDeals.Where(d => d.Code == s.Code && d.Side == '1' && d.Term == s.Term && d.Rate == s.Rate).Sum(d => d.Amount);
                    return new T2Row
                    {
                        { "exchange_type", Code(s.Code).ExchangeType }, { "stock_code", s.Code }, { "stock_name", Code(s.Code).Name }, { "business_date", Today }, { "entrust_term", s.Term },
                        { "entrust_rate", s.Rate }, { "amount", IntentionHighAmount }, { "match_amount", matched }, { "unmatch_amount", IntentionHighAmount - matched }, { "valid_flag", "1" },
                        { "position_str", position }
                    };
                });
            };
            // IntentionDealQry and ContractQueryAsync (the deal and contract screens, per holder account):
            // the deals and contracts of the account and holder account asked, paged.
            functions[363117] = r => Page(OfHolder(intentionDeals, r), r, "position_str", "query_request_num", (d, position) => new T2Row
            {
                { "stock_account", d.StockAccount }, { "stock_code", d.Code }, { "stock_name", Code(d.Code).Name }, { "exchange_type", d.ExchangeType }, { "order_id", d.OrderId },
                { "business_id", d.No }, { "business_date", d.Date }, { "business_time", d.Time }, { "confirm_status", d.Status }, { "real_status", '0' }, { "business_term", d.Term },
                { "business_rate", d.Rate }, { "business_amount", d.Amount }, { "compact_id", d.ContractNo }, { "rival_org_name", "示例机构" }, { "position_str", position }
            });
            functions[363118] = r => Page(OfHolder(intentionContracts, r), r, "position_str", "query_request_num", (c, position) => new T2Row
            {
                { "stock_account", c.StockAccount }, { "business_date", c.Date }, { "business_id", c.OrderId }, { "contract_no_s", c.No }, { "contract_no", c.ContractNo }, { "stock_code", c.Code },
                { "stock_name", Code(c.Code).Name }, { "exchange_type", c.ExchangeType }, { "contract_type", '0' }, { "order_side", IntentionSide(c.Side) }, { "contract_amount", c.Amount },
                { "contract_term", c.Term }, { "contract_rate", c.Rate }, { "contract_status", c.Status }, { "begin_date", c.Date }, { "create_date", c.Date },
                { "end_date", AddDays(c.Date, (int)c.Term) }, { "extend_status", c.ExtendStatus },
                { "position_str", position }
            });
            // IntentionOfferConfirmAsync (the deal screen's agree '1' and refuse '0'): a deal waiting for
            // its confirm is agreed, which makes its contract, or refused.
            functions[363102] = r =>
            {
                var deal = OfHolder(intentionDeals, r).FirstOrDefault(d => d.No == r.Str("business_id") && d.Status == '0')
                    ?? throw new T2Refusal(ErrorNoOrder, $"No deal {r.Str("business_id")} waiting for its confirm.");
                deal.Status = r.Char("agree_flag") == '1' ? '1' : '2';
                if (deal.Status == '1')
                {
                    deal.ContractNo = NextNo().ToString();
                    intentionContracts.Add(new IntentionContract
                    {
                        FundAccount = deal.FundAccount, StockAccount = deal.StockAccount, No = deal.ContractNo, ContractNo = deal.ContractNo, OrderId = deal.OrderId, Code = deal.Code,
                        ExchangeType = deal.ExchangeType, Side = deal.Side, Amount = deal.Amount, Term = deal.Term, Rate = deal.Rate, Date = Today, Time = Now
                    });
                }
                return new[] { new T2Row { { "error_no", 0 }, { "error_info", "" } } };
            };
            // IntentionContractConfirmAsync (the contract screen's confirm, by its numbers): a contract
            // waiting for its confirm comes into force.
            functions[363105] = r =>
            {
                var account = Account(r.Str("fund_account")).FundAccount;
                var contract = intentionContracts.FirstOrDefault(c => c.FundAccount == account && c.No == r.Str("contract_nos") && c.Status == '0')
                    ?? throw new T2Refusal(ErrorNoOrder, $"No contract {r.Str("contract_nos")} waiting for its confirm.");
                contract.Status = '1';
                return new[] { new T2Row { { "error_no", 0 }, { "error_info", "" } } };
            };
            // IntentionExtendEntrustAsync (the extension dialog of a contract in force), its query
            // (IntentionExtendEntrustQry) and IntentionExtendWithdrawAsync (the extension screen's cancel):
            // an extension of no more than the contract's amount is kept reported until it is cancelled.
            functions[363103] = r =>
            {
                var account = Account(r.Str("fund_account")).FundAccount;
                var contract = intentionContracts.FirstOrDefault(c => c.FundAccount == account && c.No == r.Str("contract_no_s") && c.Status == '1')
                    ?? throw new T2Refusal(ErrorNoOrder, $"No contract {r.Str("contract_no_s")} in force.");
                if (r.Int("entrust_amount") <= 0 || r.Int("entrust_amount") > contract.Amount) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The extension amount must be positive and no more than the contract's.");
                contract.ExtendStatus = '1';
                var extension = new IntentionContract
                {
                    FundAccount = account, StockAccount = contract.StockAccount, No = contract.No, OrderId = NextNo().ToString(), Code = contract.Code, ExchangeType = contract.ExchangeType,
                    Status = '2', BusinessType = r.Char("business_type"), RecoverDate = (int)r.Int("recover_date"), Amount = r.Int("entrust_amount"), Term = r.Int("entrust_term"),
                    Rate = r.Number("entrust_rate"), Date = Today, Time = Now
                };
                intentionExtensions.Add(extension);
                return new[] { new T2Row { { "order_id", extension.OrderId } } };
            };
            functions[363116] = r => Page(OfHolder(intentionExtensions, r), r, "position_str", "query_request_num", (e, position) => new T2Row
            {
                { "stock_account", e.StockAccount }, { "order_id", e.OrderId }, { "intention_type", e.BusinessType }, { "order_status", e.Status }, { "stock_code", e.Code },
                { "entrust_term", e.Term }, { "entrust_rate", e.Rate }, { "entrust_amount", e.Amount }, { "withdraw_amount", e.Status == '6' ? e.Amount : 0 }, { "business_amount", 0 },
                { "recover_date", e.RecoverDate }, { "position_str", position }
            });
            functions[363104] = r =>
            {
                var extension = OfHolder(intentionExtensions, r).FirstOrDefault(e => e.Status == '2' && r.Str("order_id") != "")
                    ?? throw new T2Refusal(ErrorNoOrder, $"No reported extension {r.Str("order_id")}.");
                extension.Status = '6';
                intentionContracts.Single(c => c.FundAccount == extension.FundAccount && c.No == extension.No).ExtendStatus = '0';
                return new[] { new T2Row { { "order_id", extension.OrderId } } };
            };
        }
    }
}
