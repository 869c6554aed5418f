using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;
using Bribebex.PTrade.Core;
using System.Timers;
using System.Collections.ObjectModel;
using Bribebex.PTrade.Stock.Advance.Models;
using QUABERIX.Common.Models;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Bribebex.TradeApi;
using QUABERIX.Core.Common;
using Microsoft.Win32;
using Bribebex.Core;
using Bribebex.PTrade.Algorithm;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class TimeMomentumTradeViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        #region 属性

        #region EntrustBalance
        /// <summary>
        /// 剩余委托数量
        /// </summary>
        public int EntrustBalance
        {
            get { return GetValue(() => EntrustBalance); }
            set { SetValue(() => EntrustBalance, value); }
        }
        #endregion
        #region QueryStockEntrust
        /// <summary>
        /// 查询委托
        /// </summary>
        public IQueryPlugin QueryStockEntrust
        {
            get { return GetValue(() => QueryStockEntrust); }
            set { SetValue(() => QueryStockEntrust, value); }
        }
        #endregion
        #region QueryStockDeal
        /// <summary>
        /// 查询成交
        /// </summary>
        public IQueryPlugin QueryStockDeal
        {
            get { return GetValue(() => QueryStockDeal); }
            set { SetValue(() => QueryStockDeal, value); }
        }
        #endregion
        #region QueryPosition
        /// <summary>
        /// 查询持仓
        /// </summary>
        public TimeMomentPositionViewModel QueryPosition
        {
            get { return GetValue(() => QueryPosition); }
            set { SetValue(() => QueryPosition, value); }
        }
        #endregion
        #region Plugins
        /// <summary>
        /// 配置的查询插件集合
        /// </summary>
        public ObservableCollection<IQueryPlugin> Plugins
        {
            get { return GetValue(() => Plugins); }
            set { SetValue(() => Plugins, value); }
        }
        #endregion
        #region Plugin
        /// <summary>
        /// 选中的配置查询插件
        /// </summary>
        public IQueryPlugin Plugin
        {
            get { return GetValue(() => Plugin); }
            set { SetValue(() => Plugin, value); }
        }
        #endregion
        #region StartTime
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartTime
        {
            get { return GetValue(() => StartTime); }
            set { SetValue(() => StartTime, value); }
        }
        #endregion
        #region StopTime
        /// <summary>
        /// 停止时间
        /// </summary>
        public DateTime StopTime
        {
            get { return GetValue(() => StopTime); }
            set { SetValue(() => StopTime, value); }
        }
        #endregion
        #region IsTimer
        /// <summary>
        /// 是否定时
        /// </summary>
        public bool IsTimer
        {
            get { return GetValue(() => IsTimer); }
            set
            {
                // The callback only stamps times while logged in: switching the timer on records
                // StartTime, switching it off records StopTime.
                SetValue(() => IsTimer, value, () => {
                    if (YJApi.IsLogin)
                    {
                        if (value)
                        {
                            StartTime = DateTime.Now;
                        }
                        else
                        {
                            StopTime = DateTime.Now;
                        }
                    }
                });
            }
        }
        #endregion
        #region StockCodeTextChangedCommand
        /// <summary>
        /// 股票输入框内容变化命令
        /// </summary>
        public ICommand StockCodeTextChangedCommand
        {
            get
            {
                return new DelegateCommand(() => TextChanged());
            }
        }
        #endregion
        #region StockCodeSelectedCommand
        /// <summary>
        /// 股票选中命令
        /// </summary>
        public ICommand StockCodeSelectedCommand
        {
            get
            {
                return new DelegateCommand(() => Selected());
            }
        }
        #endregion
        #region AddCommand
        /// <summary>
        /// 添加命令
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                return new DelegateCommand(() => Add());
            }
        }
        #endregion
        #region DeleteCommand
        /// <summary>
        /// 删除命令
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new DelegateCommand(() => Delete());
            }
        }
        #endregion
        #region StopCommand
        /// <summary>
        /// 停止命令
        /// </summary>
        public ICommand StopCommand
        {
            get
            {
                return new DelegateCommand(() => Stop());
            }
        }
        #endregion
        #region StartCommand
        /// <summary>
        /// 启动命令
        /// </summary>
        public ICommand StartCommand
        {
            get
            {
                return new AsyncCommand(() => Start());
            }
        }
        #endregion
        #region BatchAddCommand
        /// <summary>
        /// 批量添加策略
        /// </summary>
        public ICommand BatchAddCommand
        {
            get
            {
                return new DelegateCommand(() => BatchAdd());
            }
        }
        #endregion
        #region ParamSetCommand
        /// <summary>
        /// 策略参数设置命令
        /// </summary>
        public ICommand ParamSetCommand
        {
            get
            {
                return new DelegateCommand(() => ParamSet());
            }
        }
        #endregion
        #region ExprotTempCommand
        /// <summary>
        /// 导出模板命令
        /// </summary>
        public ICommand ExprotTempCommand
        {
            get
            {
                return new DelegateCommand(() => OnExportTemp());
            }
        }
        #endregion
        #region SelectParamCommand
        /// <summary>
        /// 选择参数命令
        /// </summary>
        public ICommand SelectParamCommand
        {
            get
            {
                return new DelegateCommand(() => SelectParam());
            }
        }
        #endregion
        #region BlacklistSetCommand
        /// <summary>
        /// 黑名单设置命令
        /// </summary>
        public ICommand BlacklistSetCommand { get { return new DelegateCommand(() => OnBlacklistSet()); } }
        /// <summary>
        /// 黑名单设置命令
        /// </summary>
        public void OnBlacklistSet()
        {
            // The blacklist may only be edited when no row is checked, the same guard that Delete
            // uses.
            if (TimeMomentumEntrustInfos.Where(kv => kv.IsChecked).Count() > 0)
            {
                Bribebex.WPF.Core.MessageBox.Info("请停止所有策略交易再操作！", "提示");
                return;
            }
            LogHelper.LogInfo("打开黑名单窗口", logPath);
            var taskViewModel = new TimeMomentBlacklistSetViewModel();
            // The dialog edits a copy of the list, so cancelling leaves the dictionary unchanged.
            taskViewModel.TimeMomentBlackInfos = new ObservableCollection<TimeMomentBlackInfo>(WNaKQqvBdp.Values);
            this.WindowManager.ShowDialog(taskViewModel, null, true);
            if (taskViewModel.DialogResult == true)
            {
                // On OK the dictionary is rebuilt from the dialog. A repeated StockCode makes
                // Dictionary.Add throw if WNaKQqvBdp is a Dictionary.
                WNaKQqvBdp.Clear();
                foreach (var item in taskViewModel.TimeMomentBlackInfos)
                {
                    WNaKQqvBdp.Add(item.StockCode, item);
                }
                // Risk status is recomputed for every row, so stocks removed from the blacklist go
                // back to None.
                foreach (var item in TimeMomentumEntrustInfos)
                {
                    if (WNaKQqvBdp.ContainsKey(item.StockCode))
                    {
                        item.RiskStatus = TimeMomentumRiskStatus.Black;
                    }
                    else
                    {
                        item.RiskStatus = TimeMomentumRiskStatus.None;
                    }
                }
                LogHelper.LogInfo("确定，更新黑名单窗口", logPath);
            }
            LogHelper.LogInfo("关闭黑名单窗口", logPath);
        }
        #endregion
        #region RefreshCommand
        /// <summary>
        /// 刷新
        /// </summary>
        public ICommand RefreshCommand { get { return new AsyncCommand(() => Refresh()); } }
        /// <summary>
        /// 刷新数据
        /// </summary>
        /// <returns></returns>
        private async Task Refresh()
        {
            // Throws if no plugin is selected, because Plugin is dereferenced directly.
            await this.Plugin.QueryAsync();
        }
        #endregion
        #endregion
        #region 方法

        #region TextChanged
        /// <summary>
        /// 股票代码输入框内容变化
        /// </summary>
        private void TextChanged()
        {
            // Typing anything other than the selected code clears the selection, so a stale stock
            // is never added.
            if (SelectedStock == null || Text != SelectedStock.ProdCode)
            {
                CleanUp();
            }
        }
        #endregion
        #region Selected
        /// <summary>
        /// 股票选中
        /// </summary>
        private async void Selected()
        {
            LogHelper.LogInfo(string.Format("选中股票：{0}", this.SelectedStock != null ? this.SelectedStock.ProdCode : "null"), logPath);
            this.QueryPosition.SelectedStock = this.SelectedStock;
        }
        #endregion
        #region Add
        /// <summary>
        /// 添加
        /// </summary>
        private void Add()
        {
            // Nothing happens without a resolved stock.
            if (MvAKecT4uj == null)
            {
                return;
            }
            int tickLength = 0;
            // Codes are unique per row, and this check keeps the list and the dictionary in step.
            if (O96K5v7wqf.ContainsKey(MvAKecT4uj.StockCode))
            {
                Bribebex.WPF.Core.MessageBox.Info("当前产品已存在，不能重复添加！", "提示");
                return;
            }
            if (TimeMomentumFactors.Count > 0)
            {
                // Uses the largest TickLength among the factors; e.g. factors with 5, 10 and 20
                // give 20. It stays 0 if no factors are set.
                tickLength = TimeMomentumFactors.Select(kv => kv.TickLength).Max();//添加时采用状态转换因子的最大值
            }
            TimeMomentumEntrustInfo timeMomentumEntrustInfo = new TimeMomentumEntrustInfo
            {
                StockCode = MvAKecT4uj.StockCode,
                StockName = MvAKecT4uj.StockName,
                ExchangeType = MvAKecT4uj.ExchangeType,
                MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(MvAKecT4uj.ExchangeType),//市场代码
                PriceOffset = PriceOffset,
                Status = TimeMomentumStatus.Stop,
                PriceProp = PriceProp,
                EntrustBalance = EntrustBalance,
                TickLength = tickLength,
                IsChecked = true,
                StockType = MvAKecT4uj.StockType
            };
            //添加风险状况
            if (WNaKQqvBdp.ContainsKey(timeMomentumEntrustInfo.StockCode))
            {
                timeMomentumEntrustInfo.RiskStatus = TimeMomentumRiskStatus.Black;
            }
            // The row is added to both the list and the dictionary before the history check, so a
            // row that fails that check stays listed with Status Wrong.
            TimeMomentumEntrustInfos.Add(timeMomentumEntrustInfo);
            O96K5v7wqf.TryAdd(timeMomentumEntrustInfo.StockCode, timeMomentumEntrustInfo);
            if (IsCompareNClosePrice || IsCompareNHighPrice)
            {
                var flag = timeMomentumEntrustInfo.CalHisPrice(CompareNClosePriceDays, CompareNHighPriceDays);
                if (!flag)
                {
                    timeMomentumEntrustInfo.Status = TimeMomentumStatus.Wrong;
                    Bribebex.WPF.Core.MessageBox.Show(string.Format("计算{0}N日收盘价和N日最高价出错", timeMomentumEntrustInfo.StockCode));
                }
            }
        }
        #endregion
        #region Delete
        /// <summary>
        /// 删除
        /// </summary>
        private void Delete()
        {
            // Delete is only allowed once nothing is checked. Since Start unchecks rows, the Where
            // filter below then keeps every row.
            if (TimeMomentumEntrustInfos.Where(kv => kv.IsChecked).Count() > 0)
            {
                Bribebex.WPF.Core.MessageBox.Info("请停止所有策略交易再操作！", "提示");
                return;
            }
            // The list is rebuilt from the dictionary values, so row order follows dictionary
            // enumeration rather than the order in which rows were added.
            TimeMomentumEntrustInfos = new ObservableCollection<TimeMomentumEntrustInfo>(O96K5v7wqf.Values.Where(kv => !kv.IsChecked).ToList());
            O96K5v7wqf.Clear();
            foreach (var item in TimeMomentumEntrustInfos)
            {
                O96K5v7wqf.TryAdd(item.StockCode, item);
            }
            // Reset so the select-all box matches the rebuilt list.
            IsSelectedAll = false;
        }
        #endregion
        #region Stop
        /// <summary>
        /// 停止
        /// </summary>
        private void Stop()
        {
            //停止报价
            YU0KHJ2uME = false;
            RuningStatus();
        }
        #region RuningStatus
        /// <summary>
        /// 运行状态
        /// </summary>
        private void RuningStatus()
        {
            LogHelper.LogInfo("停止交易执行", "状态转换交易");
            // The stop timer is stopped first so it does not fire again after a manual stop.
            cDrKDUNVwB.Stop();
            foreach (var item in TimeMomentumEntrustInfos)
            {
                // Only rows that are both checked and running are unsubscribed. Started rows have
                // IsChecked set to false by Start, so they are skipped unless the user checks them
                // again.
                if (item.IsChecked && item.Status == TimeMomentumStatus.Start)
                {
                    QuoteHelper.CancelSubscribeSnapshot(item.StockCode, item.MarketCode, this);
                    item.TimeMomentumTicks.Clear();
                    item.Status = TimeMomentumStatus.Stop;
                }
            }
            LogHelper.LogInfo("结束执行交易停", "状态转换交易");
        }
        #endregion
        #endregion
        #region Start
        /// <summary>
        /// 启动
        /// </summary>
        private async Task Start()
        {
            LogHelper.LogInfo("开始执行交易", "状态转换交易");
            #region 参数设置的验证
            // Starting is refused without factors, because Add derives TickLength from them and
            // the strategy cannot run.
            if (TimeMomentumFactors == null || TimeMomentumFactors.Count == 0)
            {
                LogHelper.LogInfo("策略因子未设置", "状态转换交易");
                WPF.Core.MessageBox.Info("策略因子未设置！", "提示");
                return;
            }
            #endregion
            #region 策略验证
            // Only checked rows are started, so an empty selection is refused before any order
            // query is made.
            if (TimeMomentumEntrustInfos.Where(kv => kv.IsChecked).Count() == 0)
            {
                LogHelper.LogInfo("都未选择要交易的策略", "状态转换交易");
                WPF.Core.MessageBox.Info("请选中要交易的策略，再进行操作！", "提示");
                return;
            }
            #endregion
            // The flag is set before the order query so that the early-failure Stop calls below
            // clear it again.
            YU0KHJ2uME = true;
            #region 拉取当日委托信息
            var qsData = (await QueryStockEntrust.QueryStockOrder());
            if (qsData.ErrorMessage != null)
            {
                // Only this exact timeout text triggers a stop, wait and retry. Any other error
                // stops every checked row and aborts the start.
                if (qsData.ErrorMessage == "初始化mqtrade收到start导查询stock order time_out")//等Mqtrade初始化好，才能重新交易
                {
                    Stop();
                    await Task.Delay(3000);
                    // Retries once MQTrade has had time to initialise. The call is not awaited and
                    // there is no return after it, so execution falls through to the item loop
                    // with the failed qsData.
                    Start();
                }
                else
                {
                    Stop();
                    return;
                }
            }
            #endregion
            #region 交易数据更新
            foreach (var item in qsData.Items)
            {
                TimeMomentumEntrustInfo timeMomentumEntrustInfo = null;
                // Keys are built as market code followed by stock code, while Add and BatchAdd key
                // the dictionary by StockCode alone. A report only updates a row whose StockCode
                // already equals that concatenation.
                var key = item.MarketCode.ToString() + item.StockCode.ToString();
                if (O96K5v7wqf.TryGetValue(key, out timeMomentumEntrustInfo))
                {
                    // Only reports with EntrustType 1 change the per-row totals.
                    if (item.EntrustType == 1)
                    {
                        switch (item.SendType)
                        {
                            #region 回报状态=成交、部分成交
                            case 10:
                                // Deal amounts accumulate across all reports for the day, and the
                                // price keeps the last report seen. MatchDealAmt is reset to 0
                                // further down for every checked row, so these values do not
                                // survive a start.
                                timeMomentumEntrustInfo.MatchDealAmt += item.TransactionBalance;//成交数量
                                timeMomentumEntrustInfo.MatchDealPrice = item.OperatePrice;//成交价格
                                break;
                            #endregion
                            #region 回报状态=拒绝
                            // Rejected reports are deliberately ignored and do not mark the row as
                            // cancelled.
                            case 6:
                                break;
                            #endregion
                                #region 回报状态=已撤、部成已撤、废单、错单
                            case 5:
                            case 15:
                            case 11:
                            case 16:
                                timeMomentumEntrustInfo.IsCancelled = true;//已撤
                                break;
                            #endregion
                        }
                    }
                }
            }
            #endregion
            #region 启动实时订阅报价
            // Every run-time field of a checked row is reset so that ticks, signals and order
            // state from a previous run do not carry over.
            foreach (var item in TimeMomentumEntrustInfos)
            {
                if (item.IsChecked)
                {
                    item.TimeMomentumTradeTypes = "";
                    item.TimeSharings = "";
                    item.ConditionalIssue = "";
                    item.RecentFivePrices = "";
                    item.ClosePrice = "--";
                    item.Duration = "--";
                    item.TimeMomentumEntrustInfos.Clear();
                    item.TimeMomentumTicks.Clear();
                    #region 委托初始化
                    item.EntrustStatus = "";
                    item.ErrorMsg = "";
                    // Order parameters are copied from the panel again on each start, overwriting
                    // any per-row values set at add time, including batch overrides.
                    item.PriceProp = PriceProp;
                    item.PriceOffset = PriceOffset;
                    item.EntrustBalance = EntrustBalance;
                    #endregion

                    #region 初始化标志

                    item.StopBosHappen = false;
                    item.StopBosTrackingLow = 0;
                    item.ConditionalOrderTime = DateTime.MinValue;
                    item.FirstReceiveTime = DateTime.MinValue;
                    item.FirstStopBosHappen = false;
                    item.FirstTrackingLow = 0;
                    item.IsNotSgin = true;
                    item.IsSgin = false;
                    item.IsReentry = false;
                    item.ReentryOpenPrice = 0;
                    item.ReentrySig = false;
                    #endregion
                    #region 交易初始化
                    item.IsCancelled = false;
                    item.MatchDealAmt = 0;
                    item.MatchDealPrice = 0;
                    item.EotFlag = false;
                    #endregion
                    #region N日收盘价和N日最高价
                    if (IsCompareNClosePrice || IsCompareNHighPrice)
                    {
                        var flag = item.CalHisPrice(CompareNClosePriceDays, CompareNHighPriceDays);
                        if (!flag)
                        {
                            item.Status = TimeMomentumStatus.Wrong;
                            Bribebex.WPF.Core.MessageBox.Show(string.Format("计算{0}N日收盘价和N日最高价出错", item.StockCode));
                            // A row whose history lookup failed keeps IsChecked true and Status
                            // Wrong and is not subscribed, so Delete and the blacklist dialog stay
                            // blocked until it is unchecked.
                            continue;
                        }
                    }
                    else
                    {
                        item.ClosePrice = "--";
                        item.Duration = "--";
                        item.CompareNClosePrice = 0;
                        item.CompareNHighPrice = 0;
                    }
                    #endregion

                    item.Sw_Condition = "";
                    item.Sw_Point = "";
                    item.Sw_Price = "";
                    item.Sw_TradeAction = "";
                    item.Status = TimeMomentumStatus.Start;
                    // Unchecking after subscribing is what lets Delete and the blacklist dialog
                    // run again, since both refuse while any row is checked. Stop only cancels
                    // rows that are still checked and in Start status.
                    item.IsChecked = false;
                    QuoteHelper.SubscribeSnapshot(item.StockCode, item.MarketCode, OnSnapshotHandle, MockMode.SnapshotReal, this);
                    item.LogInfo("开启报价订阅", logPath);
                }
            }
            #endregion
            #region 启动监听
            if (IsTimer)
            {
                // Timer interval is the milliseconds left until StopTime; e.g. StopTime 15:00:00
                // and now 14:30:00 gives 1,800,000. If StopTime is already past, the value is zero
                // or negative, and System.Timers.Timer rejects an interval that is not greater
                // than zero.
                cDrKDUNVwB.Interval = (StopTime - DateTime.Now).TotalSeconds * 1000;
                cDrKDUNVwB.Start();
            }
            #endregion

        }
        #endregion
        #region BatchAdd
        /// <summary>
        /// 批量添加
        /// </summary>
        private async void BatchAdd()
        {
            LogHelper.LogInfo("批量添加策略", logPath);
            var viewModel = new TimeMomentumBatchAddingViewModel();
            viewModel.TimeMomentumFactors = TimeMomentumFactors;
            viewModel.PriceProp = this.PriceProp;
            viewModel.PriceOffset = this.PriceOffset;
            viewModel.EntrustBalance = this.EntrustBalance;
            this.WindowManager.ShowDialog(viewModel, null, true);
            if (viewModel.DialogResult == true)
            {
                foreach (var item in viewModel.DataList)
                {
                    TimeMomentumEntrustInfo TimeMomentumEntrustInfo = null;
                    // Duplicates are skipped one at a time, and each duplicate shows its own
                    // message box.
                    if (O96K5v7wqf.ContainsKey(item.StockCode))
                    {
                        Bribebex.WPF.Core.MessageBox.Info("当前产品已存在，不能重复添加！", "提示");
                        continue;
                    }
                    var response = await YJApi.TradeApi.QryContractInfoByProdCodeAsync(new SharpPlus.DataModel.ProdCode
                    {
                        prod_code = item.StockCode
                    });
                    // Codes the contract query does not resolve are skipped silently. Only the
                    // first returned item is used.
                    if (response != null && response.ErrorCode == "0")
                    {
                        TimeMomentumEntrustInfo = new TimeMomentumEntrustInfo();
                        // A value of zero, or Handicap.Many for the price type, in the batch row
                        // means "use the panel default".
                        TimeMomentumEntrustInfo.PriceOffset = item.PriceOffset == 0 ? PriceOffset : item.PriceOffset;
                        TimeMomentumEntrustInfo.StockCode = item.StockCode;
                        TimeMomentumEntrustInfo.StockName = response.Items[0].prod_name;
                        TimeMomentumEntrustInfo.MarketCode = Convert.ToInt32(response.Items[0].market_code);
                        TimeMomentumEntrustInfo.EntrustBalance = item.EntrustAmount == 0 ? EntrustBalance : item.EntrustAmount;
                        TimeMomentumEntrustInfo.TickLength = item.TickLength;
                        TimeMomentumEntrustInfo.ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(response.Items[0].market_code);
                        TimeMomentumEntrustInfo.Status = TimeMomentumStatus.Stop;
                        TimeMomentumEntrustInfo.StockType = response.Items[0].prod_type;
                        TimeMomentumEntrustInfo.PriceProp = item.PriceProp == Handicap.Many ? PriceProp : item.PriceProp;
                        TimeMomentumEntrustInfo.IsChecked = true;
                        //添加风险状况
                        if (WNaKQqvBdp.ContainsKey(TimeMomentumEntrustInfo.StockCode))
                        {
                            TimeMomentumEntrustInfo.RiskStatus = TimeMomentumRiskStatus.Black;
                        }
                    }
                    if (TimeMomentumEntrustInfo == null)
                    {
                        continue;
                    }
                    TimeMomentumEntrustInfos.Add(TimeMomentumEntrustInfo);
                    // TryAdd keeps the first row if a code is repeated within the same batch, but
                    // the list above has already received a second row for it.
                    O96K5v7wqf.TryAdd(TimeMomentumEntrustInfo.StockCode, TimeMomentumEntrustInfo);
                }
            }
        }
        #endregion
        #region OnExportTemp
        /// <summary>
        /// 导出模板
        /// </summary>
        public void OnExportTemp()
        {

            var dtTemp = new DataTable();
            dtTemp.Columns.Add("产品代码", typeof(string));
            dtTemp.Rows.Add("JM1809");
            dtTemp.Rows.Add("sa701");
            Exception ex = null;
            // The template is written next to the executable, replacing any existing file of that
            // name. A failure that sets no exception shows no message.
            if (FileHelper.ExportCSVFile(dtTemp, AppDomain.CurrentDomain.BaseDirectory + "\\产品代码导入模版.csv", out ex, false, true))
            {
                Bribebex.PBOXFAST.Infrastructure.Notification.Success("导出成功");
            }
            else if (ex != null)
            {
                Bribebex.PBOXFAST.Infrastructure.Notification.Error(string.Format("导出失败：{0}", ex.Message));
            }
        }
        #endregion

        #endregion
    }
}
