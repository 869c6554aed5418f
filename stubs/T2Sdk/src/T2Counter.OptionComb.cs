// Stand-in for the trading counter (see T2Counter.cs): the option functions of 023's combination,
// combination exercise and profit-and-loss screens that OptionPTradeApi (and the option API's
// profit-and-loss query) sends: the combinations an account makes of two legs it holds and splits
// again, the combined exercises of two long legs, and each position's profit and loss. Each is read
// and answered under the names its API method uses: plain ones, PascalCase, or the hidden lookup (F).
using System.Collections.Generic;
using System.Linq;

namespace T2Sdk
{
    public sealed partial class T2Counter
    {
        /// <summary>The combinations held, the combination orders and the combined exercises.</summary>
        private readonly List<OptionComb> combs = new List<OptionComb>(), combOrders = new List<OptionComb>(), combExercises = new List<OptionComb>();

        /// <summary>A combination of two legs (each an option and its hold type, '0' long, '1' short) of an account: held,
        /// ordered (made '1' or split '2', filled) or exercised (reported).</summary>
        private sealed class OptionComb
        {
            public string FundAccount, Id, CombCode, ExchangeType, First, Second;
            public char FirstType, SecondType, Bs;
            public long Amount;
            public int No, Date, Time;
        }

        /// <summary>What the account holds of a leg on its side that no combination, combined exercise or reported exercise takes
        /// (of a long leg, what is left to exercise of the right).</summary>
        private long LegEnable(T2Account account, string code, char holdType)
        {
            long held = account.Holdings.TryGetValue(code, out var holding) ? (holdType == '1' ? -holding.Amount : holding.Amount) : 0;
            long used = combs.Where(c => c.FundAccount == account.FundAccount).Sum(c => (c.First == code && c.FirstType == holdType ? c.Amount : 0) + (c.Second == code && c.SecondType == holdType ? c.Amount : 0))
                + (holdType == '0' ? combExercises.Where(e => e.FundAccount == account.FundAccount && (e.First == code || e.Second == code)).Sum(e => e.Amount)
                    + account.Orders.Where(o => o.Business == "exercise" && o.Status == '2' && o.Code == code).Sum(o => o.Amount) : 0);
            return System.Math.Max(0, held - used);
        }

        /// <summary>What a combination order may make ('1', of both legs' free amounts) or split (another, of the combination named).</summary>
        private long CombEnable(T2Account account, T2Request r) => r.Char("opt_comb_bs") == '1'
            ? System.Math.Min(LegEnable(account, r.Str("first_option_code"), r.Char("first_opt_hold_type")), LegEnable(account, r.Str("second_option_code"), r.Char("second_opt_hold_type")))
            : combs.Where(c => c.FundAccount == account.FundAccount && c.Id == r.Str("opt_comb_id")).Sum(c => c.Amount);

        /// <summary>What a combined exercise may take: the least that its two long legs hold free.</summary>
        private long ExerciseEnable(T2Account account, T2Request r) =>
            System.Math.Min(LegEnable(account, r.Str("first_option_code"), '0'), LegEnable(account, r.Str("second_option_code"), '0'));

