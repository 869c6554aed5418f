using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
	/// <summary>
	/// 平仓预警证券池数据查询
	/// </summary>
	public class RiskMonitorStockQryResponse : BindableBase, IResponse
	{
		/// <summary>
        ///证券代码
        /// </summary>
		public string StockCode
		{
			get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
		}

		/// <summary>
        ///证券名称
        /// </summary>
		public string StockName
		{
			get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
		}

		/// <summary>
        ///交易市场
		///0：深圳交易所
		///1：上海交易所
		///2：香港交易所
        /// </summary>
		public string ExchangeType
		{
			// Here 0 is Shenzhen, 1 is Shanghai and 2 is Hong Kong. This differs from the
			// ExchangeType mapping used by the contract query.
			get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
		}
	}
}
