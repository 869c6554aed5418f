/*
 * Carries one row of a day-trade scheme end-of-day profit and loss query: the account and scheme
 * it belongs to, the buy and sell amounts, and an income amount. All of them are stored through
 * BindableBase's GetValue/SetValue, with a lambda naming the property.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 日间交易-策略-方案-日终盈亏查询响应
    /// </summary>
    public class DayTradeStrategySchemeIncomeQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 审批日期
        /// </summary>
        public int InitDate
        {
            // InitDate is held as an int, not a DateTime, and this class does no conversion or
            // checking of the date it carries.
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }

        /// <summary>
        /// 资产账户
        /// </summary>
        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }

        /// <summary>
        /// 方案编号
        /// </summary>
        public string SchemeNo
        {
            get { return GetValue(() => SchemeNo); }
            set { SetValue(() => SchemeNo, value); }
        }

        /// <summary>
        /// 交易余额
        /// </summary>
        public double BuyBalance
        {
            // BuyBalance, SellBalance and IncomeBalance share the same summary text, so only the
            // property names tell them apart.
            get { return GetValue(() => BuyBalance); }
            set { SetValue(() => BuyBalance, value); }
        }

        /// <summary>
        /// 交易余额
        /// </summary>
        public double SellBalance
        {
            get { return GetValue(() => SellBalance); }
            set { SetValue(() => SellBalance, value); }
        }

        /// <summary>
        /// 交易余额
        /// </summary>
        public double IncomeBalance
        {
            get { return GetValue(() => IncomeBalance); }
            set { SetValue(() => IncomeBalance, value); }
        }
    }
}
