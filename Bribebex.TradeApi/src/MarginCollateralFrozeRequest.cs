/*
 * Holds the values for a request tied to a user that names a security and an amount: exchange
 * type, stock account, stock code, an amount, a valid date and a remark. Each property stores and
 * returns its field with no validation, so no range or format rule is enforced here.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
namespace Bribebex.TradeApi
{
	public class MarginCollateralFrozeRequest : Request
	{
		string exchangeType;
		string stockAccount;
		string stockCode;
		/// <summary>
		/// The amount is a double, so fractional values are accepted as given. It is 0 if never
		/// set.
		/// </summary>
		double occurAmount;
		/// <summary>
		/// This is a plain int with no date parsing or checks, and it is 0 when unset.
		/// </summary>
		int validDate;
		string remark;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MarginCollateralFrozeRequest(IUser user)
			: base(user)
		{
		}

		
		
		public string ExchangeType
		{
			// Every accessor is marked NoInlining, so the JIT keeps each one as a separate call
			// instead of inlining the field access.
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

		
		
		public double OccurAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.occurAmount;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.occurAmount = value;
			}
		}

		
		
		public int ValidDate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.validDate;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.validDate = value;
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
