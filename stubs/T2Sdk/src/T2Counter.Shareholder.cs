// Stand-in for the trading counter (see T2Counter.cs): the major-shareholder tool's reduction plans,
// added, listed and deleted per account, each with what the account's orders of its code and side
// within its dates ordered and dealt, and the account's Shanghai and Shenzhen reduction quotas (its
// data-file lines "reduction.<code> = centralised-bidding quota, block-trade quota"), of which its
// sells of the code use the first. Fields are read and answered under the names PTradeApi sends and
// reads them by (the plans' through the hidden lookup).
using System.Collections.Generic;
using System.Linq;

namespace T2Sdk
{
    /// <summary>A reduction plan of an account, numbered: its code, side, the shares planned and its dates.</summary>
    public sealed class T2ShareholderPlan
    {
        public int No, BeginDate, EndDate;
        public string FundAccount, Code, ExchangeType;
        public char Bs;
        public long Amount;
    }

    public sealed partial class T2Counter
    {
        /// <summary>The plans that 362607 numbered and 362609 has not deleted.</summary>
        private readonly List<T2ShareholderPlan> shareholderPlans = new List<T2ShareholderPlan>();

        private void AddShareholderFunctions()
        {
            // AddMajorShareholder, QueryMajorShareholder and DeleteMajorShareholder (the tool's plan tab): a plan of
            // a listed code and of shares planned, numbered as its position string; the account's plans; and the
            // account's plans of the code named deleted, refused when it has none.
            functions[362607] = r =>
            {
                var account = Account(r.Str(F(1032)));
                var code = Listed(r.Str(F(1712)), r.Str(F(1002)));
                if (r.Int(F(44422)) <= 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The plan's amount must be positive.");
                var plan = new T2ShareholderPlan
                {
                    No = NextNo(), FundAccount = account.FundAccount, Code = code.Code, ExchangeType = code.ExchangeType, Bs = r.Char(F(394)), Amount = r.Int(F(44422)),
                    BeginDate = (int)r.Int(F(6448)), EndDate = (int)r.Int(F(6472))
                };
                shareholderPlans.Add(plan);
                return new[] { new T2Row { { F(3536), plan.No.ToString() } } };
            };
            functions[362608] = r =>
            {
                var account = Account(r.Str(F(1032)));
                return shareholderPlans.Where(p => p.FundAccount == account.FundAccount).Select(p =>
                {
                    var orders = PlanOrders(account, p).ToList();
                    return new T2Row
                    {
                        { F(1032), p.FundAccount }, { F(1712), p.Code }, { F(1002), p.ExchangeType }, { F(394), p.Bs }, { F(44422), p.Amount },
                        { F(44448), orders.Sum(o => o.Amount - o.WithdrawAmount) }, { F(550), orders.Sum(o => o.BusinessAmount) }, { F(6448), p.BeginDate }, { F(6472), p.EndDate },
                        { F(3536), p.No.ToString() }
                    };
                }).ToList();
            };
            functions[362609] = r =>
            {
                var account = Account(r.Str(F(1032)));
                if (shareholderPlans.RemoveAll(p => p.FundAccount == account.FundAccount && p.Code == r.Str(F(1712)) && Match(r.Str(F(1002)), p.ExchangeType)) == 0)
                {
                    throw new T2Refusal(ErrorNoOrder, $"No plan of {r.Str(F(1712))} of account {account.FundAccount}.");
                }
                return new T2Row[0];
            };
            // QuerySHReduction and QuerySZReduction (the tool's Shanghai and Shenzhen reduction tabs): the account's
            // quotas of the codes of that exchange (the shares each controls), with its holder account there, paged by position_str.
            functions[362972] = r => Reductions(r, "1");
            functions[362973] = r => Reductions(r, "2");
        }

        /// <summary>The reduction quotas of an account's lines of the codes of an exchange: what its sells of a code
        /// dealt use of the centralised-bidding quota, what its sell plans' orders of the code reported and not yet
        /// dealt hold of it in advance, and what is left of each quota.</summary>
        private IEnumerable<T2Row> Reductions(T2Request r, string exchangeType)
        {
            var account = Account(r.Str("fund_account"));
            return Page(account.LinesOf("reduction").Where(l => Code(l.Key).ExchangeType == exchangeType), r, "position_str", "request_num", (l, position) =>
            {
                var quota = l.Value.Split(',').Select(Number).ToArray();
                long used = account.Orders.Where(o => o.Business == "" && o.Code == l.Key && o.Bs == '2').Sum(o => o.BusinessAmount);
                long preUsed = shareholderPlans.Where(p => p.FundAccount == account.FundAccount && p.Code == l.Key && p.Bs == '2').SelectMany(p => PlanOrders(account, p)).Distinct()
                    .Sum(o => o.Amount - o.WithdrawAmount - o.BusinessAmount);
                account.StockAccounts.TryGetValue(exchangeType, out var holder);
                return new T2Row
                {
                    { "init_date", Today }, { "exchange_type", exchangeType }, { "stock_account", holder ?? "" }, { "stock_code", l.Key }, { "begin_enable_quota", quota[0] },
                    { "block_enable_quota", quota[1] }, { "reducectrl_amount", quota[0] }, { "blockreducectrl_amount", quota[1] },
                    { "pre_used_quota", (double)preUsed }, { "preblock_used_quota", 0d }, { "used_quota", (double)used }, { "block_used_quota", 0d }, { "real_quota", (long)quota[0] - used },
                    { "block_real_quota", (long)quota[1] }, { "position_str", position }
                };
            });
        }

        /// <summary>The account's orders of a plan's code and side within its dates.</summary>
        private static IEnumerable<T2Order> PlanOrders(T2Account account, T2ShareholderPlan plan) =>
            account.Orders.Where(o => o.Business == "" && o.Code == plan.Code && o.Bs == plan.Bs && Between(o.Date, plan.BeginDate, plan.EndDate));
    }
}
