/*
 * Wraps a list of scheme detail entries, stored through the base class's GetValue and SetValue.
 */
namespace Bribebex.TradeApi
{
	using Newtonsoft.Json;
	using System.Collections.Generic;
	using Bribebex.Core;
	using Bribebex.WPF.Core;
	
	public class StrategySchemeUpdateResponse : BindableBase, IResponse
	{
		public StrategySchemeUpdateResponse()
		{
			// Starts with an empty list, so callers can enumerate or add entries on a new instance
			// without a null check.
			SchemeDetailInfos = new List<DayTradeStrategySchemeDetailInfo>();
		}
		
		public List<DayTradeStrategySchemeDetailInfo> SchemeDetailInfos
		{
			get { return GetValue(() => SchemeDetailInfos); }
			set { SetValue(() => SchemeDetailInfos, value); }
		}
	}
}
