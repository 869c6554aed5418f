// Stand-in for the trading counter (see T2Counter.cs): the swap functions, under the plain names
// their APIs write: the OTC swap login, contract signature, query and stop, ask
// prices, fund applies and assets (OTCSwapApi, the OTC swap screens through LoginHelper.OTCSwapLogin's
// user), and the return swap's functions (SwapApi), which name their account by the token of its login
// alone.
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
        /// <summary>The OTC swap ask prices: each one's account, date, serial and quote numbers, underlying, amounts, dates and status ('0' kept, '1' dealt, '2' withdrawn).</summary>
        private readonly List<(string FundAccount, long Date, long SerialNo, string No, char ExchangeType, string Code, char EquityPosition, double Balance, double Amount, long BeginDate, long EndDate, char Status)> askPrices =
            new List<(string, long, long, string, char, string, char, double, double, long, long, char)>();
        /// <summary>The OTC swap fund applies (出入金申请): each one's account, date, time, serial and allot numbers, direction ('1' in, '2' out), bank card and balance.</summary>
        private readonly List<(string FundAccount, long Date, long Time, long SerialNo, string No, char Direction, string[] Card, double Balance)> balanceApplies =
            new List<(string, long, long, long, string, char, string[], double)>();
        /// <summary>The OTC swap contracts' stop applies: each one's account, date, serial and allot numbers, contract and amount.</summary>
        private readonly List<(string FundAccount, long Date, long SerialNo, string No, string Contract, double Amount)> stopApplies =
            new List<(string, long, long, string, string, double)>();
        /// <summary>The return swap orders, each with the contract it names (the account's own, its fund account, where it names none).</summary>
        private readonly Dictionary<T2Order, string> swapOrders = new Dictionary<T2Order, string>();

        /// <summary>The account of a swap login's token; refused where no login gave it.</summary>
        private T2Account SwapAccount(string token) =>
            tokens.TryGetValue(token, out var account) ? account : throw new T2Refusal(ErrorNoAccount, "The swap request's token names no logged-in account.");

        /// <summary>Gives a kept ask price of the request's account (by its quote number) its new status, and its place; refused where none is kept.</summary>
        private int AskPrice(T2Request r, char status)
        {
            var fundAccount = Account(r.Str("fund_account")).FundAccount;
            int i = askPrices.FindIndex(a => a.FundAccount == fundAccount && a.No == r.Str("optquote_no") && a.Status == '0');
            if (i < 0) throw new T2Refusal(ErrorNoOrder, "The account keeps no such ask price.");
            var ask = askPrices[i];
            ask.Status = status;
            askPrices[i] = ask;
            return i;
        }

        /// <summary>What an OTC swap account may take out: its enable balance less the balance its out applies ask.</summary>
        private double OTCSwapEnable(T2Account account) =>
            EnableBalance(account) - balanceApplies.Where(a => a.FundAccount == account.FundAccount && a.Direction == '2').Sum(a => a.Balance);

        /// <summary>The amount of an OTC swap contract that no stop apply asks.</summary>
        private double ContractAvailable(string no) => swapContracts.Where(c => c.No == no).Sum(c => c.Amount) - stopApplies.Where(s => s.Contract == no).Sum(s => s.Amount);

        /// <summary>An OTC swap fund apply (ApplyAssetViewModel, 5621823 in and 5621822 out) of the account to one of its client's bank cards,
        /// numbered and kept; refused where it names no balance or another card, or takes out more than the account may.</summary>
        private IEnumerable<T2Row> BalanceApply(T2Request r, char direction)
        {
            var account = Account(r.Str("fund_account"));
            double balance = r.Number("occur_balance");
            if (balance <= 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The apply names no balance.");
            var card = account.BankCards.FirstOrDefault(c => c[0] == r.Str("bank_account")) ?? throw new T2Refusal(ErrorNoAccount, $"The client has no bank card {r.Str("bank_account")}.");
            if (direction == '2' && balance > OTCSwapEnable(account)) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The out apply is more than the account may take out.");
            var no = NextNo().ToString();
            balanceApplies.Add((account.FundAccount, Today, Now, NextNo(), no, direction, card, balance));
            return new[] { new T2Row { { "init_date", Today }, { "allot_no", no } } };
        }

        /// <summary>The account's contracts held under another: its "contract.&lt;id&gt; = the contract it is held under" lines.</summary>
        private static IEnumerable<(string Id, string Parent)> SubContracts(T2Account account) =>
            account.LinesOf("contract").Select(l => (l.Key, l.Value.Trim()));

        /// <summary>The account's return swap contracts: its own (its fund account), those held under another and those its orders named.</summary>
        private IEnumerable<string> SwapContracts(T2Account account) =>
            new[] { account.FundAccount }.Concat(SubContracts(account).Select(c => c.Id)).Concat(account.Orders.Where(swapOrders.ContainsKey).Select(o => swapOrders[o])).Distinct();

        /// <summary>Enters a return swap order in the book under its contract, known before its returns are pushed.</summary>
        private T2Order SwapEntrust(T2Account account, string contract, string exchangeType, string code, long side, long amount, double price, string type) =>
            Entrust(account, exchangeType, code, side == 1 ? '1' : '2', amount, price, type, "swap", booked: order => swapOrders[order] = contract == "" ? account.FundAccount : contract);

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
                    { "compact_amount", c.Amount }, { "compavail_amount", ContractAvailable(c.No) }, { "compavail_balance", c.Amount == 0 ? c.Balance : c.Balance * ContractAvailable(c.No) / c.Amount },
                    { "position_str", position }
                });
            // OTCSwapApi.OTCSwapAskPriceApply (AddAskPriceViewModel.OnOK): an ask price numbered and
            // kept, refused as the contract signature is where it names no balance or amount.
            functions[5621898] = r =>
            {
                var account = Account(r.Str("fund_account"));
                if (r.Number("occur_balance") <= 0 || r.Number("occur_amount") <= 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The ask price names no balance or amount.");
                long serialNo = NextNo();
                var no = NextNo().ToString();
                askPrices.Add((account.FundAccount, Today, serialNo, no, r.Char("opt_exchange_type"), r.Str("opt_underly_code"), r.Char("equity_position"),
                    r.Number("occur_balance"), r.Number("occur_amount"), r.Int("begin_date"), r.Int("end_date"), '0'));
                return new[] { new T2Row { { "init_date", Today }, { "serial_no", serialNo }, { "optquote_no", no } } };
            };
            // OTCSwapApi.OTCSwapAskPriceQry (OTCSwapService.RefreshAskPriceInfos, the ask price list):
            // the account's ask prices kept between the dates asked, paged.
            functions[5623211] = r => Page(askPrices.Where(a => a.FundAccount == Account(r.Str("fund_account")).FundAccount && Match(r.Str("opt_underly_code"), a.Code)
                && Between(a.Date, r.Int("begin_date"), r.Int("end_date"))), r, "position_str", "query_request_num", (a, position) => new T2Row
                {
                    { "init_date", a.Date }, { "serial_no", a.SerialNo }, { "curr_time", Now }, { "optquote_no", a.No }, { "optquote_status", a.Status }, { "opt_exchange_type", a.ExchangeType },
                    { "opt_underly_code", a.Code }, { "opt_underly_name", Code(a.Code).Name }, { "equity_position", a.EquityPosition }, { "occur_balance", a.Balance },
                    { "occur_amount", a.Amount }, { "begin_date", a.BeginDate }, { "end_date", a.EndDate }, { "valid_date", a.EndDate }, { "position_str", position }
                });
            // OTCSwapApi.OTCSwapAskPriceWithdraw (the ask price list's cancel) and OTCSwapTurnToDealSign
            // (AskPriceToDealViewModel, opened from that list): a kept ask price of the account is
            // withdrawn, or signed as a contract (kept as 5621894 keeps one) and dealt.
            functions[5621896] = r =>
            {
                AskPrice(r, '2');
                return new T2Row[0];
            };
            functions[5621895] = r =>
            {
                var ask = askPrices[AskPrice(r, '1')];
                var no = NextNo().ToString();
                swapContracts.Add((ask.FundAccount, no, ask.ExchangeType, ask.Code, ask.Balance, ask.Amount, ask.BeginDate, ask.EndDate));
                return new[] { new T2Row { { "init_date", Today }, { "serial_no", NextNo() }, { "allot_no", no }, { "confirm_archive_no", no } } };
            };
            // OTCSwapApi.OTCSwapUnderlyCodeQry (OTCSwapService.GetUnderlyCodeInfos, the ask price and
            // add-contract panels): the stocks of [codes] as the underlyings, paged.
            functions[5621701] = r =>
            {
                Account(r.Str("fund_account"));
                return Page(codes.Values.Where(c => c.Kind == "codes" && Match(r.Str("opt_underly_code"), c.Code) && Match(r.Str("en_opt_exchange_type"), c.ExchangeType)),
                    r, "position_str", "query_request_num", (c, position) => new T2Row
                {
                    { "opt_exchange_type", c.ExchangeType[0] }, { "opt_underly_code", c.Code }, { "opt_underly_name", c.Name }, { "position_str", position }
                });
            };
            // OTCSwapApi.QueryOTCSwapBankCard (the add-contract dialog as it opens): the bank cards of
            // the data file's bank_cards line of the account.
            functions[5621766] = r => Account(r.Str("fund_account")).BankCards.Select(c => new T2Row
            {
                { "bank_account", c[0] }, { "bank_account_name", c.ElementAtOrDefault(1) ?? "" }, { "bank_branch_name", c.ElementAtOrDefault(2) ?? "" }, { "bank_bigpay_no", c.ElementAtOrDefault(3) ?? "" }
            });
            // OTCSwapApi.OTCSwapInBalanceApply and OTCSwapOutBalanceApply (ApplyAssetViewModel), and
            // OTCSwapBalanceApplyQry (QueryOTCAssetApplyViewModel): the account's fund applies kept
            // between the dates asked (of an allot number when one is named), paged.
            functions[5621823] = r => BalanceApply(r, '1');
            functions[5621822] = r => BalanceApply(r, '2');
            functions[5623208] = r => Page(balanceApplies.Where(a => a.FundAccount == Account(r.Str("fund_account")).FundAccount && Match(r.Str("allot_no"), a.No)
                && Between(a.Date, r.Int("begin_date"), r.Int("end_date"))), r, "position_str", "query_request_num", (a, position) => new T2Row
                {
                    { "init_date", a.Date }, { "serial_no", a.SerialNo }, { "curr_time", a.Time }, { "allot_no", a.No }, { "bank_account", a.Card[0] },
                    { "bank_account_name", a.Card.ElementAtOrDefault(1) ?? "" }, { "bank_branch_name", a.Card.ElementAtOrDefault(2) ?? "" }, { "bank_bigpay_no", a.Card.ElementAtOrDefault(3) ?? "" },
                    { "occur_balance", a.Balance }, { "optorder_status", "0" }, { "position_str", position }
                });
            // OTCSwapApi.OTCSwapAssetQry (QueryOTCAssetViewModel): the account's funds, what it may take
            // out, and its contracts' balance and floating income at the underlyings' last prices.
            functions[5621763] = r =>
            {
                var account = Account(r.Str("fund_account"));
                var held = swapContracts.Where(c => c.FundAccount == account.FundAccount).ToList();
                return new[] { new T2Row
                {
                    { "current_balance", account.Balance }, { "enable_balance", OTCSwapEnable(account) }, { "hold_income_float", held.Sum(c => c.Amount * LastPrice(c.Code) - c.Balance) },
                    { "settlement_balance", held.Sum(c => c.Balance) }, { "income_balance", 0d }
                } };
            };
            // OTCSwapApi.OTCSwapContractStopApply (StopContractApplyViewModel, 合约明细's stop) and
            // OTCSwapEtrustQry (QueryOTCContractApplyStatusViewModel): a stop of an amount of a contract of
            // the account, refused where it names none or more than no stop asks yet (compavail_amount,
            // 5623209), numbered and kept; the account's stop applies between the dates asked, paged, each
            // under the number of the function that made it.
            functions[5621893] = r =>
            {
                var account = Account(r.Str("fund_account"));
                var contract = swapContracts.FirstOrDefault(c => c.FundAccount == account.FundAccount && c.No == r.Str("swapcompact_no"));
                if (contract.No == null) throw new T2Refusal(ErrorNoOrder, $"The account has no contract {r.Str("swapcompact_no")}.");
                double amount = r.Number("apply_amount");
                if (amount <= 0 || amount > ContractAvailable(contract.No)) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The stop amount must be positive and no more than the contract has left.");
                long serialNo = NextNo();
                var no = NextNo().ToString();
                stopApplies.Add((account.FundAccount, Today, serialNo, no, contract.No, amount));
                return new[] { new T2Row { { "init_date", Today }, { "serial_no", serialNo }, { "allot_no", no } } };
            };
            functions[5623210] = r => Page(stopApplies.Where(s => s.FundAccount == Account(r.Str("fund_account")).FundAccount && Match(r.Str("swapcompact_no", "confirm_archive_no"), s.Contract)
                && Between(s.Date, r.Int("begin_date"), r.Int("end_date"))), r, "position_str", "query_request_num", (s, position) =>
                {
                    var c = swapContracts.First(k => k.No == s.Contract);
                    return new T2Row
                    {
                        { "init_date", s.Date }, { "serial_no", s.SerialNo }, { "allot_no", s.No }, { "swapcompact_no", s.Contract }, { "confirm_archive_no", s.Contract }, { "business_flag", 5621893 },
                        { "optorder_status", "0" }, { "opt_exchange_type", c.ExchangeType }, { "opt_underly_code", c.Code }, { "opt_underly_name", Code(c.Code).Name }, { "position_str", position }
                    };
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
                var order = SwapEntrust(SwapAccount(r.Str("142")), r.Str("3160"), r.Str("1002"), r.Str("3440"), r.Int("3272"), r.Int("456"), r.Number("488"), r.Str("3330"));
                return new[] { new T2Row { { "1790", order.No.ToString() } } };
            };
            // SwapApi.SwapSecuBatchEntrust (the basket import's manual orders): each row of the
            // order list (its contract under fund_account, its amount under client_id) enters the
            // book with the batch's code, side, type and price; a refused row is left out of the
            // answer, whose rows (contract and number) come packed in one field.
            functions[360016] = r =>
            {
                var account = SwapAccount(r.Str("用户token"));
                var rows = new List<T2Row>();
                foreach (var part in r.Rows("撤单表达式"))
                {
                    try
                    {
                        var order = SwapEntrust(account, part.Str("fund_account"), r.Str("交易市场"), r.Str("证券代码"), r.Int("委托方向"), part.Int("client_id"), r.Number("委托价格"), r.Str("委托类型"));
                        rows.Add(new T2Row { { "批次号", "" }, { "交易需求书编号", swapOrders[order] }, { "委托编号", order.No.ToString() } });
                    }
                    catch (T2Refusal)
                    {
                    }
                }
                return new[] { new T2Row { { "应答内容文本srvCont", T2StandInServer.Pack(rows) } } };
            };
            // SwapApi.SwapSecuWithdraw (the basket import's cancel) and SwapSecuWithdrawAsync
            // (SwapUser's batch cancel, the order query's cancel): the order is cancelled as the
            // book holds it; the async reply reads its number as the archived one.
            functions[363018] = r =>
            {
                var order = Withdraw(SwapAccount(r.Str("user_token")), r.Int("order_id"));
                return new[] { new T2Row { { "order_id", order.No.ToString() }, { "archives_entrust_no", order.No.ToString() } } };
            };
            // SwapApi.SwapBatchWithdraw (the basket import's manual cancel): each number of the list.
            functions[360017] = r =>
            {
                var account = SwapAccount(r.Str("用户token"));
                foreach (var part in r.Rows("撤单表达式")) Withdraw(account, part.Int("entrust_no"));
                return new T2Row[0];
            };
            // SwapApi.QuerySwapContract (SwapContractQueryService, SwapTradeData's contracts): the
            // account's own contract, those held under another and those its orders named, on the
            // account's funds (cross, '1').
            functions[363010] = r =>
            {
                var account = SwapAccount(r.Str("user_token"));
                return SwapContracts(account).Select(c => new T2Row
                {
                    { "contract_id", c }, { "enable_balance", account.Balance }, { "fund_account", account.FundAccount }, { "client_id", account.ClientId },
                    { "client_name", account.ClientName }, { "cross_flag", '1' }
                });
            };
            // SwapApi.SwapHeartBeat (SwapUser's heartbeat, a minute apart): the login's token stays
            // good and comes back; SwapLogout (SwapUser's logout) ends it.
            functions[363000] = r =>
            {
                SwapAccount(r.Str("User_token"));
                return new[] { new T2Row { { "User_token", r.Str("User_token") } } };
            };
            functions[363002] = r =>
            {
                SwapAccount(r.Str("user_token"));
                tokens.Remove(r.Str("user_token"));
                return new T2Row[0];
            };
            // SwapApi.SwapFundQry (SwapTradeData.Update, the heartbeat, SwapFundQueryService, the
            // file export): the account's funds, under each of its contracts (they share them).
            functions[363014] = r =>
            {
                var account = SwapAccount(r.Str("user_token"));
                return new[] { new T2Row
                {
                    { "fund_account", account.FundAccount }, { "contract_id", r.Str("contract_id") == "" ? account.FundAccount : r.Str("contract_id") }, { "money_type", r.Str("money_type") },
                    { "current_balance", account.Balance }, { "enable_balance", account.Balance }, { "fetch_balance", account.Balance }, { "client_id", account.ClientId }
                } };
            };
            // SwapApi.QuerySwapPosition (SwapTradeData.Update, SwapPositionQueryService, the agreed
            // swap query, the file export): what each contract's filled swap orders hold of a code, paged.
            functions[363011] = r =>
            {
                var account = SwapAccount(r.Str("wt_user_token"));
                var held = account.Deals.Where(d => swapOrders.ContainsKey(d.Order) && Match(r.Str("contract_id"), swapOrders[d.Order]) && Match(r.Str("security_code"), d.Order.Code)
                    && Match(r.Str("exchange_type"), d.Order.ExchangeType)).GroupBy(d => (Contract: swapOrders[d.Order], d.Order.Code, d.Order.ExchangeType));
                return Page(held, r, "position_str", "query_request_num", (g, position) =>
                {
                    long amount = g.Sum(d => d.Order.Bs == '1' ? d.Amount : -d.Amount), bought = g.Where(d => d.Order.Bs == '1').Sum(d => d.Amount);
                    double cost = bought == 0 ? 0 : g.Where(d => d.Order.Bs == '1').Sum(d => d.Amount * d.Price) / bought;
                    return new T2Row
                    {
                        { "fund_account", account.FundAccount }, { "contract_id", g.Key.Contract }, { "exchange_type", g.Key.ExchangeType }, { "security_code", g.Key.Code },
                        { "security_name", Code(g.Key.Code).Name }, { "current_amount", amount }, { "enable_amount", amount }, { "cost_price", cost }, { "cost_balance", cost * amount },
                        { "market_value", amount * LastPrice(g.Key.Code) }, { "client_id", account.ClientId }, { "position_str", position }
                    };
                });
            };
            // SwapApi.QuerySwapContractRelaInfo (SwapTradeData.InitContractIdRelation): the account's
            // contracts held under another.
            functions[363026] = r => SubContracts(SwapAccount(r.Str("user_token"))).Select((c, i) => new T2Row
            {
                { "contract_id", c.Id }, { "parent_contract_id", c.Parent }, { "seq_no", (i + 1).ToString() }
            });
            // SwapApi.QuerySwapUnSplit (ReturnSwapUnSplitQryViewModel): each deal of a contract that others
            // are held under (363026), none of which the book splits, with the number of contracts it is
            // to be split to.
            functions[363035] = r =>
            {
                var account = SwapAccount(r.Str(F(142)));
                var subs = SubContracts(account).ToList();
                return account.Deals.Where(d => swapOrders.ContainsKey(d.Order) && subs.Any(s => s.Parent == swapOrders[d.Order])).Select(d => new T2Row
                {
                    { F(1032), account.FundAccount }, { F(55746), swapOrders[d.Order] }, { F(58604), account.ClientName }, { F(58644), swapOrders[d.Order] }, { F(56000), swapOrders[d.Order] },
                    { F(56198), d.SerialNo.ToString() }, { F(1002), d.Order.ExchangeType }, { F(3440), d.Order.Code }, { F(3674), d.Order.Name }, { F(3650), "0" },
                    { F(3272), d.Order.Bs == '1' ? "1" : "2" }, { F(1516), d.Price }, { F(58686), d.Amount }, { F(1204), d.Amount * d.Price }, { F(1356), d.Order.Date },
                    { F(58732), 0 }, { F(58762), subs.Count(s => s.Parent == swapOrders[d.Order]) }, { F(58788), "0" }
                });
            };
            // SwapApi.SwapCodeQry (SwapTradeData.QueryCodeInfo, the swap code and order panels, the
            // basket import, the file export): the stocks of [codes], paged.
            functions[363019] = r =>
            {
                SwapAccount(r.Str("user_token"));
                return Page(codes.Values.Where(c => c.Kind == "codes" && Match(r.Str("security_code"), c.Code)), r, "position_str", "query_request_num", (c, position) => new T2Row
                {
                    { "exchange_type", c.ExchangeType }, { "security_code", c.Code }, { "security_name", c.Name }, { "position_str", position }
                });
            };
            // SwapApi.QuerySwapEntrust (SwapEntrustQueryService per contract, SwapTradeData's
            // single-order check, the file export): the account's swap orders, paged.
            functions[363012] = r =>
            {
                var account = SwapAccount(r.Str("wt_user_token"));
                return Page(account.Orders.Where(o => swapOrders.ContainsKey(o) && Match(r.Str("contract_id"), swapOrders[o]) && Match(r.Str("exchange_type"), o.ExchangeType)
                    && Match(r.Str("order_id"), o.No.ToString())), r, "position_str", "query_request_num", (o, position) => new T2Row
                {
                    { "fund_account", account.FundAccount }, { "contract_id", swapOrders[o] }, { "entrust_date", o.Date }, { "entrust_time", o.Time }, { "order_id", o.No.ToString() },
                    { "order_side", o.Bs == '1' ? 1 : 2 }, { "order_type", int.TryParse(o.Prop, out var type) ? type : 0 }, { "exchange_type", o.ExchangeType }, { "order_status", o.Status },
                    { "security_code", o.Code }, { "security_name", o.Name }, { "entrust_amount", o.Amount }, { "entrust_price", o.Price }, { "withdraw_amount", o.WithdrawAmount },
                    { "business_amount", o.BusinessAmount }, { "business_price", o.BusinessPrice }, { "business_balance", o.BusinessAmount * o.BusinessPrice }, { "client_id", account.ClientId },
                    { "client_name", account.ClientName }, { "position_str", position }
                });
            };
            // SwapApi.QuerySwapDeal (SwapDealQueryService per contract, SwapTradeData's fill check):
            // the fills of the account's swap orders, paged.
            functions[363013] = r =>
            {
                var account = SwapAccount(r.Str("user_token"));
                return Page(account.Deals.Where(d => swapOrders.ContainsKey(d.Order) && Match(r.Str("deal_contract_id"), swapOrders[d.Order]) && Match(r.Str("exchange_type"), d.Order.ExchangeType)
                    && Match(r.Str("deal_order_id"), d.Order.No.ToString())), r, "position_str", "query_request_num", (d, position) => new T2Row
                {
                    { "fund_account", account.FundAccount }, { "deal_contract_id", swapOrders[d.Order] }, { "init_date", d.Order.Date }, { "exchange_type", d.Order.ExchangeType },
                    { "real_type", '0' }, { "real_status", '0' }, { "deal_security_code", d.Order.Code }, { "security_name", d.Order.Name }, { "deal_order_side", d.Order.Bs == '1' ? 1 : 2 }, { "business_price", d.Price },
                    { "business_amount", d.Amount }, { "business_time", d.Time }, { "business_id", d.SerialNo.ToString() }, { "business_balance", d.Amount * d.Price },
                    { "deal_order_id", d.Order.No.ToString() }, { "deal_order_status", d.Order.Status }, { "entrust_date", d.Order.Date }, { "position_str", position }
                });
            };
            // SwapApi.SwapOptiPrePayQry (the return swap screen's margin tab, the file export): the token comes
            // under version and the contract under operator_no, as the API packs them; the contract's prepaid
            // balance on the value date is the account's funds, which its contracts share (363014); a contract the
            // account does not have has none.
            functions[363022] = r =>
            {
                var account = SwapAccount(r.Str("version"));
                return SwapContracts(account).Where(c => c == r.Str("operator_no")).Select(c => new T2Row
                {
                    { "client_id", account.ClientId }, { "client_name", account.ClientName }, { "prepay_balance", account.Balance }, { "value_date", r.Int("value_date") }
                });
            };
        }
    }
}
