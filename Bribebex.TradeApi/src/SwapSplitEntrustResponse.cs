/*
 * Carries the split serial number and entrust reference for a swap split entrust, both strings
 * held through inherited GetValue and SetValue calls keyed by a lambda naming each property.
 */
namespace Bribebex.TradeApi
{
    using System.Runtime.CompilerServices;

    public class SwapSplitEntrustResponse : Response
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SwapSplitEntrustResponse()
        {
        }
		
		public string SplitSerialNo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => SplitSerialNo);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => SplitSerialNo, value);
			}
		}
		
		/// <summary>
		/// Stored apart from SplitSerialNo; no code here checks that the two values belong
		/// together.
		/// </summary>
		public string EntrustReference
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => EntrustReference);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => EntrustReference, value);
			}
		}
    }
}
