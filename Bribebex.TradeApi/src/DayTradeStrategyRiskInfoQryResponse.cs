/*
 * Carries the fields of a day-trade risk-control info query result, each one held through the
 * GetValue/SetValue pair inherited from BindableBase rather than in a backing field of its own.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 日间交易风控信息查询响应
    /// </summary>
    public class DayTradeStrategyRiskInfoQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 风控启用标志
        /// </summary>
        public char RiskEnableFlag
        {
            // Both accessors pass a lambda that names RiskEnableFlag itself. The getter and setter
            // of each property here must name the same property so that they address one value.
            get { return GetValue(() => RiskEnableFlag); }
            set { SetValue(() => RiskEnableFlag, value); }
        }

        /// <summary>
        /// 盈亏计算方式
        /// </summary>
        public char PtformulaType
        {
            get { return GetValue(() => PtformulaType); }
            set { SetValue(() => PtformulaType, value); }
        }

        /// <summary>
        /// 阈值数值
        /// </summary>
        public double ThresholdValue
        {
            get { return GetValue(() => ThresholdValue); }
            set { SetValue(() => ThresholdValue, value); }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }
    }
}
