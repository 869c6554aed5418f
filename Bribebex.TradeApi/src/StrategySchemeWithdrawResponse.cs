/*
 * Carries only a serial number in a plain backing field. Setting it bypasses SetValue.
 */
namespace Bribebex.TradeApi
{
	using Newtonsoft.Json;
	using Bribebex.Core;
	using Bribebex.WPF.Core;
	
	public class StrategySchemeWithdrawResponse : BindableBase, IResponse
	{
		private int SerialNo_Field;
		
		public int SerialNo
		{
			get
			{
				return this.SerialNo_Field;
			}
			set
			{
				this.SerialNo_Field = value;
			}
		}
	}
}
