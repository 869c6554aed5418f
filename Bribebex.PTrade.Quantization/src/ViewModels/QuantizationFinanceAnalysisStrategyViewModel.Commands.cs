/*
 * Command handlers for a strategy screening view: they start or stop two background monitoring
 * jobs, run a query, export results to tab-separated files, open strategy dialogs and filter a
 * stock list by code. The monitor handlers use string flags, where "1" stops the job, "0" or "3"
 * starts it, and any other value does nothing; each sets its flag to "2" on the UI thread before
 * handing work to a Task.Run worker. Queries and both exports share IsIdle so only one runs at a
 * time; the exports restore it themselves, but QueryCommand leaves it false for its worker. After
 * any accepted strategy dialog, InitStrategy reloads the list and UpdateStrategyDetails reselects
 * a strategy by key.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PTrade.Quantization.ViewModels;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Quantization;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;



namespace Bribebex.PTrade.Quantization.ViewModels
{
    public partial class QuantizationFinanceAnalysisStrategyViewModel : Plugin
    {
        /// <summary>
        /// 导出命令
        /// </summary>
        public DelegateCommand<FinanceStrategyInfo> StrategyExportCommand
        {
            // Each read of this property builds a new command that passes the bound
            // FinanceStrategyInfo to Email, so bindings never share one instance.
            get { return new DelegateCommand<FinanceStrategyInfo>(Email); }
        }

        private void CleanCommand()
        {
            // The collection is emptied first so the refresh starts from an empty list.
            DisclosureQuarterInfos.Clear();
            RefreshDisclosureQuarterInfos(false);
        }
        private void MonitorCommand()
        {
            //启动监控
            if (MonitorState == "1")
            {
                // The flag becomes "2" before the stop task is queued, so a second click while it
                // runs matches neither branch and is ignored.
                MonitorState = "2";
                MonitorPrompt = "取消监控自动获取策略条件";
                Task.Run(() => StopTrade());
            }
            else if (MonitorState == "0" ||   // 正常状况下
                      MonitorState == "3")        // 全部监控的时候
            {
                // Starting needs a selected quarter with a non-null YQ; without one the error is
                // shown and MonitorState and the prompt stay as they were.
                if (CurDisclosureQuarterInfo == null || CurDisclosureQuarterInfo.YQ == null)
                {
                    Bribebex.WPF.Core.MessageBox.Error("请先选择公布的季度数据，再启动监控披露数据。", ProductConst.RELEASE_INFO);
                    return;
                }

                MonitorState = "2";
                MonitorPrompt = "取消监控自动获取披露数据";
                Task.Run(() => ExecFinanceStrategy());
            }
        }

        private void MonitorDisclosureCommand()
        {
            //启动监控
            if (DisclosureState == "1")
            {
                // Same toggle as MonitorCommand, but on DisclosureState and with no selection
                // needed before starting.
                DisclosureState = "2";
                DisclosurePrompt = "手动获取最新基本面数据(沪深京A股上年度的数据)";
                Task.Run(() => StopExecFinanceStrategy());
            }
            else if (DisclosureState == "0" ||   // 正常状况下
                     DisclosureState == "3")        // 全部监控的时候
            {
                DisclosureState = "2";
                DisclosurePrompt = "监控自动获取披露数据(沪深京A股上年度的数据)";
                Task.Run(() => GenJsonFinanceStrategy());
            }
        }

        private void DisclosureCommand()
        {
            StrategyTimer(0);
        }
        private void RefreshCommand()
        {
            ClearAll();
        }
        private void QueryCommand()
        {
            // A second click while a query or export is running returns here without doing
            // anything.
            if (IsIdle == false)
            {
                return;
            }
            // IsIdle is not set back to true in this method, so query and export commands stay
            // blocked until QueryProcess or other code restores it.
            IsIdle = false;
            QueryPrompt = "正在获取数据，请稍候...";
            Task.Run(() => QueryProcess());

        }
        private void DownloadCommand()
        {
            // The empty check runs before the IsIdle check, so the message appears even while
            // another job is busy.
            if (DisclosureDataInfos.Count <= 0)
            {
                Bribebex.WPF.Core.MessageBox.Error("无数据可供下载。", ProductConst.RELEASE_INFO);
                return;
            }
            // IsIdle serializes queries and exports; it is reset when the export ends,
            // including a cancelled dialog.
            if (!IsIdle)
            {
                return;
            }
            IsIdle = false;

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "导出文本文件";
            saveFileDialog.Filter = "文本文件|*.txt|Excel文件|*.xls|所有文件|*.*";
            // The default name is the current date as yyyyMMdd, an underscore and a fixed label,
            // always ending in .txt whichever filter is chosen.
            saveFileDialog.FileName = string.Format(@"{0}_{1}.txt", DateTime.Now.ToString("yyyyMMdd"), "绩差股债务结构不合理");
            saveFileDialog.RestoreDirectory = true;
            StreamWriter objIostream = null;
            try
            {
            // ShowDialog returns false or null when the dialog is cancelled; nothing is written
            // and control goes straight to finally, which frees IsIdle.
            if (saveFileDialog.ShowDialog() == true)
            {
                // The file is written as GB2312 so the Chinese headers and names open correctly in
                // tools expecting that encoding.
                objIostream = new StreamWriter(new FileStream(saveFileDialog.FileName, FileMode.Create), Encoding.GetEncoding("gb2312"));
                // CurExportType picks the column layout; any value other than "1", "2" or "3"
                // still creates the file, leaves it empty and shows the success message.
                if (CurExportType == "1")
                {
                    string str = "代码\t名称\t总数";
                    objIostream.WriteLine(str);
                    foreach (DisclosureData data in DisclosureDataInfos)
                    {
                        str = data.StockCode + "\t" + data.StockName;
                        objIostream.WriteLine(str);
                    }
                }
                else if (CurExportType == "2")
                {
                    string str = "代码\t名称\t备注";
                    objIostream.WriteLine(str);
                    foreach (DisclosureData data in DisclosureDataInfos)
                    {
                        str = data.StockCode + "\t" + data.StockName + "\t" + data.Summary;
                        objIostream.WriteLine(str);
                    }
                }
                else if (CurExportType == "3")
                {
                    string str = "代码\t名称\t备注\t本期净资产\t上期净资产\t本期净资产增长率\t上期净资产增长率\t本期营业收入\t上期营业收入\t本期营业收入增长率\t上期营业收入增长率\t本期净利润\t上期净利润\t本期净利润增长率\t上期净利润增长率\t本期净资产收益率\t上期净资产收益率\t本期现金流\t上期现金流\t最新营收增长率\t最新净利润增长率";
                    objIostream.WriteLine(str);
                    foreach (DisclosureData data in DisclosureDataInfos)
                    {
                        // Each figure string is expected to hold slash-separated parts; a
                        // current-period field with fewer than three parts, or a prior-period
                        // field with fewer than two, throws IndexOutOfRangeException.
                        string[] arr = data.CurrentNaps.Split('/');
                        string[] arr1 = data.PreNaps.Split('/');
                        string[] arr2 = data.CurrentNapsGrow.Split('/');
                        string[] arr3 = data.PreNapsGrow.Split('/');
                        string[] arr4 = data.OperatingRevenue.Split('/');
                        string[] arr5 = data.PreOperatingRevenue.Split('/');
                        string[] arr6 = data.OperatingRevenueGrow.Split('/');
                        string[] arr7 = data.PreOperatingRevenueGrow.Split('/');
                        string[] arr8 = data.NetProfit.Split('/');
                        string[] arr9 = data.PreNetProfit.Split('/');
                        string[] arr10 = data.NetProfitGrow.Split('/');
                        string[] arr11 = data.PreNetProfitGrow.Split('/');
                        string[] arr12 = data.ROE.Split('/');
                        string[] arr13 = data.PreROE.Split('/');
                        string[] arr14 = data.CashFlow.Split('/');
                        string[] arr15 = data.PreCashFlow.Split('/');
                        // Each current-period field adds its first three parts and each
                        // prior-period field its first two, and extra parts are dropped; "1/2/3/4"
                        // gives 1, 2 and 3. With the two trailing growth values a row holds 45
                        // tab-separated values.
                        str = data.StockCode + "\t" + data.StockName + "\t" + data.Summary + "\t" + arr[0] + "\t" + arr[1] + "\t" + arr[2] + "\t" + arr1[0] + "\t" + arr1[1] + "\t" + arr2[0] + "\t" + arr2[1] + "\t" + arr2[2] + "\t" + arr3[0] + "\t" + arr3[1] + "\t" + arr4[0] + "\t" + arr4[1] + "\t" + arr4[2] + "\t" + arr5[0] + "\t" + arr5[1] + "\t" + arr6[0] + "\t" + arr6[1] + "\t" + arr6[2] + "\t" + arr7[0] + "\t" + arr7[1] + "\t" + arr8[0] + "\t" + arr8[1] + "\t" + arr8[2] + "\t" + arr9[0] + "\t" + arr9[1] + "\t" + arr10[0] + "\t" + arr10[1] + "\t" + arr10[2] + "\t" + arr11[0] + "\t" + arr11[1] + "\t" + arr12[0] + "\t" + arr12[1] + "\t" + arr12[2] + "\t" + arr13[0] + "\t" + arr13[1] + "\t" + arr14[0] + "\t" + arr14[1] + "\t" + arr14[2] + "\t" + arr15[0] + "\t" + arr15[1] + "\t" + data.OperatingRevenueGrowLast + "\t" + data.NetProfitGrowLast;

                        objIostream.WriteLine(str);
                    }
                }
                // Close flushes the data before the success message; if a write throws, no message
                // appears, and finally still disposes the writer and frees IsIdle.
                objIostream.Close();
                Bribebex.WPF.Core.MessageBox.Info("下载成功。", "提醒");
            }
            }
            finally
            {
                // The writer is null when the dialog was cancelled or the file could not be
                // opened; disposing a writer that Close already closed is harmless.
                if (objIostream != null)
                {
                    objIostream.Dispose();
                }
                IsIdle = true;
            }

        }
        private void DownloadBasicDataCommand()
        {

            // A null collection is treated like an empty one here, so the message appears instead
            // of an exception.
            if (DisclosureBasicDataInfos == null || DisclosureBasicDataInfos.Count <= 0)
            {
                Bribebex.WPF.Core.MessageBox.Error("无数据可供下载。", ProductConst.RELEASE_INFO);
                return;
            }
            if (!IsIdle)
            {
                return;
            }
            IsIdle = false;

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "导出文本文件";
            saveFileDialog.Filter = "文本文件|*.txt|Excel文件|*.xls|所有文件|*.*";
            saveFileDialog.FileName = string.Format(@"{0}_{1}.txt", DateTime.Now.ToString("yyyyMMdd"), "财务数据");
            saveFileDialog.RestoreDirectory = true;
            StreamWriter objIostream = null;
            try
            {
            if (saveFileDialog.ShowDialog() == true)
            {
                objIostream = new StreamWriter(new FileStream(saveFileDialog.FileName, FileMode.Create), Encoding.GetEncoding("gb2312"));

                string str = "中文名称	每股净资产	净资产增长率	营业收入	营业收入增长率	净利润(元)	净利润增长率	净资产收益率   每股经营现金流	每股净利润";
                objIostream.WriteLine(str);
                foreach (DisclosureBasicData data in DisclosureBasicDataInfos)
                {
                    // CurrentNapsGrow and OperatingRevenue are rounded to two decimals, so 3.14159
                    // becomes "3.14"; NetProfit is written in exponent notation, and the other
                    // values use their default ToString.
                    str = (data.Percent) + "\t" + data.CurrentNaps + "\t" + data.CurrentNapsGrow.ToString("#0.00") + "\t"   +
                    data.OperatingRevenue.ToString("#0.00") + "\t" + data.OperatingRevenueGrow + "\t" +   
                    data.NetProfit.ToString("#0.00E+0")  + "\t" + data.NetProfitGrow + "\t" +    
                    data.ROE + "\t" + data.CashFlow + "\t" + data.NetProfitRatio;

                    objIostream.WriteLine(str);
                }
                objIostream.Close();
                Bribebex.WPF.Core.MessageBox.Info("下载成功。", "提醒");
            }
            }
            finally
            {
                if (objIostream != null)
                {
                    objIostream.Dispose();
                }
                IsIdle = true;
            }

        }
        /// <summary>
        /// 导入操作
        /// </summary>
        private void ImportCommand()
        {
            // The view model is resolved by its string key; the dialog result is ignored, so the
            // list is reloaded even when the dialog is cancelled.
            ImportFinancelAnalysisStrategySettingViewModel jVm = Bribebex.WPF.Core.IoC.Get<ImportFinancelAnalysisStrategySettingViewModel>("ImportFinancelAnalysisStrategySettingViewModel");
            WindowManager.ShowDialog(jVm);

            // The current key is captured before the refresh so the same strategy can be
            // reselected afterwards; with no strategy selected an empty key is used.
            string str = this.CurStrategyInfo == null ? "" : this.CurStrategyInfo.StrategyKey;
            InitStrategy();
            // InitStrategy rebuilds the strategy list first, so the key captured above can be
            // found in the new list.
            UpdateStrategyDetails(str);
        }

        /// <summary>
        /// 新增操作
        /// </summary>
        private void AddCommand()
        {
            // OperateType "1" opens the dialog in create mode with blank key, name and mark.
            AddFinancelAnalysisStrategyNameViewModel jVm = Bribebex.WPF.Core.IoC.Get<AddFinancelAnalysisStrategyNameViewModel>("AddFinancelAnalysisStrategyNameViewModel");
            jVm.OperateType = "1";
            jVm.StrategyKey = "";
            jVm.StrategyName = "";
            jVm.StrategyMark = "";
            // The current screening conditions go to the dialog so the new strategy can take them
            // with it.
            jVm.ScreenConditionDataInfos = ScreenConditionDataInfos;
            bool? dialogResult = WindowManager.ShowDialog(jVm);
            // The list is refreshed only when the dialog is accepted; the key is read back from
            // the dialog after it closes, since it started out empty.
            if (dialogResult == true)
            {
                InitStrategy();
                // The conditions are cleared only after the dialog has used them, and the
                // selection is reset so UpdateStrategyDetails can load the chosen strategy.
                ScreenConditionDataInfos.Clear();
                this.CurStrategyInfo = null;
                UpdateStrategyDetails(jVm.StrategyKey);
            }
        }
        /// <summary>
        /// 编辑操作
        /// </summary>
        private void EditCommand()
        {
            if (CurStrategyInfo == null)
            {
                Bribebex.WPF.Core.MessageBox.Error("请先指定策略以便编辑。", ProductConst.RELEASE_INFO);
                return;
            }
            AddFinancelAnalysisStrategyNameViewModel jVm = Bribebex.WPF.Core.IoC.Get<AddFinancelAnalysisStrategyNameViewModel>("AddFinancelAnalysisStrategyNameViewModel");
            // OperateType "2" opens edit mode with the selected strategy's key, name and mark;
            // unlike AddCommand, no screening conditions are passed.
            jVm.OperateType = "2";
            jVm.StrategyKey = this.CurStrategyInfo.StrategyKey;
            jVm.StrategyName = this.CurStrategyInfo.StrategyName;
            jVm.StrategyMark = this.CurStrategyInfo.StrategyMark;
            bool? dialogResult = WindowManager.ShowDialog(jVm);
            if (dialogResult == true)
            {
                InitStrategy();
                ScreenConditionDataInfos.Clear();
                this.CurStrategyInfo = null;
                UpdateStrategyDetails(jVm.StrategyKey);
            }
        }
        /// <summary>
        /// 定向查看后的过滤
        /// </summary>
        private void FilterStock()
        {
            if (DisclosureStockDataList.Count > 0)
            {
                List<DisclosureStockData> listSource = DisclosureStockDataList.ToList();
                if (CurStockCode != null)
                {
                    // Matching is a case-sensitive substring test on the code, so "600" matches
                    // both "600519" and "300600"; an empty CurStockCode keeps every row, and null
                    // skips filtering.
                    listSource = listSource.FindAll(t => t.StockCode.Contains(CurStockCode));
                }
                // A new collection is assigned rather than changing the source, so DisclosureStockDataList
                // stays intact for later filters.
                DisclosureStockDataInfos = new ObservableCollection<DisclosureStockData>(listSource);
            }
            else
            {
                // When there is no source data, a new empty collection replaces whatever an
                // earlier filter left in view.
                DisclosureStockDataInfos = new ObservableCollection<DisclosureStockData>();
            }
            
        }
    }

}
