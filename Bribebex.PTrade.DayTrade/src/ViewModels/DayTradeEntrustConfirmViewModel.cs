/*
 * Entrust confirmation dialog whose EntrustType comes from configuration: credit buy or sell types
 * when day-trade credit is enabled, otherwise '0'.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.DayTrade.ViewModels
{
    /// <summary>
    /// 委托确认插件
    /// </summary>
    public class DayTradeEntrustConfirmViewModel : EntrustConfirmPlugin
    {
        /// <summary>
        /// 委托类型
        /// </summary>
        public char EntrustType
        {
            get
            {
                if (ConfigBindableData.DayTradeEnbaleCredit)
                {
                    // Only '1' counts as buy; every other EntrustBS value takes the credit sell
                    // type.
                    if (EntrustBS == '1')
                    {
                        return (char)ConfigBindableData.DayTradeCreditBuyType;
                    }
                    else
                    {
                        return (char)ConfigBindableData.DayTradeCreditSellType;
                    }
                }

                return '0';
            }
        }
    }
}
