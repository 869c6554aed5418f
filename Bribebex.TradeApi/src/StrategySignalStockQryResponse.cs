/*
 * One stock row: its code, name and exchange type as strings, plus a ratio. Each value is stored
 * through GetValue and SetValue.
 */
namespace Bribebex.TradeApi
{
	using Newtonsoft.Json;
	using Bribebex.Core;
	using Bribebex.WPF.Core;
	
	public class StrategySignalStockQryResponse : BindableBase, IResponse
	{
		public string StockCode
		{
			get { return GetValue(() => StockCode); }
			set { SetValue(() => StockCode, value); }
		}
		
		public string StockName
		{
			get { return GetValue(() => StockName); }
			set { SetValue(() => StockName, value); }
		}
		
		public string ExchangeType
		{
			get { return GetValue(() => ExchangeType); }
			set { SetValue(() => ExchangeType, value); }
		}
		
		/// <summary>
		/// A double kept exactly as set; this class does not compute or scale it.
		/// </summary>
		public double IncomeRatio
		{
			get { return GetValue(() => IncomeRatio); }
			set { SetValue(() => IncomeRatio, value); }
		}
	}
}
