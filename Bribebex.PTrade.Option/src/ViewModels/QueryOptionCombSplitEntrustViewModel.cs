/*
 * View model that lists option combination holdings. When opened it subscribes to init-data and
 * timing-update messages on the UI thread, then runs a refresh. A refresh queries positions first
 * and then combination holdings, and puts the holdings into OptionCombPositionInfos for binding.
 * Double-clicking a position row or a holding row publishes an OptionCombMessage with CombBS '2'
 * and this view's GroupId. Each holdings query replaces the whole collection, so readers should
 * not keep a reference to an older one.
 */
namespace Bribebex.PTrade.Option.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;
    using DevExpress.Xpf.Grid;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Core;

    /// <summary>
    /// 期权组合查询界面 ViewModel
    /// </summary>
    [Export("QueryOptionCombSplitEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [NeedUser(UserType = UserType.Option)]
    public class QueryOptionCombSplitEntrustViewModel : QueryPlugin
    {

        /// <summary>
        /// 期权组合持仓信息列表
        /// </summary>
        public ObservableCollection<OptionQryCombHoldResponse> OptionCombPositionInfos
        {
            get
            {
                return GetValue(() => OptionCombPositionInfos);
            }
            set
            {
                SetValue(() => OptionCombPositionInfos, value);
            }
        }

        /// <summary>
        /// 期权当前组合持仓信息
        /// </summary>
        public OptionQryCombHoldResponse OptionCombPositionInfo
        {
            get
            {
                return GetValue(() => OptionCombPositionInfo);
            }
            set
            {
                SetValue(() => OptionCombPositionInfo, value);
            }
        }

        /// <summary>
        /// 打开时订阅事件并刷新
        /// </summary>
        public override async void OnOpened()
        {
            // Subscribing comes before the first refresh, so an init-data or timer message that
            // arrives while that refresh is still running is also handled.
            this.SubscribeEvent();
            // Because the method is async void, the caller carries on as soon as the first await
            // is reached, before any query has finished.
            await this.OnRefresh();
        }

        /// <summary>
        /// 查询持仓及组合信息
        /// </summary>
        /// <returns></returns>
        protected override async Task Refresh()
        {
            // The position query runs first. It reports its own error and returns normally, so the
            // holdings query below still runs even when positions fail.
            await this.QueryPositionListAsync();

            await QueryOptionCombHoldInfoAsync();  //查询期权组合持仓
        }

        /// <summary>
        /// 订阅事件
        /// </summary>
        private void SubscribeEvent()
        {
            // Both handlers are sent to the UI thread because they replace the collection bound to
            // the grid.
            EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(this.InitDataMessageHandler, null, ThreadOption.UIThread);
            EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Subscribe(this.TimingUpdateMessageHandler, null, ThreadOption.UIThread);
        }

        /// <summary>
        /// 期权持仓双击事件
        /// </summary>
        public DelegateCommand<OptionQryPositionResponse> PositionDoubleClickCommand
        {
            get
            {
                // Each read of the property builds a new command instance.
                return new DelegateCommand<OptionQryPositionResponse>(x =>
                {
                    if (x != null)
                    {
                        // Only a row with OptionType 'C' and HoldType '2' publishes. Any other
                        // row, and a null row, is ignored. The message carries the fixed code
                        // "7002".
                        if (x.OptionType == 'C' && x.HoldType == '2')
                        {
                            var msg = new OptionCombMessage { CombBS = '2', OptionCombCode = "7002", OptionPositionInfo = x, GroupId = this.GroupId };
                            this.EventAggregator.GetEvent<PubSubEvent<OptionCombMessage>>().Publish(msg);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 组合持仓双击事件
        /// </summary>
        public DelegateCommand<OptionQryCombHoldResponse> CombPositionDoubleClickCommand
        {
            get
            {
                return new DelegateCommand<OptionQryCombHoldResponse>(x =>
                {
                    if (x != null)
                    {
                        // Unlike the position command, every non-null row publishes here, and the
                        // row's own OptCombCode is used as the combination code.
                        var msg = new OptionCombMessage { CombBS = '2', OptionCombCode = x.OptCombCode, OptionCombPositionInfo = x, GroupId = this.GroupId };
                        this.EventAggregator.GetEvent<PubSubEvent<OptionCombMessage>>().Publish(msg);
                    }
                });
            }
        }

        /// <summary>
        /// 查询持仓列表
        /// </summary>
        private async Task QueryPositionListAsync()
        {
            // The reply is used only for its error check. No position data is stored by this
            // class.
            var rely = await OptionUser.TradeData.QueryPositions();
            if (rely.HasError)
            {
                MessageBox.Error(rely.ErrorInfo, "查询失败");
                return;
            }
        }


        /// <summary>
        /// 查询期权组合持仓
        /// </summary>
        private async Task QueryOptionCombHoldInfoAsync()
        {
            // The list is set to an empty collection before the await. If the query fails, the
            // grid then shows nothing rather than stale holdings.
            this.OptionCombPositionInfos = new ObservableCollection<OptionQryCombHoldResponse>();
            var result = await this.QueryOpitonCombHoldAsync();
            if (result.HasError)
            {
                MessageBox.Error(result.ErrorInfo, "查询失败");
                return;
            }
            // A new collection is built from the reply and replaces the old one, instead of items
            // being added to the existing collection.
            this.OptionCombPositionInfos = new ObservableCollection<OptionQryCombHoldResponse>(result.Result);
        }

        private async Task<Reply<OptionQryCombHoldResponse>> QueryOpitonCombHoldAsync()
        {
            // The request is built from the current OptionUser each time, so it reflects the user
            // at query time.
            var req = new OptionQryCombHoldRequest(OptionUser);
            return await this.OptionUser.Api.QueryOpitonCombHold(req);
        }

        /// <summary>
        /// 期权合约初始化信息消息处理器
        /// </summary>
        /// <param name="msg"></param>
        private async void InitDataMessageHandler(InitDataMessage msg)
        {
            // Init data triggers a full refresh, covering both positions and combination holdings.
            await OnRefresh();
        }

        /// <summary>
        /// 定时刷新组合持仓
        /// </summary>
        /// <param name="msg"></param>
        private async void TimingUpdateMessageHandler(TimingUpdateMessage msg)
        {
            // The timer re-queries combination holdings only. Positions are refreshed only on open
            // or on init data.
            await QueryOptionCombHoldInfoAsync();
        }
    }
}
