/*
 * One strategy row: its number, its name and a position string. The values are stored through the
 * base class's GetValue and SetValue.
 */
namespace Bribebex.TradeApi
{
	using Newtonsoft.Json;
	using Bribebex.Core;
	using Bribebex.WPF.Core;
	
	public class StrategySignalmngQryResponse : BindableBase, IResponse
	{
		public int StrategyNo
		{
			get { return GetValue(() => StrategyNo); }
			set { SetValue(() => StrategyNo, value); }
		}
		
		public string StrategyName
		{
			get { return GetValue(() => StrategyName); }
			set { SetValue(() => StrategyName, value); }
		}
		
		/// <summary>
		/// An opaque string kept as set; this class does not read or interpret it.
		/// </summary>
		public string PositionStr
		{
			get { return GetValue(() => PositionStr); }
			set { SetValue(() => PositionStr, value); }
		}
	}
}
