/*
 * Carries the single UserToken string of a heartbeat reply, read and written through the
 * BindableBase parent's GetValue and SetValue in the same way as the other reply classes.
 */
namespace Bribebex.TradeApi
{
    public class SwapHeartBeatResponse : Bribebex.WPF.Core.BindableBase, IResponse
    {
        public string UserToken
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<string>(() => UserToken);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<string>(() => UserToken, value, (System.Action)(null));
            }
        }
    }
}
