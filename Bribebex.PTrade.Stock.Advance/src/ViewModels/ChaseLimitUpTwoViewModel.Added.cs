using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ChaseLimitUpTwoViewModel
    {
        /// <summary>
        /// 参数配置节：SaveParameter 写入的节名，InitParameter 从同一节读取
        /// </summary>
        private const string ChaseLimitConfigSectionName = "ChaseLimitUpTwoViewModel";

        // 初始化时处于监控中的代码，恢复监控后清空
        private List<string> _monitoringStockCodes = new();

        /// <summary>
        /// 启动行情、监控与委托三个处理队列
        /// </summary>
        private void InitializeSubscription()
        {
            StartPolling();
            Task.Factory.StartNew(HandleEntrust);
        }

        /// <summary>
        /// 载入各监控股票的最新快照（经行情队列处理），并订阅监控中的股票
        /// </summary>
        private async Task LoadMonitorDataAsync()
        {
            List<ChaseLimitUpTwoMonitorInfo> monitorInfos;
            lock (_monitorInfosLock)
            {
                monitorInfos = MonitorInfos.ToList();
            }
            foreach (var monitorInfo in monitorInfos)
            {
                var snapshot = await QuoteHelper.GetSnapshotAsync(monitorInfo.StockCode, monitorInfo.MarketCode);
                if (snapshot != null)
                {
                    _quoteSnapshotBag.Add(snapshot);
                }
            }
            StartSubscribeQuote();
        }

        /// <summary>
        /// 订阅监控中股票的行情
        /// </summary>
        private void SubscribeMonitorQuote()
        {
            lock (_monitorInfosLock)
            {
                foreach (var monitorInfo in MonitorInfos.Where(p => p.IsMonitoringStatus))
                {
                    SubscribeSnapshot(new QuoteCode(monitorInfo.StockCode, monitorInfo.MarketCode));
                }
            }
        }

        /// <summary>
        /// 停止处理队列并退订行情推送
        /// </summary>
        private void StopThread()
        {
            QuaberixContext.QuoteAdapter.OnPublished -= OnSnapshotUpdate;
            _quoteSnapshotBag.CompleteAdding();
            _updateMonitorInfoGUIBag.CompleteAdding();
            _entrustResponseBag.CompleteAdding();
        }

        /// <summary>
        /// 导入（界面线程选择文件），完成后保存并恢复就绪
        /// </summary>
        private void DoImport()
        {
            try
            {
                Execute.OnUIThread(new Action(FileToImport));
                saveStockMonitorData();
            }
            finally
            {
                IsReady = true;
            }
        }

        /// <summary>
        /// 加入监控列表与代码索引（调用方持锁）
        /// </summary>
        private void AddMonitorInfo(ChaseLimitUpTwoMonitorInfo monitorInfo)
        {
            MonitorInfos.Add(monitorInfo);
            _monitorInfoDic.Add(monitorInfo.StockCode, monitorInfo);
        }

        /// <summary>
        /// 重置全部监控：退订行情并清空监控数据
        /// </summary>
        private void ResetMonitor()
        {
            lock (_monitorInfosLock)
            {
                IsReady = false;
                foreach (var monitorInfo in MonitorInfos)
                {
                    CancelSubscribeSnapshot(new QuoteCode(monitorInfo.StockCode, monitorInfo.MarketCode));
                    monitorInfo.ResetMonitor();
                }
            }
            saveStockMonitorData();
        }

        /// <summary>
        /// 该股票是否有本工具的可撤委托
        /// </summary>
        private bool OnlyShowCanCancelImpl(ChaseLimitUpTwoMonitorInfo monitorInfo)
        {
            return DataService.GetEntrustInfos(s => s.StockCode == monitorInfo.StockCode).Any(s => s.CanCancel);
        }

        /// <summary>
        /// 委托或撤单后：按“仅显示可撤单”重新过滤各行，并保存监控状态
        /// </summary>
        private void NotifyPictorialChanged()
        {
            if (OnlyShowCanCancel)
            {
                foreach (var item in MonitorInfos.ToList())
                {
                    item.Visibility = OnlyShowCanCancelImpl(item) ? ControlVisibility.Visible : ControlVisibility.Hidden;
                }
            }
            saveStockMonitorData();
        }

        /// <summary>
        /// A failed order or withdraw stops that stock's quotes.
        /// </summary>
        private void OnTradeFailed(QuoteCode quoteCode)
        {
            CancelSubscribeSnapshot(quoteCode);
        }

        /// <summary>
        /// Stand-in for the missing log and prompt texts that no file of the tree holds: each entry gives an opaque
        /// token made from its own name, the same one each time.
        /// </summary>
        private static class ConstMessage
        {
            public const string MsgStockRequired = "[ConstMessage:MsgStockRequired]";
            public const string MsgCreUserRequired = "[ConstMessage:MsgCreUserRequired]";
            public const string MsgStockMonitoringStarted = "[ConstMessage:MsgStockMonitoringStarted]";
            public const string MsgStockMonitoringInfo = "[ConstMessage:MsgStockMonitoringInfo]";
            public const string MsgStockMonitoringStartCount = "[ConstMessage:MsgStockMonitoringStartCount]";
            public const string MsgRequireKeepMonitorAndOperation = "[ConstMessage:MsgRequireKeepMonitorAndOperation]";
            public const string MsgStockMonitoringCancelled = "[ConstMessage:MsgStockMonitoringCancelled]";
            public const string MsgStockMonitoringCancelCount = "[ConstMessage:MsgStockMonitoringCancelCount]";
            public const string MsgResetMonitoringCount = "[ConstMessage:MsgResetMonitoringCount]";
            public const string MsgResetMonitoringCountException = "[ConstMessage:MsgResetMonitoringCountException]";
            public const string MsgSnapshotUpdateException = "[ConstMessage:MsgSnapshotUpdateException]";
            public const string MsgMonitoringException = "[ConstMessage:MsgMonitoringException]";
            public const string MsgDone = "[ConstMessage:MsgDone]";
            public const string MsgCanceled = "[ConstMessage:MsgCanceled]";
            public const string MsgPartCanceled = "[ConstMessage:MsgPartCanceled]";
        }

        private static class ConstValue
        {
            public const string MessageTitle = "[ConstValue:MessageTitle]";
        }
    }
}
