/*
 * Carries the order id from a swap securities withdraw; it derives from Response, and its single
 * property keeps its value through the inherited GetValue and SetValue calls.
 */
namespace Bribebex.TradeApi
{
    using System.Runtime.CompilerServices;

    public class SwapSecuWithdrawResponse : Response
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SwapSecuWithdrawResponse()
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