        private void AddOptionCombFunctions()
        {
            // OptCombEntrustCodeEnterAsync (the combination panel's codes) and OptCombEntrustAsync (its
            // order): a combination of two legs held is made, or one held is split; none of no amount
            // or of more than the legs or the combination free.
            functions[362874] = r =>
            {
                long enable = CombEnable(Account(r.Str("fund_account")), r);
                return new[] { new T2Row
                {
                    { "opt_comb_code", r.Str("opt_comb_code") }, { "opt_comb_id", r.Str("opt_comb_id") }, { "first_option_code", r.Str("first_option_code") },
                    { "first_opt_hold_type", r.Char("first_opt_hold_type") }, { "second_option_code", r.Str("second_option_code") }, { "second_opt_hold_type", r.Char("second_opt_hold_type") },
                    { "opt_comb_bs", r.Char("opt_comb_bs") }, { "enable_amount", enable }
                } };
            };
            functions[362806] = r =>
            {
                var account = Account(r.Str("fund_account"));
                long amount = r.Int("entrust_amount");
                if (amount <= 0 || amount > CombEnable(account, r)) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The combination amount must be positive and no more than is free.");
                var order = new OptionComb
                {
                    FundAccount = account.FundAccount, Id = r.Str("opt_comb_id"), CombCode = r.Str("opt_comb_code"), ExchangeType = r.Str("exchange_type"), First = r.Str("first_option_code"),
                    FirstType = r.Char("first_opt_hold_type"), Second = r.Str("second_option_code"), SecondType = r.Char("second_opt_hold_type"), Bs = r.Char("opt_comb_bs"), Amount = amount,
                    No = NextNo(), Date = Today, Time = Now
                };
                if (order.Bs == '1')
                {
                    order.Id = order.No.ToString();
                    combs.Add(new OptionComb { FundAccount = order.FundAccount, Id = order.Id, CombCode = order.CombCode, ExchangeType = order.ExchangeType, First = order.First,
                        FirstType = order.FirstType, Second = order.Second, SecondType = order.SecondType, Amount = amount, Date = Today });
                }
                else combs.Single(c => c.FundAccount == account.FundAccount && c.Id == order.Id).Amount -= amount;
                combOrders.Add(order);
                return new[] { new T2Row { { "entrust_no", order.No.ToString() }, { "entrust_status", '8' }, { "opt_comb_id", order.Id }, { "opt_comb_code", order.CombCode }, { "opt_comb_bs", order.Bs } } };
            };
            // OptionQryCombHold (QueryOptionCombSplitEntrustViewModel, the split tab): the combinations held,
            // under the lookup's names (the holder account under the fund account's). 362890 is also
            // the securities transfer (ISecuApi.SecuTransfer), which sends no page size: that one goes to
            // the function answered before.
            Shared(362890, r => r.Int(F(6116)) != 0, r =>
            {
                var account = Account(r.Str(F(1032)));
                return Page(combs.Where(c => c.FundAccount == account.FundAccount && c.Amount > 0 && Match(r.Str(F(16604)), c.Id)), r, F(3536), F(6116), (c, position) => new T2Row
                {
                    { F(1356), c.Date }, { F(1042), account.AssetProp }, { F(1002), c.ExchangeType }, { F(1032), account.StockAccounts.TryGetValue(c.ExchangeType, out var holder) ? holder : "" },
                    { F(16604), c.Id }, { F(16576), c.CombCode }, { F(16646), c.First }, { F(16806), Code(c.First).Name }, { F(16684), c.FirstType }, { F(16724), c.Second },
                    { F(16844), Code(c.Second).Name }, { F(16764), c.SecondType }, { F(766), c.Amount }, { F(1476), c.Amount }, { F(3536), position }
                });
            });
            // 362876: OptionQryCombEntrustFlow (the combination orders, under the lookup's names) and
            // OptionQryCombExerciseFlow (QueryOptionCombExerciseFlowViewModel through HSCompany: the combined
            // exercises, under plain names), told apart by the fund account's name.
            functions[362876] = r =>
            {
                if (r.Str(F(1032)) != "")
                {
                    var account = Account(r.Str(F(1032)));
                    return Page(combOrders.Where(o => o.FundAccount == account.FundAccount), r, F(3536), F(6116), (o, position) => new T2Row
                    {
                        { F(1356), o.Date }, { F(346), o.No.ToString() }, { F(584), o.Time }, { F(518), '8' }, { F(16604), o.Id }, { F(16576), o.CombCode }, { F(16646), o.First },
                        { F(16684), o.FirstType }, { F(16724), o.Second }, { F(16764), o.SecondType }, { F(16628), o.Bs }, { F(456), o.Amount }, { F(550), o.Amount },
                        { F(1002), o.ExchangeType }, { F(3536), position }
                    });
                }
                var exercising = Account(r.Str("fund_account"));
                return Page(combExercises.Where(e => e.FundAccount == exercising.FundAccount), r, "position_str", "query_request_num", (e, position) => new T2Row
                {
                    { "exchange_type", e.ExchangeType }, { "option_combid", e.No.ToString() }, { "first_option_code", e.First }, { "first_option_name", Code(e.First).Name },
                    { "first_opthold_type", '0' }, { "second_option_code", e.Second }, { "second_option_name", Code(e.Second).Name }, { "second_opthold_type", '0' },
                    { "business_amount", e.Amount }, { "exercise_income", 0d }, { "entrust_status", '2' }, { "position_str", position }
                });
            };
            // OptionCombExerciseCodeEnter (the combined exercise panel's enable amount) and OptionCombExercise
            // (its order): two long legs exercised together, of no more than both hold free; no leg's exercise
            // price and no income is answered.
            functions[362878] = r => new[] { new T2Row
            {
                { "first_option_code", r.Str("first_option_code") }, { "second_option_code", r.Str("second_option_code") }, { "first_option_type", '0' }, { "second_option_type", '0' },
                { "enable_amount", ExerciseEnable(Account(r.Str("fund_account")), r) },
                { "exercise_income", 0d }
            } };
            functions[362404] = r =>
            {
                var account = Account(r.Str("fund_account"));
                long amount = r.Int("entrust_amount");
                if (amount <= 0 || amount > ExerciseEnable(account, r))
                {
                    throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The exercise amount must be positive and no more than both legs hold free.");
                }
                var exercise = new OptionComb { FundAccount = account.FundAccount, ExchangeType = r.Str("exchange_type"), First = r.Str("first_option_code"), Second = r.Str("second_option_code"), Amount = amount, No = NextNo(), Date = Today, Time = Now };
                combExercises.Add(exercise);
                return new[] { new T2Row { { "date", exercise.Date }, { "batch_no", exercise.No }, { "entrust_time", exercise.Time } } };
            };
            // OptionSettleProfitQuery (TradeQueryPNLViewModel): each option position dealt within the dates
            // asked, its cost, the last price as its settle price and its profit at it, the side ('1' long, '2'
            // short) and the order that last opened it; a page of the size asked.
            functions[990023] = r =>
            {
                var account = Account(r.Str("fund_account"));
                var positions = account.Holdings.Values.Where(h => h.Amount != 0 && Code(h.Code).Kind == "options"
                    && account.Deals.Any(d => d.Order.Code == h.Code && Between(d.Order.Date, r.Int("BeginDate"), r.Int("EndDate")))).ToList();
                long size = r.Int("PageSize") > 0 ? r.Int("PageSize") : positions.Count;
                return positions.Skip((int)((System.Math.Max(1, r.Int("PageNo")) - 1) * size)).Take((int)size).Select(h => new T2Row
                {
                    { "OptionCode", h.Code }, { "OptionName", Code(h.Code).Name }, { "SettlePrice", LastPrice(h.Code) }, { "ExpireDate", Today }, { "ExchangeType", h.ExchangeType },
                    { "CommentPrice", Profit(h) }, { "TotalPnlValue", Profit(h) },
                    { "EntrustNo", account.Deals.Last(d => d.Order.Code == h.Code).Order.No.ToString() }, { "OpenAvgPrice", h.CostPrice }, { "PositionQty", (double)System.Math.Abs(h.Amount) },
                    { "EntrustBs", h.Amount > 0 ? '1' : '2' }, { "FinalPosition", (double)System.Math.Abs(h.Amount) }, { "MoneyCurrency", "0" }
                });
            };
        }
    }
}
