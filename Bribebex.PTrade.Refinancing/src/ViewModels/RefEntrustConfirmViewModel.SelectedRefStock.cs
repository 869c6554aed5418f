/*
 * Adds a SelectedRefStock property to the partial RefEntrustConfirmViewModel; it holds a
 * RefSellAssureStockInfo and stores and reads its value through SetValue and GetValue keyed by a
 * property expression, in the same way as the lending panel's properties.
 */
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Refinancing.ViewModels
{
    /// <summary>
    /// 确认保存界面，在融资融券交易界面中弹出融资融券交易确认界面
    /// </summary>
    [Export("RefEntrustConfirmViewModel", typeof (IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RefEntrustConfirmViewModel
    {
        #region Properties

        /// <summary>
        /// 担保证券卖出对象
        /// </summary>
        public RefSellAssureStockInfo SelectedRefStock
        {
            get { return GetValue(() => SelectedRefStock); }
            set { SetValue(() => SelectedRefStock, value); }
        }

        #endregion        
    }
}
