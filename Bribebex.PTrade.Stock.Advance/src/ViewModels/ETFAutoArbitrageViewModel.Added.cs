using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ETFAutoArbitrageViewModel
    {
        #region 参数（LoadSettting 按设置窗口写入的次序读取）

        // 启用自动交易
        private bool isAutoTradeEnabled;
        // ETF 买入、卖出盘口类型
        private string etfBuyHandicapType;
        private string etfSellHandicapType;
        // 成分股买入、卖出盘口类型
        private string componentBuyHandicapType;
        private string componentSellHandicapType;
        // 成分股委托篮子数
        private int basketUnit;
        // 溢价、折价触发利润率
        private double premiumProfitRate;
        private double discountProfitRate;
        // 两次触发的间隔秒数
        private int triggerIntervalSeconds;
        // 买入股票、卖出股票、买入 ETF、卖出 ETF 费率，替代比例（即 ETFArbitageService 的五个费率，依次）
        private double buyStockFeeRate;
        private double sellStockFeeRate;
        private double buyETFFeeRate;
        private double sellETFFeeRate;
        private double replaceRatio;

        #endregion

        // 自动撤单定时器的计数，到 autoWithdrawSpan 时撤单一次
        private int timerTickCount;
        // 自动撤单交替：先撤可撤委托，下一次按剩余数量重新委托
        private bool isWithdrawTurn = true;
        // ETF 代码的日 K 线成交金额（加载代码窗口显示）
        private Dictionary<string, double> fundBalanceDictionary = new Dictionary<string, double>();
        private readonly object logLocker = new object();

        /// <summary>
        /// 打开时初始化（ToolPlugin.OnOpened 调用）
        /// </summary>
        protected override Task InitData()
        {
            Init();
            return Task.CompletedTask;
        }

        /// <summary>
        /// 查询 ETF 代码，加载日 K 线成交金额，再按保存的监控代码重建监控
        /// </summary>
        private async Task QryETFs()
        {
            Reply<ETFCodeQryResponse> reply = await QueryETFCode();
            if (reply.HasError)
            {
                WriteLog(reply.ErrorInfo);
                MonitorTip = reply.ErrorInfo;
                IsDataLoaded = true;
                return;
            }

            etfCodeDictionary = new Dictionary<string, ETFCodeQryResponse>();
            foreach (ETFCodeQryResponse etfCode in reply.Result)
            {
                etfCodeDictionary[etfCode.FundCode] = etfCode;
            }
            LoadETFBalance();

            // SaveMonitorData 保存的监控，按其 ETF 代码重新加载
            Dictionary<string, ETFAutoArbitrageMonitorInfo> savedMonitors = DataHelper.LoadUserToolJsonData<Dictionary<string, ETFAutoArbitrageMonitorInfo>>($"ETFMonitorData_User_{SecuUser.FundAccount}.json");
            if (savedMonitors != null && savedMonitors.Count > 0)
            {
                LoadMonitorInfos(savedMonitors.Keys.ToList());
            }
            else
            {
                MonitorTip = string.Empty;
                IsDataLoaded = true;
            }
        }

        /// <summary>
        /// 重置监控：选择 ETF 代码后重新加载监控
        /// </summary>
        private void ResetMonitorHandler()
        {
            lock (monitorLocker)
            {
                if (MonitorInfos.Count > 0 && MonitorInfos[0].IsMonitor)
                {
                    MessageBox.Warn("当前已开启监控，无法重置监控列表。", "信息");
                    return;
                }
            }

            ETFAutoArbitrageAddCodeViewModel addCodeViewModel = new ETFAutoArbitrageAddCodeViewModel(etfCodeDictionary, fundBalanceDictionary, MonitorInfos.ToList());
            if (WindowManager.ShowDialog(addCodeViewModel, null, true, false) != true)
            {
                return;
            }

            MonitorTip = "正在加载ETF实时行情，请耐心等待...";
            IsDataLoaded = false;
            monitorInfoDictionary = new System.Collections.Concurrent.ConcurrentDictionary<string, ETFAutoArbitrageMonitorInfo>();
            MonitorInfos = new List<ETFMonitorInfo>();
            monitorTriggerKeyDictionary = new Dictionary<ETFAutoArbitrageMonitorTriggerKey, List<ETFAutoArbitrageTriggerInfo>>();
            LoadMonitorInfos(addCodeViewModel.ETFCodeInfos.Where(p => p.IsChecked).Select(p => p.FundCode).Distinct().ToList());
            isETFMonitorChange = true;
        }

        /// <summary>
        /// 计算详情：导出所选 ETF 的成分股与监控计算表
        /// </summary>
        private void CalculateDetailHandler(ETFMonitorInfo monitorInfo)
        {
            if (monitorInfo == null) return;

            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    exportComponentAndEntrustInfo(dialog.SelectedPath, monitorInfo);
                }
            }
        }

        /// <summary>
        /// 按监控字典刷新监控列表
        /// </summary>
        private void RefreshMonitorInfos()
        {
            MonitorInfos = createAndGetETFAutoArbitrageMonitorInfos();
        }

        /// <summary>
        /// 按进程字典刷新进程列表
        /// </summary>
        private void RefreshProcessInfos()
        {
            lock (processLocker)
            {
                ProcessInfos = new ObservableCollection<ETFProcessInfo>(processInfoDictionary.Values.Select(p => p.ETFProcessInfo));
            }
        }

        /// <summary>
        /// 成分股已按计算数量全部成交
        /// </summary>
        private bool IsComponentComplete(ETFComponentInfo componentInfo)
        {
            return componentInfo.CalculateEntrustAmount > 0 && componentInfo.DealAmount >= componentInfo.CalculateEntrustAmount;
        }

        /// <summary>
        /// 监控状态保存的目录（SaveMonitorData 的相对路径所在的当前目录）
        /// </summary>
        private bool IsDataFolderExists()
        {
            return Directory.Exists(Directory.GetCurrentDirectory());
        }

        /// <summary>
        /// 自动套利需已登录交易账户
        /// </summary>
        private bool ValidateEtfAutoArbitrage()
        {
            return SecuUser != null;
        }

        /// <summary>
        /// ETF 申购（买入方向）或赎回
        /// </summary>
        private void EtfPurchaseRedeemHandle(long processNo, string etfCode, string direction)
        {
            if (direction == BuyerDirection.IN_DIRECT)
            {
                applyAtFixedPrice(processNo, etfCode);
            }
            else
            {
                redeem(processNo, etfCode);
            }
        }

        /// <summary>
        /// 替补款：现金替代金额记入进程后进入申购
        /// </summary>
        private void ReplenishMoneyHandle(long processNo, string etfCode)
        {
            if (processInfoDictionary.TryGetValue(processNo, out var processInfo))
            {
                addAutoArbitrageLog(processNo, false, etfCode, $"现金替代金额{processInfo.ETFProcessInfo.ReplaceBalance}");
                processInfo.ETFProcessInfo.Status = ETFAutoArbitrageStatus.NotEntrust;
                CashSubstitutionHandle(processNo);
            }
        }

        /// <summary>
        /// 赎回已完成：成分股到账后进入卖出
        /// </summary>
        private void WaitEntrustingHandle(long processNo, string etfCode)
        {
            if (processInfoDictionary.TryGetValue(processNo, out var processInfo))
            {
                addAutoArbitrageLog(processNo, false, etfCode, "赎回完成，开始卖出成分股");
                processInfo.ETFProcessInfo.Status = ETFAutoArbitrageStatus.NotSellEntrust;
                PreComponentEntrustHandle(processNo);
            }
        }

        /// <summary>
        /// 申购/赎回成交后，重新取进程成分股的行情
        /// </summary>
        private Task ReloadComponentQuoteAsync(long processNo, string etfCode, ETFProcessInfo processInfo)
        {
            if (processInfoDictionary.TryGetValue(processNo, out var arbitrageProcessInfo))
            {
                var snapshots = GetSnapshotDictionary(arbitrageProcessInfo.ComponentInfoDictionary);
                foreach (ETFComponentInfo componentInfo in arbitrageProcessInfo.ComponentInfoDictionary.Values)
                {
                    if (snapshots.TryGetValue(componentInfo.ComponentCode, out var snapshot))
                    {
                        componentInfo.LastPrice = snapshot.LastPrice == decimal.Zero ? (double)snapshot.PreClose : (double)snapshot.LastPrice;
                        componentInfo.BuyHandicapPrice = etfArbitageService.GetComponentCodeHandicapPrice(componentInfo, snapshot, '1', componentBuyHandicapType);
                        componentInfo.SellHandicapPrice = etfArbitageService.GetComponentCodeHandicapPrice(componentInfo, snapshot, '2', componentSellHandicapType);
                    }
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// 行情取完后进入进程的下一步
        /// </summary>
        private void ReloadComponentQuoteCompleted(long processNo, string etfCode, ETFProcessInfo processInfo)
        {
            MonitorTip = string.Empty;
            IsDataLoaded = true;
            if (processInfo.IsStart)
            {
                StartArbitrage(etfCode, processInfo.Direction, processNo);
            }
        }
    }
}
