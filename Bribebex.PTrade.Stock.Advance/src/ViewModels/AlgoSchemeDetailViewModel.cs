/*
 * Shows the instruction sub-entries of one algo scheme, lets the user tick and cancel them, and
 * sends a declaration password sync request. The scheme in view is held in SchemeCode.
 * Event-aggregator messages change it and raise isNeedClearInfos. A one-second timer started in
 * OnOpened polls that flag and rebuilds SchemeDetailInfos from the list cached by AlgoDataCenter.
 * A manual Refresh or a scheme-code change asks the service to re-query the server but does not
 * rebuild the list itself. GroupId 202 shows the cached rows as they are, and GroupId 201 merges
 * each report code's buy and sell rows into one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using System.Timers;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// NonShared creation gives each import its own instance, so each tab keeps its own SchemeCode,
    /// timer and message subscriptions.
    /// </summary>
    [Export("AlgoSchemeDetailViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    // The algo trade screens (AlgoTradeViewModel, AlgoTradeT0ViewModel) ask for this tab under QuerySchemeDetailViewModel.
    [Export("QuerySchemeDetailViewModel", typeof(IPlugin))]
    public class AlgoSchemeDetailViewModel : QueryPlugin
    {
        /// <summary>
        /// Guards reading and replacing SchemeDetailInfos, because the rebuild runs on a timer
        /// thread while select-all and cancel run from the UI.
        /// </summary>
        private readonly object locker = new object();

        /// <summary>
        /// 当前选中的一级目录
        /// </summary>
        private long SchemeCode = 0;

        /// <summary>
        /// 定时器, 默认1000毫秒
        /// </summary>
        private System.Timers.Timer timer;

        /// <summary>
        /// 方案信息列表是否可刷新, true: 可刷新 	false: 不可刷新
        /// </summary>
        private bool IsRefreshable = true;

        /// <summary>
        /// 定时器触发时间 - 间隔
        /// </summary>
        private int timerinterval = 1000;

        /// <summary>
        /// 是否需要刷新方案子目录信息, false:无需刷新 true: 需要刷新
        /// </summary>
        private bool isNeedClearInfos;

        public AlgoSchemeDetailViewModel()
        {
            // The config value falls back to false, so the T0 profit column stays hidden unless
            // the key is set to true.
            IsHideT0ProfitColumn = !ObjectHelper.CastTo<bool>(Global.SystemConfig.GetItem("T0_PROFIT_COLUMN_CONFIG_KEY").Value, false);
            // Subscriptions are made once per instance and OnClosed leaves them in place, so
            // SchemeCode and the rebuild flag keep following messages while the view is closed;
            // only the timer stops.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SchemeCodeChangedMessage>>().Subscribe(this.OnSchemeCodeChanged);
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SchemeSelectedChangedMessage>>().Subscribe(this.OnSchemeSelectedChangedAction);
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SchemeDetailDataChangedMessage>>().Subscribe(this.OnSchemeDetailDataChanged);
        }

        /// <summary>
        /// 页面打开
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
            // GroupId 201 turns on T0 mode here, and the same value selects buy/sell pairing in
            // the list rebuild and in cancel. IsT0Algo is only ever set to true.
            if (GroupId == 201)
            {
                IsT0Algo = true;
            }
            // Service must be assigned before the timer starts, since every rebuild, query and
            // cancel goes through it.
            Service = AlgoDataCenter.Instance;
            EnableSyncPassword = true;
            ShowSyncPassword = GroupId == 202
                               || GroupId == 201;
            // Starts empty; rows appear only after a rebuild for a SchemeCode above zero.
            SchemeDetailInfos = new ObservableCollection<QuerySchemeInsInfoResponse>();
            // Replaces any timer left from an earlier opening of this view.
            this.InitTimers();
        }

        /// <summary>
        /// 页面关闭
        /// </summary>
        public override void OnClosed()
        {
            base.OnClosed();
            // The timer stops with the view; OnOpened starts a new one.
            this.timer?.Stop();
        }

        /// <summary>
        /// T0配置，是否隐藏T0列
        /// </summary>
        public bool IsHideT0ProfitColumn
        {
            get { return GetValue<bool>(() => IsHideT0ProfitColumn); }
            set { SetValue(() => IsHideT0ProfitColumn, value); }
        }

        /// <summary>
        /// 算法交易服务
        /// </summary>
        public AlgoDataCenter Service
        {
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
        }

        /// <summary>
        /// 是否显示申报密码
        /// </summary>
        public bool ShowSyncPassword
        {
            get { return this.GetValue(() => ShowSyncPassword); }
            set { this.SetValue(() => ShowSyncPassword, value); }
        }

        /// <summary>
        /// 是否加载申报
        /// </summary>
        public bool EnableSyncPassword
        {
            get { return this.GetValue(() => EnableSyncPassword); }
            set { this.SetValue(() => EnableSyncPassword, value); }
        }

        /// <summary>
        /// 是否T0算法
        /// </summary>
        public bool IsT0Algo
        {
            get { return GetValue(() => IsT0Algo); }
            set { SetValue(() => IsT0Algo, value); }
        }

        /// <summary>
        /// 当前方案子目录信息列表
        /// </summary>
        public ObservableCollection<QuerySchemeInsInfoResponse> SchemeDetailInfos
        {
            get { return this.GetValue(() => SchemeDetailInfos); }
            set { this.SetValue(() => SchemeDetailInfos, value); }
        }

        /// <summary>
        /// 选中的方案子目录信息
        /// </summary>
        public QuerySchemeInsInfoResponse CurrSchemeInsInfo
        {
            get { return this.GetValue(() => CurrSchemeInsInfo); }
            set
            {
                // The callback runs after the new value is stored, so CurrSchemeInsInfo here is
                // the new row. Clearing the selection still publishes, with an empty report code
                // and market number. Exceptions are logged and not rethrown, so a failing
                // subscriber does not break the binding.
                this.SetValue(() => CurrSchemeInsInfo, value, () =>
                {
                    try
                    {
                        string reportcode = string.Empty;
                        string marketno = string.Empty;
                        if (CurrSchemeInsInfo != null)
                        {
                            reportcode = CurrSchemeInsInfo.ReportCode;
                            marketno = CurrSchemeInsInfo.MarketNo;
                        }
                        IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SchemeDetailSelectedChangedMessage>>()
                            .Publish(new SchemeDetailSelectedChangedMessage(SchemeCode, reportcode, marketno, this.GroupId));
                    }
                    catch (Exception Exception)
                    {
                        TORREBEX.WPF.Core.UcfContext.LogException(Exception);
                    }
                });
            }
        }

        /// <summary>
        /// 设置之前选中的方案子目录信息
        /// </summary>
        public QuerySchemeInsInfoResponse OldSchemeInsInfo
        {
            get { return this.GetValue(() => OldSchemeInsInfo); }
            set { this.SetValue(() => OldSchemeInsInfo, value); }
        }

        /// <summary>
        /// 全选
        /// </summary>
        public bool IsSelectedAll
        {
            get { return this.GetValue(() => IsSelectedAll); }
            set
            {
                // Only rows with CanCancel are touched, so rows that cannot be cancelled keep
                // their check state whether select-all is turned on or off.
                this.SetValue(() => IsSelectedAll, value, () =>
                {
                    // Uses the same lock as the cancel snapshot and the timer rebuild, so the loop
                    // never runs over a collection being swapped out.
                    lock (this.locker)
                    {
                        if (SchemeDetailInfos != null && SchemeDetailInfos.Count > 0)
                        {
                            foreach (var item in SchemeDetailInfos)
                            {
                                if (item.CanCancel)
                                {
                                    item.IsChecked = value;
                                }
                            }
                        }
                    }
                });
            }
        }




        /// <summary>
        /// 刷新委托指令子目录
        /// </summary>
        protected override async Task Refresh()
        {
            // Passing true makes this call only re-query the server when SchemeCode is above zero;
            // it does not rebuild SchemeDetailInfos itself. With SchemeCode 0 it falls through and
            // empties the list.
            await this.RefreshForSchemeItemSelectedChanged(true);
        }

        /// <summary>
        /// 申报密码同步 Command
        /// </summary>
        public ICommand SyncPasswordCommand
        {
            get
            {
                return new DelegateCommand(this.SyncPasswordAction);
            }
        }


        /// <summary>
        /// 取消 Command
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(this.CancelAction);
            }
        }

        //=====================================委托函数=====================================

        /// <summary>
        /// Action - 申报同步密码按钮操作
        /// </summary>
        private async void SyncPasswordAction()
        {
            // EnableSyncPassword both disables the button and blocks a second request while one is
            // in flight. It is set back to true after either a success or an error reply.
            if (EnableSyncPassword)
            {
                EnableSyncPassword = false;
                AlgoBusSyncPasswordRequest request = new AlgoBusSyncPasswordRequest(SecuUser);
                // SecuUser selects the API for the current account.
                Reply<AlgoBusSyncPasswordResponse> response = await Service.GetApi(SecuUser).AlgoBusSyncPassword(request);
                if (response.HasError)
                {
                    MessageBox.Error(response.ErrorInfo, StringResources.Caption_Error);
                }
                else
                {
                    MessageBox.Success(StringResources.AlgoBusSyncPasswordResponse, StringResources.Caption_Normal);
                }
                EnableSyncPassword = true;
            }
        }


        /// <summary>
        /// Action - 按方案选择变化
        /// </summary>
        /// <param name="schemecode"></param>
        private async void OnSchemeCodeChangedAction(long schemecode)
        {
            // SchemeCode is set first so the query below uses the new code. The flag makes the
            // next timer tick rebuild the list for it.
            this.SchemeCode = schemecode;
            isNeedClearInfos = true;
            await this.RefreshForSchemeItemSelectedChanged(true);
        }

        /// <summary>
        /// Action - 方案编号变化
        /// </summary>
        private void OnSchemeCodeChanged(SchemeCodeChangedMessage message)
        {
            // Reacts only when the scheme being shown is the one being replaced. For example, a
            // view showing 1001 that receives LastSchemeCode 1001 and SchemeCode 1002 switches to
            // 1002 and re-queries, while views on other schemes ignore the message.
            if (this.SchemeCode == message.LastSchemeCode)
            {
                this.OnSchemeCodeChangedAction(message.SchemeCode);
            }
        }

        /// <summary>
        /// Action - 选择的委托方案子目录列表发生变化
        /// </summary>
        private void OnSchemeSelectedChangedAction(SchemeSelectedChangedMessage message)
        {

            // Messages for other groups are ignored, so T0 and non-T0 tabs each follow their own
            // selection.
            if (this.GroupId != message.GroupId)
            {
                return;
            }
            // Selecting the same scheme again changes nothing. A new scheme raises the flag, and
            // the timer then rebuilds from the service's cached rows without a server query.
            if (this.SchemeCode != message.SchemeCode)
            {
                this.SchemeCode = message.SchemeCode;
                this.isNeedClearInfos = true;
            }
        }

        /// <summary>
        /// Action - 方案子目录数据变化
        /// </summary>
        private void OnSchemeDetailDataChanged(SchemeDetailDataChangedMessage message)
        {
            // There is no group filter here: any message for the scheme in view marks the list for
            // rebuild.
            if (message.SchemeCode == this.SchemeCode)
            {
                this.isNeedClearInfos = true;
            }
        }

        /// <summary>
        /// Action - 取消委托按钮操作
        /// </summary>
        private async void CancelAction()
        {
            List<QuerySchemeInsInfoResponse> schemedetailinfos = new List<QuerySchemeInsInfoResponse>();

            // Checked rows are copied under the lock, so a timer rebuild that replaces the
            // collection cannot change the set being cancelled.
            lock (this.locker)
            {
                if (SchemeDetailInfos != null && SchemeDetailInfos.Count > 0)
                {
                    schemedetailinfos = SchemeDetailInfos.Where(i => i.IsChecked).ToList();
                }
            }
            if (schemedetailinfos.Count <= 0)
            {
                MessageBox.Error(StringResources.VD_Cancel_Please_SelectReportCode, StringResources.Caption_Error);
                return;
            }

            if (MessageBox.Confirm(StringResources.VD_Cancel_Confirm, StringResources.Caption_Confirm) != MessageBoxResult.OK)
            {
                return;
            }
            List<string> schemeinscodes = new List<string>();
            foreach (var item in schemedetailinfos)
            {
                // A T0 row is a merged buy/sell pair carrying both instruction codes, so three
                // ticked rows send six codes. Other groups send one code per row.
                if (this.GroupId == 201)
                {
                    schemeinscodes.Add(item.BuySchemeInsCode);
                    schemeinscodes.Add(item.SellSchemeInsCode);
                }
                else
                {
                    schemeinscodes.Add(item.SchemeInsCode);
                }
            }
            Reply<SchemeDetailCancelResponse> response = new Reply<SchemeDetailCancelResponse>();
            // The request is only sent when codes exist; otherwise response stays the freshly
            // constructed Reply.
            if (schemeinscodes.Count() > 0)
            {
                SchemeDetailCancelRequest request = new SchemeDetailCancelRequest(SecuUser);
                // The op station string is built from the service's tool menu id and the account.
                request.OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser);
                request.ExchangeType = Service.ExchangeType;
                request.SchemeInsCodes = schemeinscodes;
                request.SchemeCode = this.SchemeCode;
                response = await Service.GetApi(SecuUser).SchemeDetailCancel(request);
            }
            var errorinfo = string.Empty;
            if (response.HasError)
            {
                // The server's error text gets the MultipleErrorInfo suffix. A successful cancel
                // shows no message.
                errorinfo += response.ErrorInfo + StringResources.MultipleErrorInfo;
            }
            if (!string.IsNullOrEmpty(errorinfo))
            {
                MessageBox.Error(errorinfo, StringResources.Caption_Error);
            }
        }

        /// <summary>
        /// 定时刷新本地目录
        /// </summary>
        private void InitTimers()
        {
            // Unhooking and disposing the previous timer keeps a reopened view from running two
            // timers that both rebuild the list.
            if (this.timer != null)
            {
                this.timer.Elapsed -= Timer_Elapsed;
                this.timer.Dispose();
            }
            this.timer = new System.Timers.Timer(this.timerinterval);
            // AutoReset makes Elapsed fire every timerinterval milliseconds (1000) until stopped,
            // on a thread-pool thread.
            this.timer.AutoReset = true;

            this.timer.Elapsed += Timer_Elapsed;
            this.timer.Start();
        }

        /// <summary>
        /// 刷新委托方案子目录信息
        /// </summary>
        private async Task RefreshForSchemeItemSelectedChanged(bool needquery = false)
        {
            // With needquery set and SchemeCode above zero, the method only triggers the server
            // query and returns, showing any error. With SchemeCode 0 it falls through and the
            // list is emptied.
            if (needquery && this.SchemeCode > 0)
            {
                Reply reply = await Service.RefreshSchemeDetailInfos(SecuUser, this.SchemeCode);
                if (reply.HasError)
                {
                    MessageBox.Error(reply.ErrorInfo, StringResources.Caption_Error);
                }
                return;

            }
            // The rebuild path has no await, so it runs entirely inside the lock.
            lock (this.locker)
            {
                if (SchemeCode > 0)
                {
                    var schemedetailinfos = Service.GetSchemeDetailList(SecuUser, SchemeCode);
                    if (schemedetailinfos != null)
                    {
                        // For any other GroupId with a non-null service list, SchemeDetailInfos is
                        // left unchanged.
                        if (this.GroupId == 202)
                        {
                            // This runs before SchemeDetailInfos is replaced, so CurrSchemeInsInfo
                            // is still the old row. OldSchemeInsInfo becomes the new row with the
                            // same SchemeInsCode, else the first row, else null when the list is
                            // empty.
                            OldSchemeInsInfo = CurrSchemeInsInfo != null
                                ? schemedetailinfos.FirstOrDefault(l => l.SchemeInsCode == CurrSchemeInsInfo.SchemeInsCode)
                                : null;
                            if (OldSchemeInsInfo == null)
                            {
                                OldSchemeInsInfo = schemedetailinfos.FirstOrDefault();
                            }
                            SchemeDetailInfos = new ObservableCollection<QuerySchemeInsInfoResponse>(schemedetailinfos);
                        }
                        else if (this.GroupId == 201)
                        {
                            var detailinfoslists = new List<QuerySchemeInsInfoResponse>();
                            // Rows are grouped by report code, and each group yields one merged
                            // row only when it has both a sell and a buy row. A report code with
                            // only a buy row is left out, and only the first row of each direction
                            // is used.
                            var reportcodegrouplists = schemedetailinfos.GroupBy(i => i.ReportCode);
                            foreach (var item in reportcodegrouplists)
                            {
                                var sellinsinfo =
                                    item.FirstOrDefault(l => l.EntrustDirection == QuoteConstants.EntrustDirection_Sell);
                                var buyinsinfo =
                                    item.FirstOrDefault(l => l.EntrustDirection == QuoteConstants.EntrustDirection_Buy);

                                if (sellinsinfo != null && buyinsinfo != null)
                                {
                                    // The merged row comes from the sell row's UpdateDetailInfo
                                    // given both rows. CancelAction later reads its
                                    // BuySchemeInsCode and SellSchemeInsCode.
                                    detailinfoslists.Add(sellinsinfo.UpdateDetailInfo(sellinsinfo, buyinsinfo));
                                }
                            }

                            if (detailinfoslists != null)
                            {
                                OldSchemeInsInfo = CurrSchemeInsInfo != null
                                    ? detailinfoslists.FirstOrDefault(l => l.SchemeInsCode == CurrSchemeInsInfo.SchemeInsCode)
                                    : null;
                                if (OldSchemeInsInfo == null)
                                {
                                    OldSchemeInsInfo = detailinfoslists.FirstOrDefault();
                                }
                                SchemeDetailInfos = new ObservableCollection<QuerySchemeInsInfoResponse>(detailinfoslists);
                            }
                        }
                    }
                    else
                    {
                        // A null list from the service shows an empty list rather than keeping the
                        // previous scheme's rows.
                        SchemeDetailInfos = new ObservableCollection<QuerySchemeInsInfoResponse>();
                    }
                }
                else
                {
                    SchemeDetailInfos = new ObservableCollection<QuerySchemeInsInfoResponse>();
                }
            }
        }

        //=====================================委托函数=====================================

        /// <summary>
        /// 定时刷新委托指令子目录
        /// </summary>
        private async void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed needs a void handler; TimerInvoke keeps overlapping ticks from rebuilding
            // together.
            await this.TimerInvoke();
        }

        /// <summary>
        /// 定时任务
        /// </summary>
        /// <returns></returns>
        private async Task TimerInvoke()
        {
            // IsRefreshable makes a tick do nothing while an earlier tick is still running.
            if (this.IsRefreshable)
            {
                this.IsRefreshable = false;
                if (this.isNeedClearInfos)
                {
                    // The flag is cleared before the rebuild, so a message arriving during the
                    // rebuild sets it again and the next tick rebuilds once more.
                    this.isNeedClearInfos = false;
                    await this.RefreshForSchemeItemSelectedChanged(false);
                }
                this.IsRefreshable = true;
            }
        }

    }
}
