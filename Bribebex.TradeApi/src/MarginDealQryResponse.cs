/*
 * Holds one row of a margin deal query result as a bindable record. Most trading fields, such as
 * dates, serial numbers, codes, amounts, prices and names, are stored through the
 * GetValue/SetValue pair inherited from BindableBase, each keyed by a lambda that names the
 * property. The translated texts and extra descriptors at the end are plain fields with ordinary
 * get and set. BusinessType is the only derived value: it is built on each read from three of the
 * stored codes. No property depends on another being set first, so callers may fill them in any
 * order.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
	/// <summary>
	/// The class implements IDealQryResponse and IResponse with storage only and no checks. Any
	/// value is kept exactly as set, including null strings, zero numbers and '\0' characters.
	/// </summary>
	public class MarginDealQryResponse : BindableBase, IDealQryResponse, IResponse
	{
		/// <summary>
		/// These are the backing fields for the plain properties further down. Until a caller sets
		/// them, strings are null, ints are zero and chars are '\0', and none of them goes through
		/// SetValue.
		/// </summary>
		private string entrustPropTrans;

		private string entrustTypeTrans;

		private string exchangeTypeTrans;

		private string entrustBSTrans;

		private string entrustOC;

		private string entrustOCTrans;

		private string coveredFlag;

		private string coveredFlagTrans;

		private string hedgeType;

		private int fexMinVolume;

		private string accountCode;

		private string assetNo;

		private char assetProp;

		private int repurchaseDate;

		private string schemeCode;

		private string hashValue;

		private string exportTime;

		private string compoFlag;

		/// <summary>
		/// Each lambda-keyed accessor reads and writes through BindableBase storage instead of a
		/// field of this class. The getter and setter of one property name that same property in
		/// their lambdas, so both reach the same stored value.
		/// </summary>
		public int InitDate
		{
			get
			{
				return GetValue(() => InitDate);
			}
			set
			{
				SetValue(() => InitDate, value);
			}
		}

		public int CurrDate
		{
			get
			{
				return GetValue(() => CurrDate);
			}
			set
			{
				SetValue(() => CurrDate, value);
			}
		}

		public int CurrTime
		{
			get
			{
				return GetValue(() => CurrTime);
			}
			set
			{
				SetValue(() => CurrTime, value);
			}
		}

		public int SerialNo
		{
			get
			{
				return GetValue(() => SerialNo);
			}
			set
			{
				SetValue(() => SerialNo, value);
			}
		}

		public int BranchNo
		{
			get
			{
				return GetValue(() => BranchNo);
			}
			set
			{
				SetValue(() => BranchNo, value);
			}
		}

		public string FundAccount
		{
			get
			{
				return GetValue(() => FundAccount);
			}
			set
			{
				SetValue(() => FundAccount, value);
			}
		}

		public string ExchangeType
		{
			get
			{
				return GetValue(() => ExchangeType);
			}
			set
			{
				SetValue(() => ExchangeType, value);
			}
		}

		public string StockCode
		{
			get
			{
				return GetValue(() => StockCode);
			}
			set
			{
				SetValue(() => StockCode, value);
			}
		}

		/// <summary>
		/// EntrustBS, RealType, RealStatus and EntrustType each hold a single-character code.
		/// BusinessType formats EntrustBS and EntrustType as those characters.
		/// </summary>
		public char EntrustBS
		{
			get
			{
				return GetValue(() => EntrustBS);
			}
			set
			{
				SetValue(() => EntrustBS, value);
			}
		}

		public string EntrustProp
		{
			get
			{
				return GetValue(() => EntrustProp);
			}
			set
			{
				SetValue(() => EntrustProp, value);
			}
		}

		public string EntrustNo
		{
			get
			{
				return GetValue(() => EntrustNo);
			}
			set
			{
				SetValue(() => EntrustNo, value);
			}
		}

		public int ReportNo
		{
			get
			{
				return GetValue(() => ReportNo);
			}
			set
			{
				SetValue(() => ReportNo, value);
			}
		}

		public int BusinessAmount
		{
			get
			{
				return GetValue(() => BusinessAmount);
			}
			set
			{
				SetValue(() => BusinessAmount, value);
			}
		}

		/// <summary>
		/// BusinessPrice, BusinessBalance and BusinessFare are stored as doubles exactly as given.
		/// Nothing here ties BusinessBalance to BusinessAmount times BusinessPrice, so each value
		/// must be set on its own.
		/// </summary>
		public double BusinessPrice
		{
			get
			{
				return GetValue(() => BusinessPrice);
			}
			set
			{
				SetValue(() => BusinessPrice, value);
			}
		}

		public double BusinessBalance
		{
			get
			{
				return GetValue(() => BusinessBalance);
			}
			set
			{
				SetValue(() => BusinessBalance, value);
			}
		}

		public double BusinessFare
		{
			get
			{
				return GetValue(() => BusinessFare);
			}
			set
			{
				SetValue(() => BusinessFare, value);
			}
		}

		public int BusinessNo
		{
			get
			{
				return GetValue(() => BusinessNo);
			}
			set
			{
				SetValue(() => BusinessNo, value);
			}
		}

		public string BusinessId
		{
			get
			{
				return GetValue(() => BusinessId);
			}
			set
			{
				SetValue(() => BusinessId, value);
			}
		}

		public int BusinessTime
		{
			get
			{
				return GetValue(() => BusinessTime);
			}
			set
			{
				SetValue(() => BusinessTime, value);
			}
		}

		public char RealType
		{
			get
			{
				return GetValue(() => RealType);
			}
			set
			{
				SetValue(() => RealType, value);
			}
		}

		public char RealStatus
		{
			get
			{
				return GetValue(() => RealStatus);
			}
			set
			{
				SetValue(() => RealStatus, value);
			}
		}

		public string PositionStr
		{
			get
			{
				return GetValue(() => PositionStr);
			}
			set
			{
				SetValue(() => PositionStr, value);
			}
		}

		public string OrigOrderId
		{
			get
			{
				return GetValue(() => OrigOrderId);
			}
			set
			{
				SetValue(() => OrigOrderId, value);
			}
		}

		public string StockType
		{
			get
			{
				return GetValue(() => StockType);
			}
			set
			{
				SetValue(() => StockType, value);
			}
		}

		public string OrderId
		{
			get
			{
				return GetValue(() => OrderId);
			}
			set
			{
				SetValue(() => OrderId, value);
			}
		}

		public string StockName
		{
			get
			{
				return GetValue(() => StockName);
			}
			set
			{
				SetValue(() => StockName, value);
			}
		}

		public string ClientName
		{
			get
			{
				return GetValue(() => ClientName);
			}
			set
			{
				SetValue(() => ClientName, value);
			}
		}

		/// <summary>
		/// IsChecked is stored the same way as the deal fields, so a checked state set on a row
		/// lives in the same instance as that row's trade data.
		/// </summary>
		public bool IsChecked
		{
			get
			{
				return GetValue(() => IsChecked);
			}
			set
			{
				SetValue(() => IsChecked, value);
			}
		}

		public string StockAccount
		{
			get
			{
				return GetValue(() => StockAccount);
			}
			set
			{
				SetValue(() => StockAccount, value);
			}
		}

		public int BusinessTimes
		{
			get
			{
				return GetValue(() => BusinessTimes);
			}
			set
			{
				SetValue(() => BusinessTimes, value);
			}
		}

		public char EntrustType
		{
			get
			{
				return GetValue(() => EntrustType);
			}
			set
			{
				SetValue(() => EntrustType, value);
			}
		}

		public string TradeName
		{
			get
			{
				return GetValue(() => TradeName);
			}
			set
			{
				SetValue(() => TradeName, value);
			}
		}

		/// <summary>
		/// The value is recomputed on every read and has no setter. EntrustBS, EntrustType and
		/// EntrustProp are format arguments 0, 1 and 2 in that order. With EntrustBS '1',
		/// EntrustType '0' and a null EntrustProp, a {0}{1}{2} pattern would give "10", because a
		/// null argument formats as empty. A pattern that refers to an index above 2 makes
		/// string.Format throw FormatException.
		/// </summary>
		public string BusinessType => string.Format(FieldNameTable.FieldNames.yqHGJ2SXdjj(4188), EntrustBS, EntrustType, EntrustProp);

		/// <summary>
		/// From here on, properties bypass SetValue and write straight to their fields. Whatever
		/// BindableBase does inside SetValue does not happen when these values change.
		/// </summary>
		public string EntrustPropTrans
		{
			get
			{
				return entrustPropTrans;
			}
			set
			{
				entrustPropTrans = value;
			}
		}

		public string EntrustTypeTrans
		{
			get
			{
				return entrustTypeTrans;
			}
			set
			{
				entrustTypeTrans = value;
			}
		}

		public string ExchangeTypeTrans
		{
			get
			{
				return exchangeTypeTrans;
			}
			set
			{
				exchangeTypeTrans = value;
			}
		}

		public string EntrustBSTrans
		{
			get
			{
				return entrustBSTrans;
			}
			set
			{
				entrustBSTrans = value;
			}
		}

		/// <summary>
		/// EntrustOC and EntrustOCTrans are separate fields, as are CoveredFlag and
		/// CoveredFlagTrans. Setting a code does not update its Trans text, so the pair only agree
		/// if the caller sets both.
		/// </summary>
		public string EntrustOC
		{
			get
			{
				return entrustOC;
			}
			set
			{
				entrustOC = value;
			}
		}

		public string EntrustOCTrans
		{
			get
			{
				return entrustOCTrans;
			}
			set
			{
				entrustOCTrans = value;
			}
		}

		public string CoveredFlag
		{
			get
			{
				return coveredFlag;
			}
			set
			{
				coveredFlag = value;
			}
		}

		public string CoveredFlagTrans
		{
			get
			{
				return coveredFlagTrans;
			}
			set
			{
				coveredFlagTrans = value;
			}
		}

		public string HedgeType
		{
			get
			{
				return hedgeType;
			}
			set
			{
				hedgeType = value;
			}
		}

		/// <summary>
		/// FexMinVolume reads as zero until it is set, and a zero from an unset field cannot be
		/// told apart from a zero that was set.
		/// </summary>
		public int FexMinVolume
		{
			get
			{
				return fexMinVolume;
			}
			set
			{
				fexMinVolume = value;
			}
		}

		public string AccountCode
		{
			get
			{
				return accountCode;
			}
			set
			{
				accountCode = value;
			}
		}

		public string AssetNo
		{
			get
			{
				return assetNo;
			}
			set
			{
				assetNo = value;
			}
		}

		public char AssetProp
		{
			get
			{
				return assetProp;
			}
			set
			{
				assetProp = value;
			}
		}

		/// <summary>
		/// RepurchaseDate is an int like InitDate and CurrDate, but it lives in a plain field
		/// rather than BindableBase storage, so it follows the plain-field rules above.
		/// </summary>
		public int RepurchaseDate
		{
			get
			{
				return repurchaseDate;
			}
			set
			{
				repurchaseDate = value;
			}
		}

		public string SchemeCode
		{
			get
			{
				return schemeCode;
			}
			set
			{
				schemeCode = value;
			}
		}

		public string HashValue
		{
			get
			{
				return hashValue;
			}
			set
			{
				hashValue = value;
			}
		}

		public string ExportTime
		{
			get
			{
				return exportTime;
			}
			set
			{
				exportTime = value;
			}
		}

		/// <summary>
		/// CompoFlag is null if it is never set, so code that formats or compares it must allow for
		/// null.
		/// </summary>
		public string CompoFlag
		{
			get
			{
				return compoFlag;
			}
			set
			{
				compoFlag = value;
			}
		}
	}
}
