/*
 * Shows algorithmic T0 scheme entrust rows held by a shared AlgoBarService and lets the user
 * withdraw them. OnOpened binds Service to AlgoBarServiceHelper.Instance and follows later
 * ServiceSwitch events until OnClosed unsubscribes. The filter and select-all setters act on
 * Service.SchemeEntrustInfos. Both withdraw commands build an AlgoEntrustWithdrawRequest from row
 * identifiers and send it through SecuUser.Api. Only the batch path refreshes the list after it
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.WPF.Core;
using
    Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// MEF exports this under the named contract as an IPlugin; NonShared gives every import its
    /// own instance.
    /// </summary>
    [Export("AlgoT0QuerySchemeEntrustViewModel", typeof(Bribebex.PBOXFAST.Infrastructure.IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AlgoT0QuerySchemeEntrustViewModel : QueryPlugin
    {
        /// <summary>
        /// The subscription to the static ServiceSwitch event holds a reference to this instance
        /// until OnClosed removes it.
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
            this.Service = AlgoBarServiceHelper.Instance;
            isWithdrawIdle = true;
            AlgoBarServiceHelper.ServiceSwitch += AlgoBarServiceHelper_ServiceSwitch;
        }

        /// <summary>
        /// Rebinds Service to whatever instance the helper now holds, so the rows shown follow the
        /// switch.
        /// </summary>
        void AlgoBarServiceHelper_ServiceSwitch()
        {
            this.Service = AlgoBarServiceHelper.Instance;
        }

        public override void OnClosed()
        {
            base.OnClosed();
            AlgoBarServiceHelper.ServiceSwitch -= AlgoBarServiceHelper_ServiceSwitch;
        }


        public AlgoBarService Service
        {
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
        }

        /// <summary>
        /// Set true on open, false while a batch withdraw is in progress.
        /// </summary>
        public bool isWithdrawIdle
        {
            get { return GetValue(() => isWithdrawIdle); }
            set { SetValue(() => isWithdrawIdle, value); }
        }

        /// <summary>
        /// 是否全选
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set
            {
                // The callback only changes rows whose CanCancel is true. With three rows of which
                // two are cancellable, selecting all checks those two and leaves the third as it
                // was.
                bool temp = value;
                SetValue(() => IsSelectedAll, value, () =>
                {
                    foreach (var schemeEntrustInfo in Service.SchemeEntrustInfos)
                    {
                        if (schemeEntrustInfo.CanCancel)
                        {
                            schemeEntrustInfo.IsChecked = temp;
                        }
                    }
                });
            }
        }

        public bool OnlyShowCanCancel
        {
            get { return GetValue(() => OnlyShowCanCancel); }
            set
            {
                // Sets Filter, refreshes, then replaces the collection with the rows that pass.
                // Turning the option off uses a pass-all filter, so the refreshed list is kept
                // whole.
                SetValue(() => OnlyShowCanCancel, value, async () =>
                {
                    if (OnlyShowCanCancel)
                        Filter = o => ((QueryAlgoEntrustResponse)o).CanCancel;
                    else
                        Filter = o => true;
                    await OnRefresh();
                    // Filtering runs on the data just reloaded by the refresh, not on the list
                    // that was shown before.
                    var temp = Service.SchemeEntrustInfos.ToList().FindAll((obj) => Filter(obj));
                    Service.SchemeEntrustInfos = new System.Collections.ObjectModel.ObservableCollection<QueryAlgoEntrustResponse>(temp);
                });
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        protected async override Task Refresh()
        {
            // Errors from the service are shown in a message box and are not thrown to the caller.
            var reply = await this.Service.RefreshSchemeEntrustInfos();
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, StockResources.TORREBEX_WPF_Trader_ID_15);
            }
        }
        /// <summary>
        /// 撤销 
        /// </summary>
        public ICommand WithdrawCommand
        {
            // The getter builds a new DelegateCommand each time it is read.
            get { return new DelegateCommand(async () => {

                List<QueryAlgoEntrustResponse> selecteds = new List<QueryAlgoEntrustResponse>();
                // Takes a snapshot of the checked rows under _syncRoot. Later work uses this list,
                // not the live collection.
                lock (_syncRoot)
                {
                    selecteds = Service.SchemeEntrustInfos.Where(i => i.IsChecked).ToList();
                }
                // With no checked rows the user sees an error and nothing is sent or confirmed.
                if (selecteds.Count <= 0)
                {
                    MessageBox.Error(StockResources.TORREBEX_RPC_ID_84, StockResources.TORREBEX_WPF_Trader_ID_15);
                    return;
                 }
                // Any answer other than OK cancels the withdraw.
                if (MessageBox.Confirm(StockResources.TORREBEX_WPF_Trader_ID_34, StockResources.TORREBEX_WPF_Trader_ID_7) != MessageBoxResult.OK)
                    return;

                // isWithdrawIdle stays false from here until the reply has been handled. The
                // reset at the end runs even when the awaited calls below throw.
                isWithdrawIdle = false;
                try
                {
                List<AlgoEntrustWithdrawInfo> temp = new List<AlgoEntrustWithdrawInfo>();

                // All selected rows go into one request, each carrying its four identifiers.
                foreach (var item in selecteds)
                {
                    AlgoEntrustWithdrawInfo info =  new AlgoEntrustWithdrawInfo()
                    {
                        AlgoOrdid = item.AlgoOrdid,
                        SchemeId = item.SchemeId,
                        SchemeInsSerialNo = item.SchemeInsSerialNo,
                        OriginAlgoOrdid=item.OriginAlgoOrdid
                    };
                    temp.Add(info);
                }

                AlgoEntrustWithdrawRequest request = new AlgoEntrustWithdrawRequest(SecuUser)
                {
                    AlgoEntrustWithdrawInfos = temp
                };
                var reply = await SecuUser.Api.AlgoEntrustWithdraw(request);
                string msg = string.Empty;
                // On success the list is reloaded. On failure the reply's ErrorInfo is shown and
                // the list is left as it is.
                if (!reply.HasError)
                {
                    await OnRefresh();
                    if (!string.IsNullOrEmpty(msg))
                        MessageBox.Error(msg, StockResources.TORREBEX_WPF_Trader_ID_15);
                }
                else
                    MessageBox.Error(reply.ErrorInfo + StockResources.TORREBEX_WPF_Trader_ID_27 + msg, StockResources.TORREBEX_WPF_Trader_ID_15);
                }
                finally
                {
                    isWithdrawIdle = true;
                }
            }); }
        }

        /// <summary>
        /// Withdraws the single row passed as the command parameter. It does not touch
        /// isWithdrawIdle and does not refresh after success.
        /// </summary>
        public AsyncCommand<QueryAlgoEntrustResponse> WithdrawEntrustCommand
        {
            get
            {
                return new AsyncCommand<QueryAlgoEntrustResponse>(async (info) =>
                {

                    // A null row or one that cannot be cancelled returns silently, before any
                    // confirmation is asked.
                    if (null == info) return;
                    if (!info.CanCancel) return;
                    if (MessageBox.Confirm(StockResources.TORREBEX_WPF_Trader_ID_34, StockResources.TORREBEX_WPF_Trader_ID_7) !=
                        MessageBoxResult.OK)
                        return;
                    List<AlgoEntrustWithdrawInfo> temp = new List<AlgoEntrustWithdrawInfo>();

                    AlgoEntrustWithdrawInfo obj = new AlgoEntrustWithdrawInfo()
                    {
                        AlgoOrdid = info.AlgoOrdid,
                        SchemeId = info.SchemeId,
                        SchemeInsSerialNo = info.SchemeInsSerialNo,
                        OriginAlgoOrdid = info.OriginAlgoOrdid
                    };
                    temp.Add(obj);
                    AlgoEntrustWithdrawRequest request = new AlgoEntrustWithdrawRequest(SecuUser)
                    {
                        AlgoEntrustWithdrawInfos = temp
                    };
                    var reply = await SecuUser.Api.AlgoEntrustWithdraw(request);
                    string msg = string.Empty;
                    if(reply.HasError)
                        MessageBox.Error(reply.ErrorInfo + StockResources.TORREBEX_WPF_Trader_ID_27 + msg, StockResources.TORREBEX_WPF_Trader_ID_15);
                });
            }
        }

        /// <summary>
        /// Created in the constructor; used to lock while the checked rows are read in
        /// WithdrawCommand.
        /// </summary>
        private readonly object _syncRoot;

        public AlgoT0QuerySchemeEntrustViewModel()
        {
            _syncRoot = new object();
        }
    }
}
