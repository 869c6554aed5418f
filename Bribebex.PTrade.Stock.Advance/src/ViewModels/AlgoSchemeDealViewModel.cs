/*
 * Shows the deal records of one selected scheme, stock and market, pulling them from
 * AlgoDataCenter into a bindable list. A selection message with a matching GroupId sets the keys,
 * and a data-change message for those keys marks the list dirty. A one-second timer started in
 * OnOpened reloads the local list whenever it is dirty. A manual Refresh first asks the server to
 * refresh the deals and then reloads. OnOpened must run before any reload, since it creates the
 * Service and the collection.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Timers;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 策略成交详情
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("AlgoSchemeDealViewModel", typeof(IPlugin))]
    // The algo trade screens (AlgoTradeViewModel, AlgoTradeT0ViewModel) ask for this tab under QueryActivePlanDealViewModel.
    [Export("QueryActivePlanDealViewModel", typeof(IPlugin))]
    public class AlgoSchemeDealViewModel : QueryPlugin
    {
        /// <summary>
        /// Lets only one reload clear and refill SchemeDealInfos at a time, whether it comes from
        /// the timer or from Refresh.
        /// </summary>
        private readonly object _lockObject = new object();
        /// <summary>
        /// The scheme, stock and market codes below form the current selection key; empty codes
        /// mean nothing is selected.
        /// </summary>
        private long _schemeCode;
        private string _stockCode;
        private string _marketNo;
        private Timer _refreshTimer;
        private int _refreshInterval;
        /// <summary>
        /// True while no timer-driven reload is awaiting, so ticks that arrive during one are
        /// skipped.
        /// </summary>
        private bool _realTimeNoticeRefreshDone;
        /// <summary>
        /// Set by both message handlers and consumed by the timer tick.
        /// </summary>
        private bool _dataChanged;

        public AlgoSchemeDealViewModel()
        {
            _stockCode = string.Empty;
            _marketNo = string.Empty;

            // In milliseconds, so a dirty list is redrawn at most about once per second.
            _refreshInterval = 1000;
            _realTimeNoticeRefreshDone = true;
            // Subscribed in the constructor, so a selection can arrive before OnOpened.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SchemeDealDataChangedMessage>>().Subscribe(OnSchemeDealDataChanged);
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SchemeDetailSelectedChangedMessage>>().Subscribe(OnSchemeDetailSelectedChanged);
        }

        public override void OnOpened()
        {
            base.OnOpened();

            // The timer is started only after Service and the collection exist, because
            // QuerySchemeDealInfos uses both.
            Service = AlgoDataCenter.Instance;
            SchemeDealInfos = new ObservableCollection<QueryAlgoDealResponse>();

            StartRefreshTimer();
        }

        #region 属性
        /// <summary>
        /// 服务
        /// </summary>
        public AlgoDataCenter Service
        {
            get { return GetValue(() => this.Service); }
            set { SetValue(() => this.Service, value); }
        }

        /// <summary>
        /// 策略成交详情列表
        /// </summary>
        public ObservableCollection<QueryAlgoDealResponse> SchemeDealInfos
        {
            get { return GetValue(() => this.SchemeDealInfos); }
            set { SetValue(() => this.SchemeDealInfos, value); }
        }
        #endregion

        #region 方法

        protected override Task Refresh()
        {
            // Passing true makes the reload ask the server for fresh data first.
            return QuerySchemeDealInfos(true);
        }

        /// <summary>
        /// 查询策略成交详情列表
        /// </summary>
        private async Task QuerySchemeDealInfos(bool needQuery = false)
        {
            // The server call needs a positive scheme code and both codes; with scheme code 0 it
            // is skipped, but the local reload below still runs if both codes are set.
            if (needQuery && _schemeCode > 0 && !_stockCode.IsEmpty() && !_marketNo.IsEmpty())
            {
                //刷新服务端数据
                Reply reply = await Service.RefreshSchemeDealInfos(SecuUser, _schemeCode, "", "", _stockCode, _marketNo, true);
                // The local list is reloaded even after an error reply.
                if (reply.HasError) MessageBox.Error(reply.ErrorInfo, "错误");
            }

            lock (_lockObject)
            {
                // Cleared before the code check, so an empty selection leaves the tab empty.
                this.SchemeDealInfos.Clear();
                if (!_stockCode.IsEmpty() && !_marketNo.IsEmpty())
                {
                    //获取本地数据
                    var schemeDealInfos = Service.GetSchemeDealList(SecuUser, _schemeCode, _stockCode, _marketNo);
                    if (schemeDealInfos != null)
                    {
                        foreach (var item in schemeDealInfos)
                            this.SchemeDealInfos.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// 开始定时刷新
        /// </summary>
        private void StartRefreshTimer()
        {
            _refreshTimer = new Timer(_refreshInterval) { AutoReset = true };
            _refreshTimer.Elapsed += new ElapsedEventHandler(RefreshTimer_Elapsed);
            _refreshTimer.Start();
        }

        /// <summary>
        /// 定时刷新数据
        /// </summary>
        private async void RefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (_realTimeNoticeRefreshDone)
            {
                //刷新本地数据
                _realTimeNoticeRefreshDone = false;
                if (_dataChanged)
                {
                    // Cleared before the await, so a notice that arrives during the reload sets it
                    // again and is handled on the next tick.
                    _dataChanged = false;
                    await QuerySchemeDealInfos();
                }
                _realTimeNoticeRefreshDone = true;
            }
        }
        #endregion

        #region 接收消息

        /// <summary>
        /// 策略详情服务器数据变化
        /// </summary>
        /// <param name="message">策略详情数据变化消息</param>
        private void OnSchemeDealDataChanged(SchemeDealDataChangedMessage message)
        {
            // Notices for any other selection are ignored.
            if (message.SchemeCode == _schemeCode && message.StockCode == _stockCode && message.MarketNo == _marketNo)
                this._dataChanged = true;
        }

        /// <summary>
        /// 策略详情选择发生变化
        /// </summary>
        /// <param name="message">策略详情发生变化消息</param>
        private void OnSchemeDetailSelectedChanged(SchemeDetailSelectedChangedMessage message)
        {
            if (base.GroupId == message.GroupId)
            {
                //避免发送消息者为同一个对象
                if (_schemeCode != message.SchemeCode || _stockCode != message.StockCode || _marketNo != message.MarketNo)
                {
                    _schemeCode = message.SchemeCode;
                    _stockCode = message.StockCode;
                    _marketNo = message.MarketNo;
                    _dataChanged = true;
                }
            }
        }
        #endregion
    }
}
