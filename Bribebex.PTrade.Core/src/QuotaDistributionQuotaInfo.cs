using System;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary> 
    /// 额度分配-交易账号的额度配置信息
    /// </summary> 
    public class QuotaDistributionQuotaInfo : BindableBase
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {
            // Unlike the other setters here, this one passes null as the third argument to
            // SetValue.
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value, (Action)null); }
        }

        /// <summary>
        /// 额度
        /// </summary>
        public int HodiernalQuota
        {
            // Quota is a whole-number amount, kept per stock and exchange for each trader.
            get { return GetValue(() => HodiernalQuota); }
            set { SetValue(() => HodiernalQuota, value); }
        }

        /// <summary>
        /// 买开(指定风险率)
        /// </summary>
        public double BuyOpenRate
        {
            get { return GetValue(() => BuyOpenRate); }
            set { SetValue(() => BuyOpenRate, value); }
        }

        /// <summary>
        /// 最新价
        /// </summary>
        public double LastPrice
        {
            get { return GetValue(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        }
    }
}
