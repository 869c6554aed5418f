/*
 * Holds nine values, each behind a get/set property that only reads and writes its own private
 * backing field. There are no checks, conversions or side effects, so any value is stored as
 * given, including null or a negative number.
 */
namespace Bribebex.PTrade.Quantization.HttpRequest
{
	public class RSIStockParams
	{
		private string _RSI_params;

		private string _planA;

		private string _planB;

		/// <summary>
		/// This is decimal rather than string, so an unset instance reads 0 here, not null. The
		/// same holds for trunover.
		/// </summary>
		private decimal _stock_range;

		private string _stock_direction;

		private string _period;

		private decimal _trunover;

		private string _plan_id;

		private string _select_flag;

		/// <summary>
		/// RSITradeParams also has a member named RSI_params, also a plain string, but the two
		/// objects do not share storage.
		/// </summary>
		public string RSI_params
		{
			get
			{
				return this._RSI_params;
			}
			set
			{
				this._RSI_params = value;
			}
		}

		public string planA
		{
			get
			{
				return this._planA;
			}
			set
			{
				this._planA = value;
			}
		}

		public string planB
		{
			get
			{
				return this._planB;
			}
			set
			{
				this._planB = value;
			}
		}

		public decimal stock_range
		{
			get
			{
				return this._stock_range;
			}
			set
			{
				this._stock_range = value;
			}
		}

		public string stock_direction
		{
			get
			{
				return this._stock_direction;
			}
			set
			{
				this._stock_direction = value;
			}
		}

		public string period
		{
			get
			{
				return this._period;
			}
			set
			{
				this._period = value;
			}
		}

		public decimal trunover
		{
			get
			{
				return this._trunover;
			}
			set
			{
				this._trunover = value;
			}
		}

		public string plan_id
		{
			get
			{
				return this._plan_id;
			}
			set
			{
				this._plan_id = value;
			}
		}

		public string select_flag
		{
			get
			{
				return this._select_flag;
			}
			set
			{
				this._select_flag = value;
			}
		}
	}
}
