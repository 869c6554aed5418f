using System;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 触发记录
    /// </summary>
    public class MarketMonitorStrategyTriggerRecord : Bribebex.WPF.Core.BindableBase
    {
        /// <summary>
        /// 触发ID（用于剔除重复记录）
        /// </summary>
        public int TriggerId { get; set; }

		/// <summary>
		/// 触发时间
		/// </summary>
		public DateTime TriggerTime { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode { get; set; }

		/// <summary>
		/// 证券名称
		/// </summary>
		public string StockName { get; set; }

        /// <summary>
        /// 交易操作方向
        /// </summary>
        public char EntrustBS { get; set; }

		/// <summary>
		/// 委托数量类型
		/// </summary>
		public Bribebex.PBOXFAST.Infrastructure.EntrustAmountType EntrustAmountType { get; set; }

		/// <summary>
		/// 委托数量
		/// </summary>
		public int EntrustAmount { get; set; }

		/// <summary>
		/// 委托价格类型
		/// </summary>
		public Bribebex.PBOXFAST.Infrastructure.EntrustPriceType EntrustPriceType { get; set; }

		/// <summary>
		/// 委托价格
		/// </summary>
		public double EntrustPrice { get; set; }

        /// <summary>
        /// 交易类型
        /// </summary>
        public char EntrustType { get; set; }

        /// <summary>
        /// 交易所
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            // Only Remark goes through the bindable store, so only its changes notify the
            // interface; the other fields are shown as they were when the record was bound.
            get { return base.GetValue(() => Remark); }
            set { base.SetValue(() => Remark, value); }
        }
    }
}
