/*
 * Moves trade and quote events from their sources to per-stock monitor objects for the
 * spread-trading tool. Entrust updates and quote snapshots are each put on their own queue by a
 * handler and drained by a separate consumer loop, so the handlers return at once. Each consumer
 * finds the monitor for the item's stock in _groupMonitorInfo and passes the item on; items with
 * no matching monitor are dropped. _lockObject guards walks over the monitor collection, and
 * InitData sets the start-up order. The code also builds withdraw requests and writes the monitor
 * groups to a per-account JSON file.
 */
using DevExpress.Xpf.Grid;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Itrade = Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{

    /// <summary>
    /// 盘口价差交易
    /// </summary>
    public partial class HandicapSpreadTradeViewModel : ToolPlugin
    {
        /// <summary>
        /// 个股交易通知处理
        /// </summary>
        /// <param name="notification"></param>
        private void OnEntrustNotify(EntrustQryResponse notification)
        {
            // Only entrusts that the data service knows as placed by this plugin reach a monitor.
            // They are matched by fund account, asset property and entrust number; any other
            // entrust returns here.
            if (!DataService.IsPluginEntrust(notification.FundAccount, notification.AssetProp, notification.EntrustNo))
                return;

            HandicapSpreadTradeMonitorInfo monitorInfo;
            // Monitors are keyed by stock code, and a notice for a code with no monitor is
            // ignored.
            _groupMonitorInfo.TryGetValue(notification.StockCode, out monitorInfo);
            if (monitorInfo != null)
            {
                monitorInfo.HandleEntrustInfo(notification);
            }
        }

        /// <summary>
        /// 快照接收处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="snapshot"></param>
        private void SubscribeHandler(object sender, QuoteSnapshot snapshot)
        {
            //放入处理队列
            _quotationQueue.Add(snapshot);
        }

        /// <summary>
        /// 快照处理
        /// </summary>
        private void HandleSnapshot()
        {
            //阻塞等待
            Task.Factory.StartNew(ConsumeSnapshots);
        }

        /// <summary>
        /// 快照通知
        /// </summary>
        /// <param name="snapshot"></param>
        private void OnSubscribeNotify(QuoteSnapshot snapshot)
        {
            HandicapSpreadTradeMonitorInfo monitorInfo;
            _groupMonitorInfo.TryGetValue(snapshot.ProdCode, out monitorInfo);
            // A lookup by product code alone can miss, so fall back to matching code, type and
            // market together. The scan over Values is done under _lockObject, the same lock
            // StopAllMonitor holds while it walks the collection.
            if (monitorInfo == null)
            {
                lock (_lockObject)
                {
                    // The fallback compares only ProdCode and MarketCode, and takes the first
                    // match if several monitors share them.
                    monitorInfo = _groupMonitorInfo.Values.FirstOrDefault(i => i.QuoteCode.ProdCode == snapshot.ProdCode && i.QuoteCode.MarketCode == snapshot.MarketCode);
                }
            }
            if (monitorInfo != null)
            {
                monitorInfo.HandleQuoteSnapshot(snapshot);
            }
        }

        #region 监控组等数据维护

        /// <summary>
        /// 初始化数据
        /// </summary>
        protected override async Task InitData()
        {
            // Registration is awaited before the groups and events are set up. The snapshot
            // consumer starts only after InitEntrustResponse has reset the pending entrusts, and
            // base.InitData runs last.
            await DataService.RegisterUser(SecuUser);
            InitMonitorGroups();
            InitEvent();
            //处理已委托交易(重置未全撤的已委托交易)
            InitEntrustResponse();
            //处理快照
            HandleSnapshot();
            HandleEntrustNotify();
            this.FocusedElement = FocusedElement.FirstElement;
            await base.InitData();
        }
        #endregion

        #region 业务操作方法
        /// <summary>
        /// 订阅快照
        /// </summary>
        /// <param name="quoteCode"></param>
        private void SubscribeSnapshot(QuoteCode quoteCode)
        {
            QuoteHelper.SubscribeSnapshot(quoteCode, this, SubscribeType.Append, null);
        }

        /// <summary>
        /// 取消快照订阅
        /// </summary>
        /// <param name="quoteCode"></param>
        private void CancelSubscribeSnapshot(QuoteCode quoteCode)
        {
            QuoteHelper.CancelSubscribeSnapshot(quoteCode, this, null);
        }

        /// <summary>
        /// 停止全部证券的监控
        /// </summary>
        private void StopAllMonitor()
        {
            lock (_lockObject)
            {
                // IsReady stays false while every monitor is stopped and is set back to true
                // afterwards, all under the lock. The fallback scan in OnSubscribeNotify waits for
                // the lock, so it never walks the collection in the middle of a stop.
                IsReady = false;
                foreach (var monitorInfo in _groupMonitorInfo.Values)
                {
                    monitorInfo.StopMonitor();
                }
                IsReady = true;
            }
        }

        #endregion

        #region 交易实现方法
        /// <summary>
        /// 生成撤单请求
        /// </summary>
        /// <param name="entrustInfo"></param>
        private WithdrawRequest CreateWithdrawRequest(EntrustQryResponse entrustInfo)
        {
            // Entrust number, entrust property and exchange type come from the entrust being
            // withdrawn. The entrust way and the station come from the current user and the tool's
            // menu ids.
            WithdrawRequest request = new WithdrawRequest(this.SecuUser);
            request.OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser);
            request.EntrustNo = entrustInfo.EntrustNo;
            request.EntrustProp = entrustInfo.EntrustProp;
            request.ExchangeType = entrustInfo.ExchangeType;
            request.PtEntrustSrc = this.TradeMenuId;
            request.OpStation = GetOpStation(SecuUser);
            return request;
        }
        #endregion

        /// <summary>
        /// 加载本地配置数据
        /// </summary>
        private async void LoadFileData()
        {
            // Waits 500 ms before writing; because the method is async void, its caller does not
            // wait for it to finish.
            await Task.Delay(500);
            Reload();
        }
        private void Reload()
        {
            // Writes MonitorGroups to MonitorGroups{FundAccount}.json, so account 123 gives
            // MonitorGroups123.json. No type names are put in the JSON, and the user's InitDate is
            // passed along.
            DataHelper.SaveUserToolJsonData<ObservableCollection<HandicapSpreadTradeGroupInfo>>(string.Format(@"MonitorGroups{0}.json", SecuUser.FundAccount), MonitorGroups, TypeNameHandling.None, SecuUser.InitDate);
        }

        #region 其他

        private void DataService_EntrustUpdate(SecuEntrustUpdateMessage notification)
        {
            // AssetProp is copied from the message onto the entrust before it is queued, because
            // OnEntrustNotify filters on notification.AssetProp.
            notification.EntrustInfo.AssetProp = notification.AssetProp;
            _entrustNotifyQueue.Add(notification.EntrustInfo);
        }

        /// <summary>
        /// 交易通知队列处理
        /// </summary>
        private void ConsumeEntrustNotifies()
        {
            // GetConsumingEnumerable blocks while the queue is empty and ends only when the queue
            // is marked complete. A failing item is logged and the loop goes on with the next one,
            // so one bad notice does not stop the consumer.
            foreach (EntrustQryResponse entrustInfo in _entrustNotifyQueue.GetConsumingEnumerable())
            {
                try
                {
                    OnEntrustNotify(entrustInfo);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                }
            }
        }

        /// <summary>
        /// 快照队列处理
        /// </summary>
        private void ConsumeSnapshots()
        {
            // Works the same way as the entrust loop: it blocks on an empty queue, and a snapshot
            // that throws is logged and skipped.
            foreach (QuoteSnapshot snapshot in _quotationQueue.GetConsumingEnumerable())
            {
                try
                {
                    OnSubscribeNotify(snapshot);
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                }
            }
        }

        #endregion
    }
}
