/*
 * Describes one new-share subscription row for an account: a selection flag, fund and shareholder
 * accounts, market, security code, name and type, issue quantity and price, subscribed quantity,
 * the maximum subscription quantity and a usable quota. Each property reads and writes its value
 * through the base class's GetValue/SetValue pair, keyed by the property's own lambda expression.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// No setter here passes a callback to SetValue, so nothing is derived. SubscribeAmount is not
    /// checked against AmountMax or UseableAmount, and no total is computed from PublishPrice. Any
    /// limit check or cost figure must be made by the code that fills or reads the row. Quantities
    /// are int and the price is double.
    /// </summary>
    public class NewShareInfos : WPF.Core.BindableBase
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked { get { return GetValue(() => IsChecked); } set { SetValue(() => IsChecked, value); } }

        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount { get { return GetValue(() => FundAccount); } set { SetValue(() => FundAccount, value); } }

        /// <summary>
        /// 股东账号
        /// </summary>
        public string StockAccount { get { return GetValue(() => StockAccount); } set { SetValue(() => StockAccount, value); } }

        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType { get { return GetValue(() => ExchangeType); } set { SetValue(() => ExchangeType, value); } }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get { return GetValue(() => StockCode); } set { SetValue(() => StockCode, value); } }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName { get { return GetValue(() => StockName); } set { SetValue(() => StockName, value); } }

        /// <summary>
        /// 证券类别
        /// </summary>
        public string StockType { get { return GetValue(() => StockType); } set { SetValue(() => StockType, value); } }

        /// <summary>
        /// 发行数量
        /// </summary>
        public int PublishAmount { get { return GetValue(() => PublishAmount); } set { SetValue(() => PublishAmount, value); } }
        /// <summary>
        /// 发行价格
        /// </summary>
        public double PublishPrice { get { return GetValue(() => PublishPrice); } set { SetValue(() => PublishPrice, value); } }
        /// <summary>
        /// 认购数量
        /// </summary>
        public int SubscribeAmount { get { return GetValue(() => SubscribeAmount); } set { SetValue(() => SubscribeAmount, value); } }
        /// <summary>
        /// 最大申购数量
        /// </summary>
        public int AmountMax { get { return GetValue(() => AmountMax); } set { SetValue(() => AmountMax, value); } }
        /// <summary>
        /// 可融资额度
        /// </summary>
        /// <value>The available amount.</value>
        public int UseableAmount { get { return GetValue(() => UseableAmount); } set { SetValue(() => UseableAmount, value); } }
    }
}
