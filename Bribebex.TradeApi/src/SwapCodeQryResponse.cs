/*
 * Holds one row of a swap security-code query result as a bindable object, covering the exchange,
 * the security code and names, the price step, lot sizes, risk, currency and swap classification.
 * Most properties read and write through the inherited GetValue and SetValue, which take the
 * property as a lambda expression, so their storage lives in the base class rather than in fields
 * here. The two swap-specific properties at the end keep plain private fields instead.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{

	public class SwapCodeQryResponse : BindableBase, IResponse
	{
		/// <summary>
		/// These are the backing fields for SwapNodeType and AssetType only; no other property in
		/// this class has a field of its own.
		/// </summary>
		private string swapNodeType;

		private string assetType;

		/// <summary>
		///            交易所区分
		/// </summary>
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

		/// <summary>
		///            交易所名称
		/// </summary>
		public string ExchangeTypeName
		{
			get
			{
				return GetValue(() => ExchangeTypeName);
			}
			set
			{
				SetValue(() => ExchangeTypeName, value);
			}
		}

		/// <summary>
		///            证券代码
		/// </summary>
		public string SecurityCode
		{
			get
			{
				return GetValue(() => SecurityCode);
			}
			set
			{
				SetValue(() => SecurityCode, value);
			}
		}

		/// <summary>
		///            证券简称
		/// </summary>
		public string SecurityName
		{
			get
			{
				return GetValue(() => SecurityName);
			}
			set
			{
				SetValue(() => SecurityName, value);
			}
		}

		/// <summary>
		///            最小报价单位
		/// </summary>
		public double PriceStep
		{
			get
			{
				// PriceStep is a double, so a step such as 0.01 is held as binary floating point,
				// and any check of a price against it needs a tolerance rather than exact
				// equality.
				return GetValue(() => PriceStep);
			}
			set
			{
				SetValue(() => PriceStep, value);
			}
		}

		/// <summary>
		///            证券下限数量
		/// </summary>
		public int LowAmount
		{
			get
			{
				return GetValue(() => LowAmount);
			}
			set
			{
				SetValue(() => LowAmount, value);
			}
		}

		/// <summary>
		///            证券最小交易单位
		/// </summary>
		public int AmountHand
		{
			get
			{
				return GetValue(() => AmountHand);
			}
			set
			{
				SetValue(() => AmountHand, value);
			}
		}

		/// <summary>
		///            证券名称注释
		/// </summary>
		public string Description
		{
			get
			{
				return GetValue(() => Description);
			}
			set
			{
				SetValue(() => Description, value);
			}
		}

		/// <summary>
		///            产品风险等级
		/// </summary>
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

		/// <summary>
		///            货币类型
		/// </summary>
		public string MoneyType
		{
			get
			{
				return GetValue(() => MoneyType);
			}
			set
			{
				SetValue(() => MoneyType, value);
			}
		}

		/// <summary>
		///            所属家族
		/// </summary>

		public string InsFamily
		{
			get
			{
				return GetValue(() => InsFamily);
			}
			set
			{
				SetValue(() => InsFamily, value);
			}
		}

		/// <summary>
		///            证券中文简称长
		/// </summary>
		public string SecurityNameLong
		{
			get
			{
				return GetValue(() => SecurityNameLong);
			}
			set
			{
				SetValue(() => SecurityNameLong, value);
			}
		}

		/// <summary>
		///            交易所大区
		/// </summary>
		public string ExchangeRegion
		{
			get
			{
				return GetValue(() => ExchangeRegion);
			}
			set
			{
				SetValue(() => ExchangeRegion, value);
			}
		} /// <summary>
		  ///            互换品种类型
		  /// </summary>


		public string SwapNodeType
		{
			// This getter and setter touch only the field and never call SetValue. Assigning this
			// property therefore skips whatever the base class does when a value changes, unlike
			// ExchangeType and the other properties.
			get
			{
				return swapNodeType;
			}
			set
			{
				swapNodeType = value;
			}
		}

		/// <summary>
		///            资产类型
		/// </summary>
		public string AssetType
		{
			// This follows the same plain-field pattern as SwapNodeType, and a null or empty value
			// is stored as given, with no check.
			get
			{
				return assetType;
			}
			set
			{
				assetType = value;
			}
		}
	}
}
