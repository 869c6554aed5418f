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
        private List<string> rxt0oVaDk3 = new();

        /// <summary>
        /// 打开时：注册账户、读取监控列表、启动处理队列并载入行情
        /// </summary>
        protected override Task InitData()
        {
            return InitializeAsync();
        }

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
        /// 日志与提示文字
        /// </summary>
        private static class ConstMessage
        {
            public const string MsgStockRequired = "请勾选需要监控的股票。";
            public const string MsgCreUserRequired = "信用账户未登录";
            public const string MsgStockMonitoringStarted = "[{0}]开始监控";
            public const string MsgStockMonitoringInfo = "[{0}:{1}]({2})";
            public const string MsgStockMonitoringStartCount = "共勾选{0}只股票，开始监控{1}只。";
            public const string MsgRequireKeepMonitorAndOperation = "请勾选需要停止监控的股票。";
            public const string MsgStockMonitoringCancelled = "[{0}]停止监控";
            public const string MsgStockMonitoringCancelCount = "共勾选{0}只股票，停止监控{1}只。";
            public const string MsgResetMonitoringCount = "重置监控";
            public const string MsgResetMonitoringCountException = "重置监控异常：{0}";
            public const string MsgSnapshotUpdateException = "[{0}]行情处理异常：{1}";
            public const string MsgMonitoringException = "[{0}]监控处理异常：{1}";
            public const string MsgDone = "委托已成交";
            public const string MsgCanceled = "委托已撤单";
            public const string MsgPartCanceled = "委托部分撤单";
        }

        private static class ConstValue
        {
            public const string MessageTitle = "提示";
        }
    }
}
