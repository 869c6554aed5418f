/*
 * Holds a login reply: fund account, user token, client id and asset property go through the
 * BindableBase parent's GetValue and SetValue, while the polling interval is kept in a private int
 * field. Unlike SwapFundQryResponse, AssetProp here goes through the base class rather than a
 * field.
 */
namespace Bribebex.TradeApi
{
    public class SwapLoginResponse : Bribebex.WPF.Core.BindableBase, IResponse
    {
        /// <summary>
        /// Backing store for PollingInterval; it is 0 until assigned, and this class sets no unit
        /// or lower bound, so a zero or negative interval is not rejected here.
        /// </summary>
        private int pollingInterval;
        public string FundAccount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<string>(() => FundAccount);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<string>(() => FundAccount, value, (System.Action)(null));
            }
        }
        /// <summary>
        /// Same property name as SwapHeartBeatResponse.UserToken, but in a separate object; nothing
        /// here copies the token between the two.
        /// </summary>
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
        public string ClientId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<string>(() => ClientId);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<string>(() => ClientId, value, (System.Action)(null));
            }
        }
        public char AssetProp
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<char>(() => AssetProp);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<char>(() => AssetProp, value, (System.Action)(null));
            }
        }
        public int PollingInterval
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return pollingInterval;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Direct field write; unlike the other four properties here, it does not call
                // SetValue.
                pollingInterval = value;
            }
        }
    }
}
