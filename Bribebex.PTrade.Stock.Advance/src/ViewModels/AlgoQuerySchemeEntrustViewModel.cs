/*
 * A query panel that lists algorithmic scheme entrusts held by a per-group AlgoBarService and lets
 * the user cancel them, either all checked rows in one batch or a single row. OnOpened binds the
 * service and decides column visibility, so it must run before any refresh, selection or cancel
 * touches Service. Refresh reloads the entrust list through the service and reports errors. The
 * show-only-cancellable toggle refreshes and then replaces the service's collection with a
 * filtered copy. Both cancel paths turn each entrust into an AlgoEntrustWithdrawInfo, send one
 * AlgoEntrustWithdrawRequest through SecuUser.Api and refresh only when the reply has no error.
 */
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Bribebex.TradeApi;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using Bribebex.Core;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// NonShared makes MEF build a new instance for each import, so every opened panel keeps its
    /// own selection, filter and service binding.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("AlgoQuerySchemeEntrustViewModel", typeof(IPlugin))]
    public class AlgoQuerySchemeEntrustViewModel : QueryPlugin
    {
        /// <summary>
        /// Guards only the snapshot of checked rows taken in OnWithdraw.
        /// </summary>
        private readonly object padlock = new object();

        public AlgoQuerySchemeEntrustViewModel()
        {
            // The cancel control starts hidden unless the ALGO_CANCEL_ENABLE item casts to true,
            // with false given to CastTo as the fallback.
            IsHideEntrustWithdraw = !Bribebex.Core.ObjectHelper.CastTo<bool>(Global.SystemConfig.GetItem("ALGO_CANCEL_ENABLE").Value, false);
        }


        public override void OnOpened()
        {
            base.OnOpened();
            this.isWithdrawIdle = true;
            // The service is looked up by GroupId, so panels in the same group work on the same
            // entrust collection.
            this.Service = AlgoBarService.GetAlgoBarServiceInstance(GroupId);
            // In H5 mode the extra column is shown and the cancel control is forced visible
            // whatever the config says: config false with IsH5Mode true still ends with
            // IsHideEntrustWithdraw false.
            this.IsHideColumn = !this.Service.IsH5Mode;
            if (!this.IsHideColumn)
            {
                this.IsHideEntrustWithdraw = false;
            }
        }

        public bool IsHideColumn
        {
            get { return GetValue(() => IsHideColumn); }
            set { SetValue(() => IsHideColumn, value); }
        }

        public AlgoBarService Service
        {
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
        }

        /// <summary>
        /// False from the batch-cancel confirmation until its reply has been handled.
        /// </summary>
        public bool isWithdrawIdle
        {
            get { return GetValue(() => isWithdrawIdle); }
            set { SetValue(() => isWithdrawIdle, value); }
        }

        public bool IsHideEntrustWithdraw
        {
            get { return GetValue(() => IsHideEntrustWithdraw); }
            set { SetValue(() => IsHideEntrustWithdraw, value); }
        }

        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set 
            {
                // The callback copies the new value only to rows whose CanCancel is true, so a
                // non-cancellable row never ends up in a batch.
                SetValue(() => IsSelectedAll, value, () =>
                {
                    foreach (var info in Service.SchemeEntrustInfos)
                    {
                        if (info.CanCancel)
                        {
                            info.IsChecked = value;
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
                // The filter is set first and the refresh awaited before it is applied, so the
                // filtered copy is built from the refreshed list.
                SetValue(() => OnlyShowCanCancel, value, async () => 
                {
                    if (OnlyShowCanCancel)
                    {
                        this.Filter = delegate(object o)
                        {
                            return ((QueryAlgoEntrustResponse)o).CanCancel;
                        };
                    }
                    else
                    {
                        this.Filter = delegate(object o)
                        {
                            return true;
                        };
                    }
                    await this.OnRefresh();
                    List<QueryAlgoEntrustResponse> list = this.Service.SchemeEntrustInfos.ToList().FindAll(this.Filter);
                    // The filtered rows go into a new collection, so views bound to
                    // Service.SchemeEntrustInfos receive a new instance, not an edited one.
                    this.Service.SchemeEntrustInfos = new ObservableCollection<QueryAlgoEntrustResponse>(list);
                }); 
            }
        }

        protected override async Task Refresh()
        {
            Reply reply = await this.Service.RefreshSchemeEntrustInfos();
            if (reply.HasError)
            {
                // On an error reply the panel shows the error and leaves the current list as it
                // is.
                MessageBox.Error(reply.ErrorInfo, "错误");
            }
        }

        public System.Windows.Input.ICommand WithdrawCommand
        {
            // Each read builds a new command object.
            get { return new DelegateCommand(OnWithdraw); }
        }

        public AsyncCommand<QueryAlgoEntrustResponse> WithdrawEntrustCommand
        {
            get { return new AsyncCommand<QueryAlgoEntrustResponse>(WithdrawEntroust); }
        }

        private async void OnWithdraw()
        {
            List<QueryAlgoEntrustResponse> schemeEntrustInfos = new List<QueryAlgoEntrustResponse>();
            lock (padlock)
            {
                // Copying the checked rows into a separate list under the lock keeps later changes
                // to the collection out of this batch.
                schemeEntrustInfos = Service.SchemeEntrustInfos.Where(i => i.IsChecked).ToList();
            }

            // An empty selection shows an error and returns before any confirmation or request.
            if (schemeEntrustInfos.Count <= 0)
            {
                MessageBox.Error("请先选择算法单进行撤单！", "错误");
                return;
            }

            if (MessageBoxResult.OK != MessageBox.Confirm("确定处理选中的算法单?", "提示"))
            {
                return;
            }

            this.isWithdrawIdle = false;

            List<AlgoEntrustWithdrawInfo> withdrawInfos = new List<AlgoEntrustWithdrawInfo>();
            // One withdraw entry per checked row, each carrying the four identifiers: three
            // checked rows make one request with three entries.
            foreach (QueryAlgoEntrustResponse info in schemeEntrustInfos)
            {
                AlgoEntrustWithdrawInfo withdrawInfo = new AlgoEntrustWithdrawInfo()
                {
                    AlgoOrdid = info.AlgoOrdid,
                    SchemeId = info.SchemeId,
                    SchemeInsSerialNo = info.SchemeInsSerialNo,
                    OriginAlgoOrdid = info.OriginAlgoOrdid
                };

                withdrawInfos.Add(withdrawInfo);
            }

            Bribebex.TradeApi.AlgoEntrustWithdrawRequest request = new Bribebex.TradeApi.AlgoEntrustWithdrawRequest(SecuUser)
            {
                AlgoEntrustWithdrawInfos = withdrawInfos
            };

            // All selected entrusts are cancelled through a single API call.
            Reply<Bribebex.TradeApi.AlgoEntrustWithdrawResponse> reply = await SecuUser.Api.AlgoEntrustWithdraw(request);
            string msg = string.Empty;
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo + "\n\n" + msg, "错误");
            }
            else
            {
                // The list is refreshed only after a successful reply, so it shows the new states.
                await this.OnRefresh();
                if (!string.IsNullOrEmpty(msg))
                {
                    MessageBox.Error(msg, "错误");
                }
            }

            this.isWithdrawIdle = true;
        }

        private async Task WithdrawEntroust(QueryAlgoEntrustResponse info)
        {
            // A null argument or a row that cannot be cancelled is ignored without any prompt.
            if ((info != null) && info.CanCancel)
            {
                if (MessageBoxResult.OK != MessageBox.Confirm("确定处理选中的算法单?", "提示"))
                {
                    return;
                }

                List<AlgoEntrustWithdrawInfo> withdrawInfos = new List<AlgoEntrustWithdrawInfo>();

                AlgoEntrustWithdrawInfo withdrawInfo = new AlgoEntrustWithdrawInfo()
                {
                    AlgoOrdid = info.AlgoOrdid,
                    SchemeId = info.SchemeId,
                    SchemeInsSerialNo = info.SchemeInsSerialNo,
                    OriginAlgoOrdid = info.OriginAlgoOrdid
                };

                withdrawInfos.Add(withdrawInfo);


                // Same request shape as the batch path, holding a single entry.
                Bribebex.TradeApi.AlgoEntrustWithdrawRequest request = new Bribebex.TradeApi.AlgoEntrustWithdrawRequest(SecuUser)
                {
                    AlgoEntrustWithdrawInfos = withdrawInfos
                };

                Reply<Bribebex.TradeApi.AlgoEntrustWithdrawResponse> reply = await SecuUser.Api.AlgoEntrustWithdraw(request);
                string msg = string.Empty;
                // As in the batch path, the list is refreshed only when the cancel succeeds.
                if (reply.HasError)
                {
                    MessageBox.Error(reply.ErrorInfo + "\n\n" + msg, "错误");
                }
                else
                {
                    await this.OnRefresh();
                }
            }
        }
    }
}
