/*
 * Holds one row of live futures position data for WPF binding. Every property is stored through
 * the GetValue and SetValue methods inherited from BindableBase rather than in a field of its own.
 * The amounts, margin, prices and profit figures are nullable decimals, so an unknown value can
 * stay null instead of reading as zero. The class computes nothing: the amounts and profit figures
 * are independent values set by whatever fills the row.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// 实时持仓数据
    /// </summary>
    public class QuantizationTradeFuturePositionData : WPF.Core.BindableBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationTradeFuturePositionData()
        {
        }

        /// <summary>
        /// 合约代码
        /// </summary>
        public string FutureCode
        {
            // As with every property here, the lambda names FutureCode itself and acts only as the
            // key for the base class storage. Evaluating it would re-enter this getter.
            get { return GetValue(() => FutureCode); }
            set { SetValue(() => FutureCode, value); }
        }


        /// <summary>
        /// 持仓方向
        /// </summary>
        public string PositionDirection
        {
            get { return GetValue(() => PositionDirection); }
            set { SetValue(() => PositionDirection, value); }
        }

        /// <summary>
        /// 期初持仓
        /// </summary>
        public decimal? BeginAmount
        {
            get { return GetValue(() => BeginAmount); }
            set { SetValue(() => BeginAmount, value); }
        }

        /// <summary>
        /// 可平数值
        /// </summary>
        public decimal? EnableAmount
        {
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }

        /// <summary>
        /// 所需保证金数值
        /// </summary>
        public decimal? HoldMargin
        {
            get { return GetValue(() => HoldMargin); }
            set { SetValue(() => HoldMargin, value); }
        }

        /// <summary>
        /// 成本价
        /// </summary>
        public decimal? AveragePrice
        {
            get { return GetValue(() => AveragePrice); }
            set { SetValue(() => AveragePrice, value); }
        }

        /// <summary>
        /// 真实持仓
        /// </summary>
        public decimal? RealCurrentAmount
        {
            // RealCurrentAmount, OldCurrentAmount and EnableAmount are separate stored values.
            // None of them is recomputed when another one changes.
            get { return GetValue(() => RealCurrentAmount); }
            set { SetValue(() => RealCurrentAmount, value); }
        }

        /// <summary>
        /// 曾用可平量
        /// </summary>
        public decimal? OldCurrentAmount
        {
            get { return GetValue(() => OldCurrentAmount); }
            set { SetValue(() => OldCurrentAmount, value); }
        }

        /// <summary>
        /// 浮动盈亏
        /// </summary>
        public decimal? HoldIncomeFloat
        {
            // HoldIncomeFloat is not derived here from FutuLastPrice and AveragePrice. Assigning a
            // new last price leaves both profit properties unchanged until they are set as well.
            get { return GetValue(() => HoldIncomeFloat); }
            set { SetValue(() => HoldIncomeFloat, value); }
        }

        /// <summary>
        /// 持仓盈亏
        /// </summary>
        public decimal? HoldIncome
        {
            get { return GetValue(() => HoldIncome); }
            set { SetValue(() => HoldIncome, value); }
        }

        /// <summary>
        /// 最新价
        /// </summary>
        public decimal? FutuLastPrice
        {
            get { return GetValue(() => FutuLastPrice); }
            set { SetValue(() => FutuLastPrice, value); }
        }


        /// <summary>
        /// 交易所
        /// </summary>
        public string Exchange
        {
            get { return GetValue(() => Exchange); }
            set { SetValue(() => Exchange, value); }
        }
    }
}
