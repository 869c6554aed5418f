/*
 * Shows the refinancing contracts returned by the trade API and lets the user apply for an
 * extension on the one selected. Refresh queries the contracts and swaps in a whole new
 * collection. OnApply asks for confirmation, sends the selected contract's id, and reloads the
 * list on success. OnOpened subscribes to group-filtered refresh messages and then loads once. API
 * errors appear in message boxes, and the current list stays as it was.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using System.Linq.Expressions;

namespace Bribebex.PTrade.Refinancing.ViewModels
{
    /// <summary>
    /// Because of NonShared, each import under either export name gets its own instance with its
    /// own list and selection.
    /// </summary>
    [Export("QueryRefApplyCompactViewModel", typeof(IPlugin))]
    // The refinancing apply screen's contract tab (RefApplySloViewModel.InitialPanels): the contracts, whose extension this applies for.
    [Export("RefQueryPreExpireViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryRefApplyCompactViewModel : QueryPlugin
    {
        #region 属性
        /// <summary>
        /// Bound list of contracts; each Refresh replaces it with a new collection rather than
        /// editing it in place.
        /// </summary>
        public ObservableCollection<RefApplyCompactQryResponse> CompactInfos { get { return GetValue<ObservableCollection<RefApplyCompactQryResponse>>(() => CompactInfos); } set { SetValue(() => CompactInfos, value); } }

        /// <summary>
        /// The selected contract, which OnApply reads; while it is null, applying does nothing.
        /// </summary>
        public RefApplyCompactQryResponse CompactInfo { get { return GetValue<RefApplyCompactQryResponse>(() => CompactInfo); } set { SetValue(() => CompactInfo, value); } }
        #endregion
        public QueryRefApplyCompactViewModel()
        {
            CompactInfos = new ObservableCollection<RefApplyCompactQryResponse>();

        }

        /// <summary>
        /// 申请
        /// </summary>
        public ICommand ApplyCommand
        {
            get
            {
                // A new command wrapping OnApply is built on every read of this property.
                return new DelegateCommand(OnApply);
            }
        }
        /// <summary>
        /// 申请
        /// </summary>
        public async void OnApply()
        {
            // With no selection the method returns without any prompt or message.
            if (CompactInfo != null)
            {
                if (MessageBoxResult.Yes == MessageBox.Confirm("是否申请展期?", "刷新"))
                {
                    // The request carries only the selected contract's CashcompactId, plus
                    // whatever the CreUser-based constructor adds.
                    var request = new RefApplyExtRequest(CreUser) { CashcompactId = CompactInfo.CashcompactId };
                    var reply = await CreUser.Api.RefApplyExt(request);
                    // On error the list is not reloaded, so it still shows the state from before
                    // the attempt.
                    if (reply.HasError)
                    {
                        MessageBox.Error(reply.ErrorInfo,"费用");
                    }
                    else
                    {
                        MessageBox.Success($"您的展期申请已提交, 申请编码:{reply.Response.RefpreapplyId} ,请等待审核.", "提示");
                        // Reloads from the server so the list reflects the contract's state after
                        // the application.
                        await Refresh();
                    }
                }
            }
        }
        /// <summary>
        /// 刷新
        /// </summary>
        /// <returns></returns>
        protected override async Task Refresh()
        {

            var reply = await CreUser.Api.QueryRefApplyCompact(new RefApplyCompactQryRequest(CreUser));
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "费用");
            }
            else
            {
                // A new collection is assigned, so bindings receive a fresh instance; CompactInfo
                // is not cleared here.
                CompactInfos = new ObservableCollection<RefApplyCompactQryResponse>(reply.Result);
            }
        }
        /// <summary>
        /// 作为主插件激活的时候，订阅刷新消息并刷新
        /// </summary>
        public override async void OnOpened()
        {
            // The subscription is set up first, then the initial load runs through the base
            // class's OnRefresh.
            SetRefreshState();


            await OnRefresh();
        }
        /// <summary>
        /// 设置刷新订阅
        /// </summary>
        private void SetRefreshState()
        {
            // Only messages whose GroupId equals this plugin's GroupId trigger a reload, and the
            // subscriber does not await the returned task.
            this.EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Subscribe(f => RefreshAsync(f), f => f.GroupId == this.GroupId);

        }
        /// <summary>
        /// 刷新处理
        /// </summary>
        /// <returns></returns>
        private async Task RefreshAsync(AHStockRefreshMessage f)
        {

            // Every matching message triggers a full reload, with no paging or partial update.
            await this.Refresh();


        }
    }
}
