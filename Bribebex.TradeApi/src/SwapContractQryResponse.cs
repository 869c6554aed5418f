/*
 * Holds one row of a swap contract query result: the contract and ultimate contract ids, the
 * available balance, account and client details, the cross flag, the product and the currency.
 * Every property goes through the inherited GetValue and SetValue, and the constructor seeds the
 * one collection property so that it starts empty rather than null.
 */
using Bribebex.WPF.Core;
using System.Collections.Generic;

namespace Bribebex.TradeApi
{
	public class SwapContractQryResponse : BindableBase, IResponse
	{
		public SwapContractQryResponse()
		{
			// Creating the list here lets callers add ids right after construction. A later set
			// can still replace it with another list or with null.
			UltraContractIdList = new List<string>();
		}

		/// <summary>
		///            合同编号
		/// </summary>
		public string ContractId
		{
			get
			{
				return GetValue(() => ContractId);
			}
			set
			{
				SetValue(() => ContractId, value);
			}
		}

		/// <summary>
		///            终极合约编号
		/// </summary>
		public string UltraContractId
		{
			get
			{
				return GetValue(() => UltraContractId);
			}
			set
			{
				SetValue(() => UltraContractId, value);
			}
		}

		/// <summary>
		/// Holds several ultimate contract ids alongside the single UltraContractId. The class
		/// keeps no link between the two, so callers must fill both.
		/// </summary>
		public List<string> UltraContractIdList
		{
			get
			{
				return GetValue(() => UltraContractIdList);
			}
			set
			{
				SetValue(() => UltraContractIdList, value);
			}
		}

		/// <summary>
		///            合约账户可用余额
		/// </summary>
		public double EnableBalance
		{
			get
			{
				return GetValue(() => EnableBalance);
			}
			set
			{
				SetValue(() => EnableBalance, value);
			}
		}

		/// <summary>
		///            资金账户(交易前台和恒生系统一致)
		/// </summary>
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

		/// <summary>
		///            客户号
		/// </summary>
		public string ClientId
		{
			get
			{
				return GetValue(() => ClientId);
			}
			set
			{
				SetValue(() => ClientId, value);
			}
		}

		/// <summary>
		///            客户姓名
		/// </summary>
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
		///            交叉标志
		/// </summary>
		public char CrossFlag
		{
			// CrossFlag and CrossFlagStr are set independently, so changing one leaves the other
			// as it was.
			get
			{
				return GetValue(() => CrossFlag);
			}
			set
			{
				SetValue(() => CrossFlag, value);
			}
		}

		/// <summary>
		///            交叉标志
		/// </summary>
		public string CrossFlagStr
		{
			get
			{
				return GetValue(() => CrossFlagStr);
			}
			set
			{
				SetValue(() => CrossFlagStr, value);
			}
		}

		/// <summary>
		///            产品名称
		/// </summary>
		public string ProductName
		{
			get
			{
				return GetValue(() => ProductName);
			}
			set
			{
				SetValue(() => ProductName, value);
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
	}
}
