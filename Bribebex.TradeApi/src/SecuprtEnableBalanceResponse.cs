/*
 * Holds one EnableBalance figure with its MoneyType string, both kept in the inherited
 * GetValue/SetValue store and exposed as an IResponse for response handling.
 */
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public class SecuprtEnableBalanceResponse : BindableBase, IResponse
    {
        public string MoneyType
        {
            get { return GetValue(() => MoneyType); }
            set { SetValue(() => MoneyType, value); }
        }

        public double EnableBalance
        {
            get { return GetValue(() => EnableBalance); }
            set { SetValue(() => EnableBalance, value); }
        }
    }
}
