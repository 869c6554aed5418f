/*
 * Loads the user's real-time bond trade records into a bindable list, tracks one selected record
 * and lets the user withdraw that record's request. Opening and each refresh query the trade API.
 * On success, the list is replaced and the first entry becomes the selection. The cancel command
 * works on the current DealInfo: it asks for a counterparty id and remark in a dialog, sends the
 * cancel, reports the result and then reloads the list.
 */
using DevExpress.Data;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// The NonShared policy gives each importer its own instance, so selection and list state are
    /// not shared between open views.
    /// </summary>
    [Export("QueryBondTradeBtjViewModel", typeof(IPlugin))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class QueryBondTradeBtjViewModel : QueryPlugin
    {
        /// <summary>
        /// 成交简报
        /// </summary>
        public ObservableCollection<BondTradeBtjrealtimeQryResponse> DealInfos
        {
            get { return GetValue(() => DealInfos); }
            set { SetValue(() => DealInfos, value); }
        }

        public BondTradeBtjrealtimeQryResponse DealInfo
        {
            get { return GetValue(() => DealInfo); }
            set { SetValue(() => DealInfo, value); }
        }

        #region Plugin

        public override async void OnOpened()
        {
            await this.OnRefresh();
        }

        #endregion

        #region Refresh

        protected override async Task Refresh()
        {
            var reply = await SecuUser.Api.BondTradeBtjrealtimeQry(new BondTradeBtjrealtimeQryRequest(SecuUser));
            if (!reply.HasError)
            {
                // The list and selection change only when the reply has no error. With an empty
                // result, DealInfo keeps its previous value.
                this.DealInfos = new ObservableCollection<BondTradeBtjrealtimeQryResponse>(reply.Result);
                if (this.DealInfos.Count > 0)
                {

                    this.DealInfo = this.DealInfos[0];
                }
            }

        }

        #endregion


        #region Command

        public ICommand CancelEntrustCommand
        {
            get
            {
                // Each read of this property builds a new command object.
                return new DelegateCommand(this.OnCancelEntrust);
            }
        }

        public async void OnCancelEntrust()
        {
            if (this.DealInfo == null) return;

            var confirm = new BondTradeBtjComfirmViewModel() { OppoBondInvestorType = this.DealInfo.OppoBondInvestorType, WindowTitle = "撤回申请" };

            var showResult = WindowManager.ShowDialog(confirm);

            // A dialog closed without confirming returns null or false, and both stop the cancel
            // here.
            if (showResult != true) return;

            var cancelRequest = new BondTradeCancelRequest(this.SecuUser)
            {
                BusinessId = this.DealInfo.BusinessId,
                CbpconferId = confirm.CbpconferId,
                Remark = confirm.Remark

            };

            var cancel = await this.SecuUser.Api.BondTradeCancelEntrust(cancelRequest);
            if (cancel.HasError)
            {
                MessageBox.Error(cancel.ErrorInfo, "撤回失败");
                return;
            }
            MessageBox.Success(string.Format("已成功撤回{0}！", this.GetEntrustNoView(cancel.Response.EntrustNo)), "撤回成功");

            // Reloads the list after a successful withdrawal.
            await this.OnRefresh();
        }


        #endregion
    }

}
