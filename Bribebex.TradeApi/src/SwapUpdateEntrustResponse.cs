/*
 * Reports the outcome of a swap entrust update as an error number and message. It extends
 * BindableBase and implements IResponse directly instead of deriving from Response, so it declares
 * these two properties itself.
 */
namespace Bribebex.TradeApi
{
    using System.Runtime.CompilerServices;
    using Bribebex.WPF.Core;

    public class SwapUpdateEntrustResponse : BindableBase, IResponse
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SwapUpdateEntrustResponse()
        {
        }
		
		public string ErrorInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => ErrorInfo);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => ErrorInfo, value);
			}
		}
		
		public int ErrorNo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => ErrorNo);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<int>(() => ErrorNo, value);
			}
		}
    }
}
