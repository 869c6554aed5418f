/*
 * Holds one grid-trade warning record: the fund account, exchange type, stock code, entrust time
 * and error message. Each property reads and writes through BindableBase's GetValue and SetValue,
 * passing a lambda that names that same property.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// EntrustTime is an int here, while GrabLimitUpTriggeredInfo keeps its trigger time as a
    /// string, so code moving times between these models must convert them.
    /// </summary>
    public class GridTradePlusWarnInfo : BindableBase
    {
        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount { get { return GetValue(() => this.FundAccount); } set { SetValue(() => this.FundAccount, value); } }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType { get { return GetValue(() => this.ExchangeType); } set { SetValue(() => this.ExchangeType, value); } }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get { return GetValue(() => this.StockCode); } set { SetValue(() => this.StockCode, value); } }

        /// <summary>
        /// 触发委托时间
        /// </summary>
        public int EntrustTime { get { return GetValue(() => this.EntrustTime); } set { SetValue(() => this.EntrustTime, value); } }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorInfo { get { return GetValue(() => this.ErrorInfo); } set { SetValue(() => this.ErrorInfo, value); } }
    }
}
