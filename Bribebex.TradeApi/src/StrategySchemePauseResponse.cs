/*
 * Carries only a serial number. Unlike most responses here, it uses a plain backing field, so
 * setting SerialNo does not pass through SetValue.
 */
namespace Bribebex.TradeApi
{
	using Newtonsoft.Json;
	using Bribebex.Core;
	using Bribebex.WPF.Core;
	
	public class StrategySchemePauseResponse : BindableBase, IResponse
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
