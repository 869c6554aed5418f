/*
 * Holds the values for a request tied to a user and identified by an occurrence date and a serial
 * number. It also carries an exchange type, stock account, stock code and remark. The properties
 * pass values straight to private fields without validation. The constructor leaves every field at
 * its default: 0 for the ints and null for the strings.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
namespace Bribebex.TradeApi
{
	public class MarginCollateralUnfrozeRequest : Request
	{
		/// <summary>
		/// occurDate and serialNo are plain ints. Nothing here checks that either one is set, so a
		/// request left unset carries 0 for both.
		/// </summary>
		int occurDate;
		int serialNo;
		string exchangeType;
		string stockAccount;
		string stockCode;
		string remark;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MarginCollateralUnfrozeRequest(IUser user)
			: base(user)
		{
		}

		
		
		public int OccurDate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.occurDate;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.occurDate = value;
			}
		}

		
		
		public int SerialNo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.serialNo;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.serialNo = value;
			}
		}

		
		
		public string ExchangeType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.exchangeType;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.exchangeType = value;
			}
		}

		
		
		public string StockAccount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.stockAccount;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.stockAccount = value;
			}
		}

		
		
		public string StockCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.stockCode;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.stockCode = value;
			}
		}

		
		
		public string Remark
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.remark;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.remark = value;
			}
		}
	}
}
