/*
 * Describes the CSV columns for margin contract query records, binding each member to a header in
 * order. Two amount columns take their text from private helpers that pick between members based
 * on a flag. The account column is built by ClassMapHelper.GetAccountCode with an empty second
 * argument.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class MarginFinanceMap : ClassMap<MarginCompactQryResponse>
    {
        public MarginFinanceMap()
        {
            Map(m => m.FundAccount, true).Name("资金账号");
            Map(m => m.ExchangeType, true).Name("交易市场");
            Map(m => m.StockCode, true).Name("证券代码");
            Map(m => m.CompactType, true).Name("负债类型");
            Map(m => m.RealCompactBalance, true).Name("负债金额").ConvertUsing(m => GetDebit(m.RealCompactBalance_Flag, m.TotalDebit, m.RealCompactBalance));
            Map(m => m.RepaidBalance, true).Name("已还本金");
            Map(m => m.RealCompactInterest, true).Name("负债利息").ConvertUsing(m => GetInterest(m.CurInterestFee_Flag, m.RealCompactInterest, m.CurInterestFee));
            Map(m => m.RepaidInterest, true).Name("已还利息");
            Map(m => m.FinIncome, true).Name("融资合约盈亏");
            Map(m => m.CompactSource, true).Name("合约来源");
            Map(m => m.OpenDate, true).Name("交易日期");
            Map(m => m.CompactId, true).Name("合约编号");
            Map(m => m.RetEndDate, true).Name("归还截止日").Default(0);
            Map(m => m.AccountCode, true).Name("账户资产编号").ConvertUsing(m => ClassMapHelper.GetAccountCode(m.AccountCode, ""));
            Map(m => m.EntrustNo, true).Name("委托编号");
        }

        /// <summary>
        /// A flag of exactly -1 selects totalDebit, and any other flag selects realCompactBalance.
        /// The number is formatted by ToString under the current culture, so (-1, 1200.5, 800)
        /// gives "1200.5".
        /// </summary>
        private string GetDebit(double flag, double totalDebit, double realCompactBalance)
        {
            if (flag == -1d)
            {
                return totalDebit.ToString();
            }
            return realCompactBalance.ToString();
        }

        /// <summary>
        /// The flag passed in is CurInterestFee_Flag. Exactly -1 keeps realCompactInterest, and any
        /// other value, such as 0, returns curInterestFee, so (0, 12.3, 4.5) gives "4.5".
        /// </summary>
        private string GetInterest(double flag, double realCompactInterest, double curInterestFee)
        {
            if (flag == -1d)
            {
                return realCompactInterest.ToString();
            }
            return curInterestFee.ToString();
        }
    }
}
