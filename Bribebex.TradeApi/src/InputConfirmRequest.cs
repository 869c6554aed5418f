/*
 * Carries the parameters of one request on the base Request with its own FunctionNo. Every
 * property is a plain field wrapper, and only EntrustProp is filled at construction, from the
 * shared FieldNameTable.FieldNames lookup.
 */
namespace Bribebex.TradeApi
{
	public class InputConfirmRequest : Request
	{
		public InputConfirmRequest(IUser user) : base(user)
		{
			base.FunctionNo = 9052;
			// The lookup runs once, in the constructor, and the stored string stays until
			// EntrustProp is set again.
			this.EntrustProp = FieldNameTable.FieldNames.Get(1784);
		}

		public string StockCode
		{
			get
			{
				return this.stockCode;
			}
			set
			{
				this.stockCode = value;
			}
		}

		public string EntrustProp
		{
			get
			{
				return this.entrustProp;
			}
			set
			{
				this.entrustProp = value;
			}
		}

		public string ExchangeType
		{
			get
			{
				return this.exchangeType;
			}
			set
			{
				this.exchangeType = value;
			}
		}

		public char EntrustBs
		{
			get
			{
				return this.entrustBs;
			}
			set
			{
				this.entrustBs = value;
			}
		}

		public char EntrustType
		{
			get
			{
				return this.entrustType;
			}
			set
			{
				this.entrustType = value;
			}
		}

		public string StockAccount
		{
			get
			{
				return this.stockAccount;
			}
			set
			{
				this.stockAccount = value;
			}
		}

		private string stockCode;

		private string entrustProp;

		private string exchangeType;

		/// <summary>
		/// entrustBs and entrustType stay '\0' until assigned, and the string fields stay null.
		/// </summary>
		private char entrustBs;

		private char entrustType;

		private string stockAccount;
	}
}
