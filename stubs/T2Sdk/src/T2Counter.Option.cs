// Stand-in for the trading counter (see T2Counter.cs): the option functions that OptionPTradeApi
// sends (LoginHelper.OptionLogin, the option trade data, the option order, covered-lock and
// exercise panels), each read and answered under the names that API uses for it: camelCase,
// PascalCase, plain numbers, or its hidden lookup (F).
using System.Collections.Generic;
using System.Linq;

namespace T2Sdk
{
    public sealed partial class T2Counter
    {
        private void AddOptionFunctions()
        {
            // OptionPTradeApi.LoginAsync: its values stand one field later than its names, so the
            // account comes under ver_no and the password under s_version_no. It logs in an option
            // account only.
            functions[362100] = r =>
            {
                var account = Login(r.Str("ver_no"), r.Str("s_version_no"), 'B');
                return new[] { new T2Row { { "branch_no", account.BranchNo }, { "init_date", Today }, { "client_id", account.ClientId }, { "client_name", account.ClientName },
                    { "fund_account", account.FundAccount }, { "user_token", System.Guid.NewGuid().ToString("N") }, { "asset_prop", account.AssetProp } } };
            };
            // OptionPTradeApi.StockAccountQryReq (OptionTradeData.QueryOptionStockAccount).
            functions[362817] = r => Account(r.Str(F(1032))).StockAccounts.Where(a => Match(r.Str(F(1002)), a.Key))
                .Select(a => new T2Row { { F(1002), a.Key }, { F(4210), a.Value } });
            // OptionPTradeApi.OptionQryOptionCode (OptionTradeData.QueryOptionCodes): the option
            // contracts of the data file with the terms of their lines (underlying, type, mode, exercise
            // price, price tick, expiry and exercise dates), paged by the last row's entrustNo.
            functions[362843] = r => Page(codes.Values.Where(c => c.Kind == "options" && Match(r.Str("exchangeType"), c.ExchangeType) && Match(r.Str("optionCode"), c.Code)),
                r, "entrustNo", "moduleClass", (c, position) => new T2Row
                {
                    { "exchangeType", c.ExchangeType }, { "optionCode", c.Code }, { "contractCode", c.Code }, { "optionName", c.Name }, { "amountPerHand", c.Unit },
                    { "optionType", c.OptionType }, { "stockCode", c.Underlying }, { "optionMode", c.OptionMode }, { "exercisePrice", c.ExercisePrice }, { "priceStep", c.PriceTick },
                    { "beginDate", Today }, { "endDate", c.ExpireDate }, { "exeBeginDate", c.ExerciseDate }, { "exeEndDate", c.ExpireDate }, { "entrustNo", position }
                }, "pageflag");
            // OptionPTradeApi.OptionEntrust (camelCase) and EntrustAsync (362400 too, naming the
            // account by its holder account): an option order, opened or closed, or an exercise
            // ('X', the exercise panel through HSCompany), kept as the exercise query lists it. The
            // awaited caller reads the number under title_status, the numbered one under entrust_no.
            functions[362400] = r =>
            {
                var account = Account(r.Str("fundAccount", "fund_account"), r.Str("shareholderID", "stock_account"));
                var order = r.Char("entrustOC", "entrust_oc") == 'X' ? Keep(account, r, "exercise") : OptionEntrust(account, r.Str("exchangeType", "exchange_type"),
                    r.Str("optionCode", "stock_code"), r.Char("entrustBS", "entrust_bs"), r.Int("entrustAmount", "entrust_amount"), r.Number("entrustPrice", "entrust_price"),
                    r.Str("entrustProp", "entrust_prop"), r.Char("entrustOC", "entrust_oc"));
                return new[] { new T2Row { { "entrust_no", order.No }, { "title_status", order.No.ToString() }, { "init_date", order.Date }, { "entrust_time", order.Time } } };
            };
            // OptionApi.Entrust and EntrustAsync (the UFT option order panels and the option
            // baskets): an option order, opened or closed; the async one sends its side under
            // direction.
            functions[338011] = r =>
            {
                var order = OptionEntrust(Account(r.Str("fund_account"), r.Str("stock_account")), r.Str("exchange_type"), r.Str("option_code"), r.Char("entrust_bs", "direction"),
                    r.Int("entrust_amount"), r.Number("entrust_price"), r.Str("entrust_prop"), r.Char("entrust_oc"));
                return new[] { new T2Row { { "entrust_no", order.No }, { "init_date", order.Date }, { "entrust_time", order.Time }, { "batch_no", 0 }, { "report_no", order.No } } };
            };
            // OptionApi.Withdraw and WithdrawAsync, and OptionPTradeApi.Withdraw (362401, 023's order list
            // through HSCompany), which reads the cancel's number under title_status: the cancel of a reported option order.
            functions[338012] = r =>
            {
                var order = Withdraw(Account(r.Str("fund_account"), r.Str("stock_account")), r.Int("entrust_no"));
                int no = NextNo();
                return new[] { new T2Row { { "entrust_no", no }, { "title_status", no.ToString() }, { "entrust_no_old", order.No }, { "init_date", Today } } };
            };
            functions[362401] = functions[338012];
            // OptionApi.QueryEnAmount (the UFT option order panel's max amount): a buy as many lots
            // as the funds pay for at the price, a sell what the account holds, an exercise ('X') or a
            // sell to close ('C') what of the right is left free (no reported exercise takes it).
            // OptionPTradeApi.QueryEnAmount (362848, the option order panel's enable amount through
            // OptionApiService) the same, the account named by its fund account.
            functions[338010] = r =>
            {
                var account = Account(r.Str("fund_account"), r.Str("option_account"));
                double lot = r.Number("entrust_price") * Code(r.Str("option_code")).Unit;
                long enable = r.Char("entrust_bs") == '1' ? (lot > 0 ? (long)(EnableBalance(account) / lot) : 0) : "XC".Contains(r.Char("entrust_oc")) ? LegEnable(account, r.Str("option_code"), '0')
                    : account.Holdings.TryGetValue(r.Str("option_code"), out var holding) ? System.Math.Abs(holding.Amount) : 0;
                return new[] { new T2Row { { "enable_amount", enable }, { "max_entrust_amount", enable } } };
            };
            functions[362848] = functions[338010];
            // OptionApi.QueryEntrust, QueryDeal, QueryAsset and QueryPosition: the UFT option trade
            // data's orders, deals, funds and positions.
            functions[338020] = r => Page(Account(r.Str("fund_account")).Orders.Where(o => o.Business == "option" && Match(r.Str("exchange_type"), o.ExchangeType) && Match(r.Str("option_code"), o.Code)),
                r, "position_str", "query_request_num", (o, position) => new T2Row
                {
                    { "init_date", o.Date }, { "entrust_no", o.No.ToString() }, { "exchange_type", o.ExchangeType }, { "fund_account", r.Str("fund_account") },
                    { "option_account", StockAccount(r.Str("fund_account"), o) }, { "option_code", o.Code }, { "contract_id", o.Code }, { "option_name", o.Name },
                    { "entrust_bs", o.Bs }, { "entrust_oc", o.Flag }, { "covered_flag", '0' }, { "entrust_amount", o.Amount }, { "entrust_price", o.Price },
                    { "business_amount", o.BusinessAmount }, { "business_price", o.BusinessPrice }, { "business_balance", o.BusinessAmount * o.BusinessPrice * Code(o.Code).Unit },
                    { "withdraw_amount", o.WithdrawAmount }, { "entrust_type", '0' }, { "entrust_status", o.Status }, { "report_no", o.No }, { "report_time", o.Time },
                    { "entrust_date", o.Date }, { "entrust_time", o.Time }, { "entrust_prop", o.Prop }, { "position_str", position }
                });
            functions[338021] = r => Page(Account(r.Str("fund_account")).Deals.Where(d => d.Order.Business == "option" && Match(r.Str("exchange_type"), d.Order.ExchangeType) && Match(r.Str("option_code"), d.Order.Code)),
                r, "position_str", "query_request_num", (d, position) => new T2Row
                {
                    { "init_date", d.Order.Date }, { "exchange_type", d.Order.ExchangeType }, { "fund_account", r.Str("fund_account") }, { "option_account", StockAccount(r.Str("fund_account"), d.Order) },
                    { "option_code", d.Order.Code }, { "contract_id", d.Order.Code }, { "option_name", d.Order.Name }, { "entrust_bs", d.Order.Bs }, { "entrust_oc", d.Order.Flag },
                    { "report_no", d.Order.No }, { "entrust_no", d.Order.No.ToString() }, { "business_id", d.SerialNo.ToString() }, { "real_type", '0' }, { "real_status", '0' },
                    { "entrust_prop", d.Order.Prop }, { "business_amount", d.Amount }, { "business_price", d.Price }, { "business_balance", d.Amount * d.Price * Code(d.Order.Code).Unit },
                    { "business_time", d.Time }, { "position_str", position }
                });
            functions[338022] = r =>
            {
                var account = Account(r.Str("fund_account"));
                double market = account.MarketValue(this);
                return new[] { new T2Row { { "total_asset", account.Balance + market }, { "fund_asset", account.Balance }, { "enable_balance", EnableBalance(account) },
                    { "enable_bail_balance", EnableBalance(account) }, { "fetch_balance", EnableBalance(account) } } };
            };
            functions[338023] = r =>
            {
                var account = Account(r.Str("fund_account"));
                return Page(account.Holdings.Values.Where(h => h.Amount != 0 && Code(h.Code).Kind == "options" && Match(r.Str("exchange_type"), h.ExchangeType) && Match(r.Str("option_code"), h.Code)),
                    r, "position_str", "query_request_num", (h, position) => new T2Row
                    {
                        { "fund_account", account.FundAccount }, { "exchange_type", h.ExchangeType }, { "option_account", account.StockAccounts.TryGetValue(h.ExchangeType, out var holder) ? holder : "" },
                        { "hold_type", h.Amount > 0 ? '0' : '1' }, { "option_code", h.Code }, { "contract_code", h.Code }, { "option_name", Code(h.Code).Name },
                        { "current_amount", System.Math.Abs(h.Amount) }, { "hold_amount", System.Math.Abs(h.Amount) }, { "enable_amount", LegEnable(account, h.Code, h.Amount > 0 ? '0' : '1') },
                        { "cost_price", h.CostPrice }, { "market_value", h.Amount * LastPrice(h.Code) * Code(h.Code).Unit }, { "cost_balance", Cost(h) },
                        { "income_balance", Profit(h) }, { "amount_per_hand", Code(h.Code).Unit }, { "position_str", position }
                    });
            };
            // OptionPTradeApi.OptionQryEntrust, ReqOptionQryDeal, ReqOptionQryAsset and
            // QryPositionAsync: the option trade data's orders, deals, funds and positions.
            functions[362844] = r => Page(Account(r.Str(F(1032))).Orders.Where(o => o.Business == "option"), r, F(3536), F(6116), (o, position) => new T2Row
            {
                { F(1356), o.Date }, { F(346), o.No.ToString() }, { F(1002), o.ExchangeType }, { F(1032), r.Str(F(1032)) }, { F(1060), o.Code }, { F(394), o.Bs },
                { F(1086), o.Flag }, { F(1110), '0' }, { F(456), o.Amount }, { F(1138), o.Price }, { F(550), o.BusinessAmount }, { F(1240), o.BusinessPrice },
                { F(2756), o.WithdrawAmount }, { F(518), o.Status }, { F(3222), o.Date }, { F(584), o.Time }, { F(1280), o.Time }, { F(1328), o.Prop }, { F(3536), position }
            }, F(17582));
            functions[362845] = r => Page(Account(r.Str("FundAccount", F(1032))).Deals, r, "position_str", "request_num", (d, position) => new T2Row
            {
                { "InitDate", d.Order.Date }, { "ExchangeType", d.Order.ExchangeType }, { "FundAccount", r.Str("FundAccount", F(1032)) }, { "OptionCode", d.Order.Code },
                { "EntrustBS", d.Order.Bs }, { "EntrustOC", d.Order.Flag }, { "CoveredFlag", '0' }, { "EntrustNo", d.Order.No.ToString() }, { "BusinessId", d.SerialNo.ToString() },
                { "BusinessAmount", d.Amount }, { "BusinessPrice", d.Price }, { "BusinessTime", d.Time }, { "position_str", position }
            });
            // The funds: the shorts' margin at the last price, the day's premium (received less paid), the
            // positions' profit against their cost and the risk degree (margin over equity); no commission is charged.
            functions[362846] = r =>
            {
                var account = Account(r.Str("FundAccount", F(1032)));
                double margin = account.Holdings.Values.Where(h => h.Amount < 0).Sum(HeldMargin), equity = account.Balance + account.MarketValue(this);
                return new[] { new T2Row { { "FundAccount", account.FundAccount }, { "MoneyType", "0" }, { "FundEquity", account.Balance }, { "EnableBalance", EnableBalance(account) },
                    { "WithdrawBalance", EnableBalance(account) }, { "OptionsMarketValue", account.MarketValue(this) }, { "Equity", equity }, { "Margin", margin },
                    { "Premium", account.Deals.Where(d => d.Order.Business == "option").Sum(d => (d.Order.Bs == '2' ? 1 : -1) * d.Amount * d.Price * Code(d.Order.Code).Unit) },
                    { "PositionProfit", account.Holdings.Values.Sum(Profit) }, { "RiskDegree", equity > 0 ? margin / equity : 0 } } };
            };
            functions[362847] = r =>
            {
                var account = Account(r.Str("1032"));
                return Page(account.Holdings.Values.Where(h => h.Amount != 0), r, "3536", "6116", (h, position) => new T2Row
                {
                    { "1032", account.FundAccount }, { "1002", h.ExchangeType }, { "1060", h.Code }, { "1712", Code(h.Code).Underlying }, { "16026", h.Amount > 0 ? '0' : '1' }, { "394", h.Amount > 0 ? '1' : '2' },
                    { "1110", '0' }, { "21378", (double)System.Math.Abs(h.Amount) }, { "21412", (double)LegEnable(account, h.Code, h.Amount > 0 ? '0' : '1') }, { "21762", Cost(h) },
                    { "20928", Cost(h) }, { "15516", Code(h.Code).ExercisePrice },
                    { "20700", h.Amount * LastPrice(h.Code) * Code(h.Code).Unit }, { "21466", h.Amount < 0 ? HeldMargin(h) : 0 }, { "21068", Profit(h) }, { "3536", position }
                }, "17582");
            };
            // OptionPTradeApi.QryCovered (the covered-lock panel's available amount, the covered
            // query): for a lock ('1') what the stock account holds of each stock, for an unlock
            // what the option account has locked of it (its covered locks less its unlocks); the covered
            // query screen asks exchange type "0", every exchange.
            functions[362849] = r =>
            {
                var account = Account(r.Str("fund_account"));
                var amounts = r.Char("lock_direction") == '1' ? account.Holdings.Values.Where(h => Code(h.Code).Kind == "codes").Select(h => (h.Code, h.ExchangeType, h.Amount))
                    : Account(r.Str("fund_account_opt")).Orders.Where(o => o.Business == "covered").GroupBy(o => (o.Code, o.ExchangeType)).Select(g => (g.Key.Code, g.Key.ExchangeType, g.Sum(o => o.Bs == '1' ? o.Amount : -o.Amount)));
                return amounts.Where(a => a.Item3 > 0 && (r.Str("exchange_type") == "0" || Match(r.Str("exchange_type"), a.ExchangeType)) && Match(r.Str("stock_code"), a.Code)).Select(a => new T2Row
                {
                    { "fund_account", account.FundAccount }, { "exchange_type", a.ExchangeType }, { "stock_code", a.Code }, { "stock_name", Code(a.Code).Name }, { "enable_amount", a.Item3 },
                    { "stock_account", account.StockAccounts.TryGetValue(a.ExchangeType, out var holder) ? holder : "" }
                });
            };
            // OptionPTradeApi.AccountQryReq (OptionTradeData.QueryOptionFundAccount): the fund
            // accounts of the option account's client, with their asset property.
            functions[362857] = r =>
            {
                var client = Account(r.Str(F(1032))).ClientId;
                return accounts.Values.Where(a => a.ClientId == client).Select(a => new T2Row { { F(1032), a.FundAccount }, { F(2732), a.AssetProp } });
            };
            // OptionPTradeApi.CoveredTrans (OptionCoveredTrans: the covered-lock panel, the baskets
            // and the arbitrage tool): a lock ('1') takes the shares out of the stock account's
            // holding for the option account's covered calls, an unlock gives them back; more than
            // is held, or an unlock of more than is locked, is refused. The number comes back under
            // title_status, as the awaited option order's does. 362850 is also OptionPTradeApi.OptionQryAssign
            // (023's assignment list), told apart by the fund account that only it sends under "1032".
            functions[362850] = r =>
            {
                if (r.Str("1032") != "") return Assignments(r);
                var account = Account(r.Str("fund_account"));
                long amount = r.Int("entrust_amount") * (r.Char("lock_direction") == '1' ? 1 : -1);
                account.Holdings.TryGetValue(r.Str("stock_code"), out var holding);
                if (amount == 0 || (holding?.Amount ?? 0) < amount) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The stock account does not hold the amount to lock.");
                if (amount < 0 && Account(r.Str("fund_account_opt")).Orders.Where(o => o.Business == "covered" && o.Code == r.Str("stock_code")).Sum(o => o.Bs == '1' ? o.Amount : -o.Amount) < -amount)
                {
                    throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The option account has not locked the amount to unlock.");
                }
                if (holding == null) account.Holdings[r.Str("stock_code")] = holding = new T2Holding { Code = r.Str("stock_code"), ExchangeType = r.Str("exchange_type") };
                holding.Amount -= amount;
                var order = Keep(Account(r.Str("fund_account_opt")), r, "covered");
                order.Status = '8';
                return new[] { new T2Row { { "init_date", order.Date }, { "title_status", order.No.ToString() }, { "entrust_time", order.Time } } };
            };
            // OptionPTradeApi's UST, O32 and HTS exercises and their cancels (the exercise panel
            // through the account's company): an exercise is numbered and kept reported until it is
            // cancelled; the account is named by its holder account (one the counter does not know
            // is refused). 362500 is also PTradeApi.StrategyInfoQry
            // (the day-trade strategy list), told apart by the strategy number field that only it sends.
            foreach (var exercise in new[] { 362500, 362512, 362516 })
            {
                functions[exercise] = r =>
                {
                    if (exercise == 362500 && r.Str(F(1664)) != "") return Strategies(r);
                    var holder = accounts.Values.FirstOrDefault(a => a.StockAccounts.ContainsValue(r.Str("stock_account")))
                        ?? throw new T2Refusal(ErrorNoAccount, $"No holder account {r.Str("stock_account")}.");
                    return new[] { new T2Row { { "entrust_no", Keep(holder, r, "exercise").No }, { "init_date", Today } } };
                };
                functions[exercise + 1] = r =>
                {
                    var order = Withdraw(Account(r.Str("fund_account"), r.Str("stock_account")), r.Int("entrust_no"));
                    return new[] { new T2Row { { "entrust_no", order.No }, { "entrust_status", order.Status } } };
                };
            }
            // OptionPTradeApi.QueryUstExerciseEntrust and QueryUstCoveredEntrust: the account's
            // exercises and covered locks.
            functions[338503] = r => Kept(r, "exercise");
            functions[339528] = r => Kept(r, "covered");
        }

