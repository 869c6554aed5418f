/*
 * Bindable row for one sub-scheme of a strategy scheme on a given date. It holds the security, the
 * exchange, the amounts reported, bought and sold, and the holdings, amounts, prices, fees and
 * reference strings. Each property reads and writes through the base class's GetValue and
 * SetValue, which are keyed by a lambda naming the property. Only UpdateIncome derives a value. It
 * stores a new last price and recomputes StrategySchemeIncome from the trade totals. Changing any
 * other input field leaves the income stale until UpdateIncome is called again.
 */
using System.Linq.Expressions;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class StrategySchemeDetailQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 日期
        /// </summary>
        public int InitDate { get => GetValue(() => InitDate); set => SetValue(() => InitDate, value); }

        /// <summary>
        /// 方案编号
        /// </summary>
        public string SchemeNo { get => GetValue(() => SchemeNo); set => SetValue(() => SchemeNo, value); }

        /// <summary>
        /// 方案名
        /// </summary>
        public string SchemeName { get => GetValue(() => SchemeName); set => SetValue(() => SchemeName, value); }

        /// <summary>
        /// 子方案编号
        /// </summary>
        public string SchemeDetailNo { get => GetValue(() => SchemeDetailNo); set => SetValue(() => SchemeDetailNo, value); }

        /// <summary>
        /// 子方案状态
        /// </summary>
        public char SchemeDetailStatus { get => GetValue(() => SchemeDetailStatus); set => SetValue(() => SchemeDetailStatus, value); }

        /// <summary>
        /// 组合策略编号
        /// </summary>
        public int StrategyNo { get => GetValue(() => StrategyNo); set => SetValue(() => StrategyNo, value); }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string SchemeCode { get => GetValue(() => SchemeCode); set => SetValue(() => SchemeCode, value); }

        /// <summary>
        /// 交易所
        /// </summary>
        public string ExchangeType { get => GetValue(() => ExchangeType); set => SetValue(() => ExchangeType, value); }

        /// <summary>
        /// 子方案报单量
        /// </summary>
        public int ReportAmount { get => GetValue(() => ReportAmount); set => SetValue(() => ReportAmount, value); }

        /// <summary>
        /// 卖出成交量
        /// </summary>
        public int SellAmount { get => GetValue(() => SellAmount); set => SetValue(() => SellAmount, value); }

        /// <summary>
        /// 买入成交量
        /// </summary>
        public int BuyAmount { get => GetValue(() => BuyAmount); set => SetValue(() => BuyAmount, value); }

        /// <summary>
        /// 当前持仓
        /// </summary>
        public int CurrentAmount { get => GetValue(() => CurrentAmount); set => SetValue(() => CurrentAmount, value); }

        /// <summary>
        /// 可用持仓
        /// </summary>
        public int EnableAmount { get => GetValue(() => EnableAmount); set => SetValue(() => EnableAmount, value); }

        /// <summary>
        /// 卖出金额
        /// </summary>
        public double SellBalance { get => GetValue(() => SellBalance); set => SetValue(() => SellBalance, value); }

        /// <summary>
        /// 买入金额
        /// </summary>
        public double BuyBalance { get => GetValue(() => BuyBalance); set => SetValue(() => BuyBalance, value); }

        /// <summary>
        /// 剩余量
        /// </summary>
        public int LeaveAmount { get => GetValue(() => LeaveAmount); set => SetValue(() => LeaveAmount, value); }

        /// <summary>
        /// 头寸点阵
        /// </summary>
        public string PositionStr { get => GetValue(() => PositionStr); set => SetValue(() => PositionStr, value); }

        /// <summary>
        /// 头寸构建期间参考行情
        /// </summary>
        public string PtSysinfo { get => GetValue(() => PtSysinfo); set => SetValue(() => PtSysinfo, value); }

        /// <summary>
        /// 是否以选中
        /// </summary>
        public bool IsChecked { get => GetValue(() => IsChecked); set => SetValue(() => IsChecked, value); }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get => GetValue(() => Remark); set => SetValue(() => Remark, value); }

        /// <summary>
        /// 买最好
        /// </summary>
        public double BuyPrice { get => GetValue(() => BuyPrice); set => SetValue(() => BuyPrice, value); }

        /// <summary>
        /// 卖最好
        /// </summary>
        public double SellPrice { get => GetValue(() => SellPrice); set => SetValue(() => SellPrice, value); }

        /// <summary>
        /// 今收益
        /// </summary>
        public double TodayIncome { get => GetValue(() => TodayIncome); set => SetValue(() => TodayIncome, value); }

        /// <summary>
        /// 今手续费
        /// </summary>
        public double TodayFare { get => GetValue(() => TodayFare); set => SetValue(() => TodayFare, value); }

        /// <summary>
        /// 最新价
        /// </summary>
        public double LastPrice { get => GetValue(() => LastPrice); set => SetValue(() => LastPrice, value); }

        /// <summary>
        /// 方案收益
        /// </summary>
        public double StrategySchemeIncome { get => GetValue(() => StrategySchemeIncome); set => SetValue(() => StrategySchemeIncome, value); }

        /// <summary>
        /// Recomputes the scheme income as realised cash flow plus the market value of the net
        /// bought quantity, minus today's fee. FloatIncomeBalance, BusinessFare and CurrentAmount
        /// are not read, so they do not affect the result. The caller must supply the price.
        /// Nothing here checks it, so zero or a stale price goes straight into the income.
        /// </summary>
        public void UpdateIncome(double lastPrice)
        {
            // The price must be stored first, because the next line reads the LastPrice property
            // rather than the parameter.
            LastPrice = lastPrice;
            // Example: SellBalance 1000, BuyBalance 1500, BuyAmount 300, SellAmount 200, LastPrice
            // 5.2, TodayFare 3 gives 1000 - 1500 + 100 * 5.2 - 3 = 17. The quantity difference is
            // an int subtraction and is converted to double only when multiplied. If more was sold
            // than bought, that term is negative and lowers the income.
            StrategySchemeIncome = SellBalance - BuyBalance + (BuyAmount - SellAmount) * LastPrice - TodayFare;
        }


        /// <summary>
        /// 浮动盈亏
        /// </summary>
        public double FloatIncomeBalance { get => GetValue(() => FloatIncomeBalance); set => SetValue(() => FloatIncomeBalance, value); }

        /// <summary>
        /// 执行进度
        /// </summary>
        public string Progress { get => GetValue(() => Progress); set => SetValue(() => Progress, value); }

        /// <summary>
        /// 成交金额
        /// </summary>
        public double BusinessAmount { get => GetValue(() => BusinessAmount); set => SetValue(() => BusinessAmount, value); }

        /// <summary>
        /// 买卖标志
        /// </summary>
        public char EntrustBS { get => GetValue(() => EntrustBS); set => SetValue(() => EntrustBS, value); }

        /// <summary>
        /// 成交费用
        /// </summary>
        public double BusinessFare { get => GetValue(() => BusinessFare); set => SetValue(() => BusinessFare, value); }

        /// <summary>
        /// 当前twap值
        /// </summary>
        public double TwapValue { get => GetValue(() => TwapValue); set => SetValue(() => TwapValue, value); }

        /// <summary>
        /// 当前vwap值
        /// </summary>
        public double VwapValue { get => GetValue(() => VwapValue); set => SetValue(() => VwapValue, value); }
    }
}
