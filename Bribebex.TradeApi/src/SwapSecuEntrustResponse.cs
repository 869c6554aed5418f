/*
 * Holds the order id returned for a swap securities entrust as one bindable property, stored
 * through the BindableBase GetValue and SetValue pair instead of a field.
 */
namespace Bribebex.TradeApi
{
    using System.Runtime.CompilerServices;
    using Bribebex.WPF.Core;

    public class SwapSecuEntrustResponse : BindableBase, IResponse
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SwapSecuEntrustResponse()
        {
        }
		
		public string OrderId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => OrderId);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => OrderId, value);
			}
		}
    }
}
