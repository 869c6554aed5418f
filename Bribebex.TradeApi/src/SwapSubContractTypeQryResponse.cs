/*
 * Describes one swap sub-contract type query result: contract, fund account, client and currency
 * identifiers plus two flags. It extends BindableBase and implements IResponse directly instead of
 * deriving from Response, so every value flows through the base GetValue and SetValue, each keyed
 * by a lambda that names its own property.
 */
namespace Bribebex.TradeApi
{
    using System.Runtime.CompilerServices;
    using Bribebex.WPF.Core;

    public class SwapSubContractTypeQryResponse : BindableBase, IResponse
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SwapSubContractTypeQryResponse()
        {
        }
		
		public string ContractId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Passing () => ContractId instead of a string literal ties the key to the
				// property name, so renaming the property keeps getter and setter in step.
				return GetValue<string>(() => ContractId);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => ContractId, value);
			}
		}
		
		public string FundAccount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => FundAccount);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => FundAccount, value);
			}
		}
		
		public string ClientId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => ClientId);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => ClientId, value);
			}
		}
		
		public string ClientName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => ClientName);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => ClientName, value);
			}
		}
		
		/// <summary>
		/// The only char member here, so callers must supply exactly one character, whereas
		/// CompoFlag below takes a whole string.
		/// </summary>
		public char CrossFlag
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<char>(() => CrossFlag);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<char>(() => CrossFlag, value);
			}
		}
		
		public string MoneyType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => MoneyType);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => MoneyType, value);
			}
		}
		
		public string CompoFlag
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => CompoFlag);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => CompoFlag, value);
			}
		}
    }
}
