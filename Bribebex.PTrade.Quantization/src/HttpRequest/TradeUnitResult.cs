/*
 * Holds three strings, each read and written through a property over its own private field with no
 * checks, so all three are null until set.
 */
namespace Bribebex.PTrade.Quantization.HttpRequest
{
	public class TradeUnitResult
	{
		private string _trade_unit;

		private string _used;

		private string _product_name;

		public string trade_unit
		{
			get
			{
				return this._trade_unit;
			}
			set
			{
				this._trade_unit = value;
			}
		}

		public string used
		{
			get
			{
				return this._used;
			}
			set
			{
				this._used = value;
			}
		}

		public string product_name
		{
			get
			{
				return this._product_name;
			}
			set
			{
				this._product_name = value;
			}
		}
	}
}
