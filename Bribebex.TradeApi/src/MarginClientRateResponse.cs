/*
 * Holds two annual rates for a margin client, each stored through the BindableBase
 * GetValue/SetValue pair.
 */
namespace Bribebex.TradeApi
{
    using Bribebex.WPF.Core;

    /// <summary>
    /// 融资融券客户标准费率查询Response
    /// </summary>
    public class MarginClientRateResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 融资年利率
        /// </summary>
        public double FinYearRate
        {
            // The rates are doubles stored as given; nothing here fixes whether they are fractions
            // or percentages, or checks their range.
            get { return GetValue(() => FinYearRate); }
            set { SetValue(() => FinYearRate, value); }
        }

        /// <summary>
        /// 融券年利率
        /// </summary>
        public double SolYearRate
        {
            get { return GetValue(() => SolYearRate); }
            set { SetValue(() => SolYearRate, value); }
        }
    }
}
