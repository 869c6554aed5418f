using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 夜盘合约委托查询响应
    /// </summary>
    public class NightEntrustQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked { get => GetValue(() => IsChecked); set => SetValue(() => IsChecked, value); }

        /// <summary>
        /// 资金账户
        /// </summary>
        public string FundAccount { get => GetValue(() => FundAccount); set => SetValue(() => FundAccount, value); }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType { get => GetValue(() => ExchangeType); set => SetValue(() => ExchangeType, value); }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get => GetValue(() => StockCode); set => SetValue(() => StockCode, value); }

        /// <summary>
        /// 委托方向
        /// </summary>
        public char EntrustBS { get => GetValue(() => EntrustBS); set => SetValue(() => EntrustBS, value); }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice { get => GetValue(() => EntrustPrice); set => SetValue(() => EntrustPrice, value); }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount { get => GetValue(() => EntrustAmount); set => SetValue(() => EntrustAmount, value); }

        /// <summary>
        /// 委托类型
        /// </summary>
        public char EntrustType { get => GetValue(() => EntrustType); set => SetValue(() => EntrustType, value); }

        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustProp { get => GetValue(() => EntrustProp); set => SetValue(() => EntrustProp, value); }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName { get => GetValue(() => StockName); set => SetValue(() => StockName, value); }

        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr { get => GetValue(() => PositionStr); set => SetValue(() => PositionStr, value); }

        /// <summary>
        /// 盈亏标识
        /// </summary>
        public string Mark { get => GetValue(() => Mark); set => SetValue(() => Mark, value); }

        /// <summary>
        /// 当日委托流水
        /// </summary>
        public string EntrustNo { get => GetValue(() => EntrustNo); set => SetValue(() => EntrustNo, value); }

        /// <summary>
        /// 委托状态
        /// </summary>
        public string EntrustStatus { get => GetValue(() => EntrustStatus); set => SetValue(() => EntrustStatus, value); }
    }
}
