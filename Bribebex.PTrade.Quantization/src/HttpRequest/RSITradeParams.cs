/*
 * Carries nineteen values, each behind a property whose getter and setter only read and write a
 * private field. The object keeps no rules between its members and does nothing extra when one is
 * set. The three int members and two decimal members start at 0 until assigned, while each of the
 * fourteen string members starts as null. planA, planB and RSI_params also appear on
 * RSIStockParams as separate fields, so a value set on one object is not seen by the other.
 */
namespace Bribebex.PTrade.Quantization.HttpRequest
{
	public class RSITradeParams
	{
		private string _planA;

		private string _price_direction;

		private string _RSI_period;

		/// <summary>
		/// This is stored as an int and accepted as is, including zero or a negative value, because
		/// no range is checked here.
		/// </summary>
		private int _amount;

		private string _id;

		private string _order_status;

		/// <summary>
		/// Times are held as strings, not DateTime, so no format is parsed or checked on set; the
		/// same is true of permission_time.
		/// </summary>
		private string _create_time;

		private string _permission_time;

		/// <summary>
		/// The decimal is kept exactly as assigned, with no rounding or bounds applied by the
		/// setter.
		/// </summary>
		private decimal _cancel_deviate_rate;

		private string _RSI_params;

		private string _entrust_bs;

		private string _stock;

		private string _planB;

		private string _stock_name;

		private string _ob_status;

		private decimal _price_range;

		private string _price_type;

		/// <summary>
		/// Like over_time, this is an int that reads 0 until assigned.
		/// </summary>
		private int _ob_limit_time;

		private int _over_time;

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

		public string price_direction
		{
			get
			{
				return this._price_direction;
			}
			set
			{
				this._price_direction = value;
			}
		}

		public string RSI_period
		{
			get
			{
				return this._RSI_period;
			}
			set
			{
				this._RSI_period = value;
			}
		}

		public int amount
		{
			get
			{
				return this._amount;
			}
			set
			{
				this._amount = value;
			}
		}

		public string id
		{
			get
			{
				return this._id;
			}
			set
			{
				this._id = value;
			}
		}

		public string order_status
		{
			get
			{
				return this._order_status;
			}
			set
			{
				this._order_status = value;
			}
		}

		public string create_time
		{
			get
			{
				return this._create_time;
			}
			set
			{
				this._create_time = value;
			}
		}

		public string permission_time
		{
			get
			{
				return this._permission_time;
			}
			set
			{
				this._permission_time = value;
			}
		}

		public decimal cancel_deviate_rate
		{
			get
			{
				return this._cancel_deviate_rate;
			}
			set
			{
				this._cancel_deviate_rate = value;
			}
		}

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

		public string entrust_bs
		{
			get
			{
				return this._entrust_bs;
			}
			set
			{
				this._entrust_bs = value;
			}
		}

		public string stock
		{
			get
			{
				return this._stock;
			}
			set
			{
				this._stock = value;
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

		public string stock_name
		{
			get
			{
				return this._stock_name;
			}
			set
			{
				this._stock_name = value;
			}
		}

		public string ob_status
		{
			get
			{
				return this._ob_status;
			}
			set
			{
				this._ob_status = value;
			}
		}

		public decimal price_range
		{
			get
			{
				return this._price_range;
			}
			set
			{
				this._price_range = value;
			}
		}

		public string price_type
		{
			get
			{
				return this._price_type;
			}
			set
			{
				this._price_type = value;
			}
		}

		public int ob_limit_time
		{
			get
			{
				return this._ob_limit_time;
			}
			set
			{
				this._ob_limit_time = value;
			}
		}

		public int over_time
		{
			get
			{
				return this._over_time;
			}
			set
			{
				this._over_time = value;
			}
		}
	}
}
