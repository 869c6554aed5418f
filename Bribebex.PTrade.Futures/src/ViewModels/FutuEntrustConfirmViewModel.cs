/*
 * Adds two futures-specific char fields, the hedge flag and the buy/sell direction, to the entrust
 * confirmation plugin, storing both through the base class's GetValue and SetValue helpers.
 */
using QUABERIX.Common.Models;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Futures.ViewModels
{
    /// <summary>
    /// 委托确认视图模型
    /// </summary>
    public class FutuEntrustConfirmViewModel : EntrustConfirmPlugin
    {
        /// <summary>
        /// 投机套保标志
        /// </summary>
        public char HedgeFlag
        {
            // The lambda tells the base store which property to use; getter and setter share it,
            // so both reach one entry.
            get { return GetValue<char>(() => HedgeFlag); }
            set { SetValue<char>(() => HedgeFlag, value); }
        }

        /// <summary>
        /// 买卖方向
        /// </summary>
        public char FuturesDirection
        {
            get { return GetValue<char>(() => FuturesDirection); }
            set { SetValue<char>(() => FuturesDirection, value); }
        }
    }
}
