/*
 * Bindable state and commands for a time-momentum trading panel. They add, delete and stop rows,
 * edit a blacklist, refresh the selected query plugin and export an import template. Each row
 * lives in two places, kept in step by Add and Delete: the bound TimeMomentumEntrustInfos
 * collection and mTaskRunEntrustDatas, which is keyed by stock code. The blacklist sits in
 * mSerialBlacklist, also keyed by stock code, and sets every row's RiskStatus when it is added or
 * when the blacklist dialog is confirmed. The blacklist dialog and Delete both refuse to run while
 * any row is checked, and Add creates new rows already checked.
 */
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
            // Add copies this value into each new row's EntrustBalance, so changing it later does
            // not affect rows already added.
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
                SetValue(() => IsTimer, value, () => {
                    // The callback stamps a time only when YJApi.IsLogin is true. Turning the
                    // timer on records StartTime, and turning it off records StopTime; while
                    // logged out, neither time moves.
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
                // Each read of a command property builds a new DelegateCommand, so no command
                // object is shared between bindings.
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
                // Selecting a stock goes through EntrustAlgorithmAdd rather than the Add method
                // below.
                return new DelegateCommand(() => EntrustAlgorithmAdd());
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
                return new DelegateCommand(() => StartTrade());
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
                return new DelegateCommand(() => EntrustAlgorithmImport());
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
                return new DelegateCommand(() => QueryTimePlanConfig());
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
                return new DelegateCommand(() => StartSelectTrade());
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
            // The blacklist can only be edited when no row is checked. For example, with three
            // rows of which one is checked, the dialog is not opened.
            if (TimeMomentumEntrustInfos.Where(kv => kv.IsChecked).Count() > 0)
            {
                Bribebex.WPF.Core.MessageBox.Info("请停止所有策略交易再操作！", "提示");
                return;
            }
            LogHelper.LogInfo("打开黑名单窗口", logPath);
            var taskViewModel = new TimeMomentBlacklistSetViewModel();
            // The dialog works on its own collection built from the dictionary values. Rows added
            // to or removed from that collection leave mSerialBlacklist untouched unless the user
            // confirms with OK.
            taskViewModel.TimeMomentBlackInfos = new ObservableCollection<TimeMomentBlackInfo>(mSerialBlacklist.Values);
            this.WindowManager.ShowDialog(taskViewModel, null, true);
            if (taskViewModel.DialogResult == true)
            {
                // On OK the dictionary is rebuilt from the dialog. A repeated StockCode makes
                // Dictionary.Add throw if mSerialBlacklist is a Dictionary.
                mSerialBlacklist.Clear();
                foreach (var item in taskViewModel.TimeMomentBlackInfos)
                {
                    mSerialBlacklist.Add(item.StockCode, item);
                }
                // Every row's RiskStatus is recomputed, so a code taken off the list in the dialog
                // goes back to None. For example, removing code A turns A's row from Black to
                // None, while rows still listed stay Black.
                foreach (var item in TimeMomentumEntrustInfos)
                {
                    if (mSerialBlacklist.ContainsKey(item.StockCode))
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
            // This message is logged whether the dialog ended with OK or not.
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
            // The refresh is delegated entirely to whichever query plugin is currently selected in
            // Plugin.
            await this.Plugin.OnRefresh();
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
            // The confirmed input is cleared when no stock is selected or the typed text no longer
            // equals the selected ProdCode. For example, editing the code after picking a stock
            // drops the earlier confirmation, which leaves Add with nothing to add.
            if (SelectedStock == null || Text != SelectedStock.ProdCode)
            {
                ResetResponse();
            }
        }
        #endregion
        #region Selected
        #endregion
        #region Add
        /// <summary>
        /// 添加
        /// </summary>
        private void Add()
        {
            // Add works only from the confirmed input in mInputConfirmResponse. Without one it
            // returns silently, with no message.
            if (mInputConfirmResponse == null)
            {
                return;
            }
            int tickLength = 0;
            // The duplicate check uses the dictionary keyed by stock code, so the same code cannot
            // appear twice in the rows.
            if (mTaskRunEntrustDatas.ContainsKey(mInputConfirmResponse.StockCode))
            {
                Bribebex.WPF.Core.MessageBox.Info("当前产品已存在，不能重复添加！", "提示");
                return;
            }
            if (TimeMomentumFactors.Count > 0)
            {
                // With factors whose TimeLine values are 3, 5 and 10, the row gets TickLength 10.
                // With no factors it stays 0.
                tickLength = TimeMomentumFactors.Select(kv => kv.TimeLine).Max();//添加时采用状态转换因子的最大值
            }
            // The new row captures the current PriceOffset, PriceProp and EntrustBalance. It
            // starts in Stop status and is checked, and its market code is derived from the
            // exchange type.
            TimeMomentumEntrustInfo timeMomentumEntrustInfo = new TimeMomentumEntrustInfo
            {
                StockCode = mInputConfirmResponse.StockCode,
                StockName = mInputConfirmResponse.StockName,
                ExchangeType = mInputConfirmResponse.ExchangeType,
                MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(mInputConfirmResponse.ExchangeType),//市场代码
                PriceOffset = PriceOffset,
                Status = TimeMomentumStatus.Stop,
                PriceProp = PriceProp,
                EntrustBalance = EntrustBalance,
                TickLength = tickLength,
                IsChecked = true,
                StockType = mInputConfirmResponse.StockType
            };
            //添加风险状况
            if (mSerialBlacklist.ContainsKey(timeMomentumEntrustInfo.StockCode))
            {
                timeMomentumEntrustInfo.RiskStatus = TimeMomentumRiskStatus.Black;
            }
            // The row is added to both the bound collection and the dictionary under its stock
            // code, which keeps the two stores matching.
            TimeMomentumEntrustInfos.Add(timeMomentumEntrustInfo);
            mTaskRunEntrustDatas.TryAdd(timeMomentumEntrustInfo.StockCode, timeMomentumEntrustInfo);
            if (IsCompareNClosePrice || IsCompareNHighPrice)
            {
                // Historical prices are computed only when at least one N-day comparison is
                // enabled. If the calculation fails, the row stays in both stores but is marked
                // Wrong and a message names its code.
                var calculated = timeMomentumEntrustInfo.CalHisPrice(CompareNClosePriceDays, CompareNHighPriceDays);
                if (!calculated)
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
            // Like the blacklist dialog, deletion is refused while any row is checked.
            if (TimeMomentumEntrustInfos.Where(kv => kv.IsChecked).Count() > 0)
            {
                Bribebex.WPF.Core.MessageBox.Info("请停止所有策略交易再操作！", "提示");
                return;
            }
            // The bound collection is replaced with a new object holding the dictionary entries
            // whose IsChecked is false. The dictionary is then cleared and refilled from that
            // collection, so both stores hold the same rows afterwards.
            TimeMomentumEntrustInfos = new ObservableCollection<TimeMomentumEntrustInfo>(mTaskRunEntrustDatas.Values.Where(kv => !kv.IsChecked).ToList());
            mTaskRunEntrustDatas.Clear();
            foreach (var item in TimeMomentumEntrustInfos)
            {
                mTaskRunEntrustDatas.TryAdd(item.StockCode, item);
            }
            // The select-all flag is reset because the row set has just been replaced.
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
            IsTradeStarted = false;
            // IsTradeStarted is cleared before the rows are stopped.
            RuningStatus();
        }
        #region RuningStatus
        /// <summary>
        /// 运行状态
        /// </summary>
        private void RuningStatus()
        {
            LogHelper.LogInfo("停止交易执行", "状态转换交易");
            // The error timer is stopped before any subscription is cancelled.
            mErrorTimer.Stop();
            foreach (var item in TimeMomentumEntrustInfos)
            {
                // Every running row is unsubscribed, checked or not, since a start may uncheck the
                // rows it starts.
                if (item.Status == TimeMomentumStatus.Start)
                {
                    QuoteHelper.CancelSubscribeSnapshot(item.StockCode, item.MarketCode, this);
                    // Buffered ticks are discarded and the status moves to Stop. Only rows in
                    // Start status are touched, so calling Stop a second time leaves
                    // already-stopped rows unchanged.
                    item.TimeMomentumTicks.Clear();
                    item.Status = TimeMomentumStatus.Stop;
                }
            }
            LogHelper.LogInfo("结束执行交易停", "状态转换交易");
        }
        #endregion
        #endregion
        #region Start
        #endregion
        #region BatchAdd
        #endregion
        #region OnExportTemp
        /// <summary>
        /// 导出模板
        /// </summary>
        public void OnExportTemp()
        {

            // The template is a single-column table with a header and two sample product codes, as
            // an example of the expected import layout.
            var dtTemp = new DataTable();
            dtTemp.Columns.Add("产品代码", typeof(string));
            dtTemp.Rows.Add("JM1809");
            dtTemp.Rows.Add("sa701");
            Exception ex = null;
            // The file is written under the application's base directory with a fixed name, so
            // each export overwrites the location of the previous template.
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
