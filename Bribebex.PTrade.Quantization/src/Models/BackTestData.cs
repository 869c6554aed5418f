using CsvHelper.Configuration.Attributes;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// 回测数据模型
    /// </summary>
    public class BackTestData: BindableBase
    {
        /// <summary>
        /// 发布日期
        /// </summary>
        public int PublishDate {get; set;}

        /// <summary>
        /// 策略收益率
        /// </summary>
        [Ignore]
        public double StragegyReturn { get { return GetValue(() => StragegyReturn); } set { SetValue(() => StragegyReturn, value); } }

        /// <summary>
        /// 基准收益率
        /// </summary>
        [Ignore]
        public double BenchmarkReturn { get { return GetValue(() => BenchmarkReturn); } set { SetValue(() => BenchmarkReturn, value); } }

        /// <summary>
        /// 超额收益
        /// </summary>
        [Ignore]
        public double ExcessReturn { get { return GetValue(() => ExcessReturn); } set { SetValue(() => ExcessReturn, value); } }

        /// <summary>
        /// 买入总额
        /// </summary>
        [Ignore]
        public long BuyAmount { get { return GetValue(() => BuyAmount); } set { SetValue(() => BuyAmount, value); } }

        /// <summary>
        /// 卖出总额
        /// </summary>
        [Ignore]
        public long SellAmount { get { return GetValue(() => SellAmount); } set { SetValue(() => SellAmount, value); } }

        /// <summary>
        /// 当日收益
        /// </summary>
        [Ignore]
        public double DayIncome { get { return GetValue(() => DayIncome); } set { SetValue(() => DayIncome, value); } }
    }
}