        /// <summary>An option order, opened or closed, booked as Entrust books it; a sell to close ('C') of more than the long holds free
        /// (held less what combinations and reported exercises take, as they freeze it) is refused.</summary>
        private T2Order OptionEntrust(T2Account account, string exchangeType, string code, char bs, long amount, double price, string prop, char oc)
        {
            if (bs == '2' && oc == 'C' && amount > LegEnable(account, code, '0')) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The close is more than the position holds free.");
            return Entrust(account, exchangeType, code, bs, amount, price, prop, "option", oc);
        }

        /// <summary>An option order of another kind than a trade (an exercise, a covered lock): numbered and kept in the account,
        /// never filled; an exercise of no positive amount, or of more than is left to exercise of the right, is refused. Read under the names of the UST
        /// requests or of OptionEntrust.</summary>
        private T2Order Keep(T2Account account, T2Request r, string business)
        {
            if (business == "exercise" && r.Int("entrust_amount", "entrustAmount") <= 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The exercise amount must be positive.");
            if (business == "exercise" && r.Int("entrust_amount", "entrustAmount") > LegEnable(account, r.Str("stock_code", "optionCode"), '0'))
            {
                throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The exercise is more than is left to exercise of the right.");
            }
            var order = new T2Order
            {
                No = NextNo(), Code = r.Str("stock_code", "optionCode"), ExchangeType = r.Str("exchange_type", "exchangeType"), Name = Code(r.Str("stock_code", "optionCode")).Name,
                Bs = r.Char("entrust_bs", "lock_direction", "entrustBS"), Amount = r.Int("entrust_amount", "entrustAmount"), Price = r.Number("entrust_price", "entrustPrice"),
                Prop = r.Str("entrust_prop", "entrustProp"), Date = Today, Time = Now, Business = business, Flag = r.Char("entrust_oc", "entrustOC")
            };
            account.Orders.Add(order);
            return order;
        }

        /// <summary>PTradeApi.StrategyInfoQry: the strategies offered of the algo type asked (T2Counter.Strategies.cs), then those of the account's T+0 schemes, each once.</summary>
        private IEnumerable<T2Row> Strategies(T2Request r) => strategies.Where(s => Match(r.Str(F(47576)), s.AlgoType)).Select(s => (s.No, s.Name))
            .Concat(Account(r.Str(F(1032))).Schemes.Select(s => (s.StrategyNo, s.StrategyNo.ToString()))).GroupBy(s => s.Item1)
            .Select(g => new T2Row { { F(1664), g.Key }, { F(47444), g.First().Item2 }, { F(47576), r.Char(F(47576)) } });

        /// <summary>OptionPTradeApi.OptionQryAssign: the account's exercises not cancelled, as the clearing assigns them (the stand-in
        /// never reaches it): each of the long side, with its amount and what it settles, the underlying's shares (amount × units) at the exercise price.</summary>
        private IEnumerable<T2Row> Assignments(T2Request r)
        {
            var account = Account(r.Str("1032"));
            return Page(account.Orders.Where(o => o.Business == "exercise" && o.Status != '6' && Match(r.Str("1002"), o.ExchangeType) && Match(r.Str("1060"), o.Code)), r, "3536", "6116", (o, position) => new T2Row
            {
                { "1032", account.FundAccount }, { "1002", o.ExchangeType }, { "15640", account.StockAccounts.TryGetValue(o.ExchangeType, out var holder) ? holder : "" }, { "16026", '0' },
                { "1060", o.Code }, { "1712", Code(o.Code).Underlying }, { "15464", o.Name }, { "15374", Code(o.Code).OptionType }, { "15516", Code(o.Code).ExercisePrice },
                { "16414", o.Amount }, { "16486", o.Amount * Code(o.Code).Unit }, { "16516", o.Amount * Code(o.Code).Unit * Code(o.Code).ExercisePrice }, { "394", o.Bs }, { "1086", o.Flag },
                { "1110", '0' }, { "3536", position }
            }, "17582");
        }

        private IEnumerable<T2Row> Kept(T2Request r, string business) =>
            Page(Account(r.Str("fund_account"), r.Str("stock_account")).Orders.Where(o => o.Business == business && Match(r.Str("stock_code"), o.Code)), r, "position_str", "request_num", (o, position) => new T2Row
            {
                { "init_date", o.Date }, { "entrust_no", o.No.ToString() }, { "exchange_type", o.ExchangeType }, { "stock_code", o.Code }, { "entrust_bs", o.Bs },
                { "entrust_amount", o.Amount }, { "entrust_price", o.Price }, { "entrust_status", o.Status }, { "entrust_time", o.Time }, { "position_str", position }
            });
    }
}
