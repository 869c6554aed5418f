/*
 * Lists the account's entrust records that carry entrust property "888" and lets the user withdraw
 * one of them. Opening the plugin runs an initial refresh and then subscribes to timing and
 * init-data messages. Each of these paths calls QueryEntrusts, which replaces EntrustInfos under a
 * lock, sorted by entrust number and optionally filtered to cancellable rows. Withdraw checks
 * cancellability and the confirmation setting, then routes the request by entrust property to one
 * of two APIs and reports the result by sound and message box.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// Exported to MEF as an IPlugin under this contract name; NonShared gives each import its own
    /// instance.
    /// </summary>
    [Export("QueryREITsEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryREITsEntrustViewModel : QueryPlugin, IQueryEntrustPlugin
    {
        /// <summary>
        /// Guards replacement of EntrustInfos, since QueryEntrusts runs both from refresh and from
        /// background-thread message handlers.
        /// </summary>
        private readonly object lockObj = new object();
        #region --委托查询界面当前查询到的委托记录--
        public ObservableCollection<EntrustQryResponse> EntrustInfos
        {
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }
        #endregion

        #region --当前选择的列表中的一条记录--
        public EntrustQryResponse EntrustInfo
        {
            get { return GetValue(() => EntrustInfo); }
            set { SetValue(() => EntrustInfo, value); }
        }
        #endregion

        #region --是否只是可撤单--
        /// <summary>
        /// 是否只是可撤单
        /// </summary>
        public bool OnlyShowCanCancel
        {
            get { return GetValue(() => OnlyShowCanCancel); }
            set
            {
                // Changing the filter passes a callback that re-runs the query, so the list
                // follows the checkbox.
                SetValue(() => OnlyShowCanCancel, value, async () => await OnRefresh());
            }
        }
        #endregion

        #region --构造函数--
        /// <summary>
        /// 构造函数
        /// </summary>
        public QueryREITsEntrustViewModel()
            : base()
        {
            // Gives the list a collection before the first query replaces it.
            EntrustInfos = new ObservableCollection<EntrustQryResponse>();
        }
        #endregion

        #region --插件打开时加载数据的处理--
        /// <summary>
        /// 插件打开时加载数据的处理
        /// </summary>
        public override async void OnOpened()
        {
            // The initial load finishes before the subscriptions start, so timed refreshes only
            // begin after it.
            await OnRefresh();
            SubscribeTimerRefresh();
        }

        #endregion

        #region   事件处理

        /// <summary>
        /// 刷新事件
        /// </summary>
        protected override async Task Refresh()
        {
            await QueryEntrusts();
        }

        /// <summary>
        /// 撤销命令
        /// </summary>
        public AsyncCommand<EntrustQryResponse> WithdrawCommand
        {
            // Each read builds a new command instance around Withdraw.
            get { return new AsyncCommand<EntrustQryResponse>(Withdraw); }
        }

        private async Task Withdraw(EntrustQryResponse entrustInfo)
        {
            if (entrustInfo == null)
                return;

            // Non-cancellable rows are rejected before any confirmation prompt or request.
            if (!entrustInfo.CanCancel)
            {
                MessageBox.Info(string.Format("委托单号为：{0}的委托不允许撤单！", GetEntrustNoView(entrustInfo.EntrustNo)), "撤单提示");
                return;
            }

            // The prompt appears only when the ConfirmBackOut setting is true; any answer other
            // than Yes abandons the withdrawal.
            if (SettingService.Read<bool>("ConfirmBackOut") && MessageBox.Confirm("确认要撤单请选择确认；如果要修改撤单提示请到[设置中心-系统配置-业务设置]或者使用快捷键【ALT+O】进行操作\r\n委托单号：" + GetEntrustNoView(entrustInfo.EntrustNo), "撤单确认") != MessageBoxResult.Yes)
                return;

            Reply rp = new Reply();
            // Rows with property "888", the same value the query requests, go through
            // SecuUser.Api; every other value goes through SecuApiService.
            if (entrustInfo.EntrustProp == "888")
            {
                rp = await SecuprtWithdraw(entrustInfo);
            }
            else
            {
                rp = await CommonWithdraw(entrustInfo);                            
            }

            // The list is not re-queried here; it changes on the next refresh or timing message.
            if (rp.HasError)
            {
                SettingService.LoadEntrustFailSound(true);
                MessageBox.Error(rp.ErrorInfo, "撤单失败");
                return;
            }
            else
            {
                SettingService.LoadEntrustSuccessSound(true);
                if (SettingService.Read<bool>("EntrustSuccessNotice"))
                    MessageBox.Success("感谢您使用星衡集成交易客户端", "撤单成功");
            }
        }

        #endregion

        #region  功能函数

        /// <summary>
        /// 查询委托列表
        /// </summary>
        private async Task QueryEntrusts()
        {
            // Awaits the trade data's entrust update before running the company-specific query.
            await SecuUser.TradeData.QueryEntrustInfo();
            // Passes the current Filter plus a request limited to entrust property "888".
            var rpsenc = await CompanyService.Instance.GetCompany(SecuUser).QuerySecuSecuprtCombEntrust(Filter, new SecuprtEntrustQryRequest(SecuUser) { EnEntrustProp = "888" });

            lock (lockObj)
            {
                // Builds a new collection instead of mutating the old one, so the bound property
                // is reassigned in one step.
                if (OnlyShowCanCancel)
                    EntrustInfos = new ObservableCollection<EntrustQryResponse>(rpsenc.Where(s => s.CanCancel).OrderByDescending(s => s.EntrustNo, new IntComparer()));
                else
                    EntrustInfos = new ObservableCollection<EntrustQryResponse>(rpsenc.OrderByDescending(s => s.EntrustNo, new IntComparer()));
            }
        }


        #endregion

                #region 平台接口

        /// <summary>
        /// 撤单
        /// </summary>
        private async Task<Reply> CommonWithdraw(EntrustQryResponse entrustInfo)
        {
            var request = new WithdrawRequest(SecuUser)
            {
                EntrustNo = entrustInfo.EntrustNo,
                EntrustProp = entrustInfo.EntrustProp,
                ExchangeType = entrustInfo.ExchangeType
            };

            var rp = await SecuUser.SecuApiService.Withdraw(request);
            return rp;
        }

        /// <summary>
        /// 撤单
        /// </summary>
        private async Task<Reply> SecuprtWithdraw(EntrustQryResponse entrustInfo)
        {
            // Copies the same three fields as CommonWithdraw, but into the request type used by
            // the "888" path.
            var request = new Bribebex.TradeApi.SecuprtWithdrawRequest(SecuUser)
            {
                EntrustNo = entrustInfo.EntrustNo,
                EntrustProp = entrustInfo.EntrustProp,
                ExchangeType = entrustInfo.ExchangeType
            };

            var rp = await SecuUser.Api.SecuprtWithdraw(request);
            return rp;
        }
        #endregion


        #region --全局行情定时刷新数据的操作--

        /// <summary>
        /// 订阅定时刷新
        /// </summary>
        private void SubscribeTimerRefresh()
        {
            //订阅刷新消息
            EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>()
                .Subscribe(async a => await QueryEntrusts(), s => s.FundAccount == SecuUser.FundAccount, ThreadOption.BackgroundThread);

            //初始化数据
            SubscribeMessage<InitDataMessage>(async a => await QueryEntrusts(), null, ThreadOption.BackgroundThread);
        }

        #endregion
    }
}
