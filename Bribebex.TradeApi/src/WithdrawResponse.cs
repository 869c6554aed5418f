/*
 * Returns the entrust number from a withdraw; unlike its sibling responses it keeps the value in a
 * private field, so assigning it runs no base-class code.
 */
namespace Bribebex.TradeApi
{
    using System.Runtime.CompilerServices;

    public class WithdrawResponse : Response
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WithdrawResponse()
        {
        }
		
		private string entrustNo;
		
		public string EntrustNo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.entrustNo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.entrustNo = value;
			}
		}
    }
}
