/*
 * Pairs a contract id with its ultra contract id for a swap query result, deriving from Response
 * and storing both strings through GetValue and SetValue.
 */
namespace Bribebex.TradeApi
{
    using System.Runtime.CompilerServices;

    public class SwapUltraContractIdQryResponse : Response
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SwapUltraContractIdQryResponse()
        {
        }
		
		public string ContractId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => ContractId);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => ContractId, value);
			}
		}
		
		/// <summary>
		/// No code here checks that this value relates to ContractId.
		/// </summary>
		public string UltraContractId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => UltraContractId);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => UltraContractId, value);
			}
		}
    }
}
