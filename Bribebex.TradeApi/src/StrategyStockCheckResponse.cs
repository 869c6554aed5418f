/*
 * Pairs a scheme's number and code with a strategy's number and name, plus a fund account. All
 * values pass through GetValue and SetValue.
 */
namespace Bribebex.TradeApi
{
	using Newtonsoft.Json;
	using Bribebex.Core;
	using Bribebex.WPF.Core;
	
	public class StrategyStockCheckResponse : BindableBase, IResponse
	{
		public string SchemeNo
		{
			get { return GetValue(() => SchemeNo); }
			set { SetValue(() => SchemeNo, value); }
		}
		
		public int StrategyNo
		{
			get { return GetValue(() => StrategyNo); }
			set { SetValue(() => StrategyNo, value); }
		}
		
		public string SchemeCode
		{
			get { return GetValue(() => SchemeCode); }
			set { SetValue(() => SchemeCode, value); }
		}
		
		public string StrategyName
		{
			get { return GetValue(() => StrategyName); }
			set { SetValue(() => StrategyName, value); }
		}
		/// <summary>
		/// Written on one line but behaves like the other properties: its value goes through the
		/// same GetValue and SetValue store.
		/// </summary>
		public string FundAccount { get { return GetValue(() => FundAccount); } set { SetValue(() => FundAccount, value); } }
	}
}
