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
    public class RefEntrustConfirmViewModel : EntrustConfirmViewModel
    {
        #region Properties

        /// <summary>
        /// 期限
        /// </summary>
        public int RefTerm
        {
            get { return GetValue(() => RefTerm); }
            set { SetValue(() => RefTerm, value); }
        }

        /// <summary>
        /// 业务代码
        /// </summary>
        public string RefbusiCode
        {
            // The panel sets this to its selected business code, so the dialog shows the same code
            // that will be sent.
            get { return GetValue(() => RefbusiCode); }
            set { SetValue(() => RefbusiCode, value); }
        }

        /// <summary>
        /// 融券前基准利率
        /// </summary>
        public double RefbaseRate
        {
            // This is non-nullable, so the panel passes 0 when no rate was entered.
            get { return GetValue(() => RefbaseRate); }
            set { SetValue(() => RefbaseRate, value); }
        }

        /// <summary>
        /// 担保证券卖出对象
        /// </summary>
        public RefSellAssureStockInfo SelectedRefStock
        {
            // RefStkLendEntrustViewModel does not set this when it opens the dialog.
            get { return GetValue(() => SelectedRefStock); }
            set { SetValue(() => SelectedRefStock, value); }
        }

        #endregion        
    }
}
