/*
 * Runs the commands behind the basket auto-import tool: choosing folders, starting and stopping
 * the folder watcher, importing files by hand, adding or stopping TWAP basket items, selecting
 * rows, exporting CSV templates and opening the report window. Each command property builds a new
 * DelegateCommand or AsyncCommand bound to a handler in this class. Added items go into
 * BasketComponentInfos for display, into basketEntrustListImport under oneTimeObjLock, and into
 * the query view model's bag. Deleting and stopping act only on rows whose IsChecked is set. The
 * watcher monitors BasketFilePath, so folders can be changed only while watching is off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Dynamic;
using TORREBEX.Log;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Algorithm;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.WPF.Core;
using static Bribebex.PBOXFAST.Infrastructure.LogHelper;
using static Bribebex.PTrade.Core.FileHelper;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketAutoImportViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        #region 属性
        public bool IsShowHelpDocument
        {
            get { return GetValue<bool>(() => IsShowHelpDocument); }
            set { SetValue<bool>(() => IsShowHelpDocument, value); }
        }
        #endregion

        #region 命令
        /// <summary>
        /// Every read of a command property returns a new command instance, so a binding gets a
        /// fresh object each time it evaluates the property. The handler is always one of the
        /// methods below.
        /// </summary>
        public ICommand SetFilePath
        {
            get
            {
                return new DelegateCommand<string>(OnSetFilePath);
            }
        }

        public ICommand ChangeFileWatchStatus
        {
            get
            {
                return new DelegateCommand(OnChangeFileWatchStatus);
            }
        }

        public ICommand ManualImportCommand
        {
            get
            {
                return new DelegateCommand(OnManualImport);
            }
        }

        public ICommand DeleteComponent
        {
            get
            {
                return new DelegateCommand(OnDeleteComponent);
            }
        }

        public ICommand EntrustCommand
        {
            get
            {
                return new DelegateCommand(OnEntrust);
            }
        }

        public ICommand AllSelectBasketItemCommand
        {
            get
            {
                return new DelegateCommand(OnAllSelectBasketItem);
            }
        }

        public ICommand HelpDocument
        {
            get
            {
                return new DelegateCommand(OnHelpDocument);
            }
        }

        /// <summary>
        /// 设置快速委托命令
        /// </summary>
        public ICommand SetFastEntrust
        {
            get
            {
                return new DelegateCommand(OnSetFastEntrust);
            }
        }
        /// <summary>
        /// 获取模板(CSV)按钮
        /// </summary>
        public ICommand ExprotTempCommand
        {
            get
            {
                return new DelegateCommand(OnExportTemp);
            }
        }
        /// <summary>
        /// 刷新命令
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                // AsyncCommand wraps the Task-returning handler, so the refresh query is awaited
                // and does not run on the UI thread's call stack.
                return new AsyncCommand(RefreshHandler);
            }
        }

        /// <summary>
        /// 独立执行的批量委托中的加载委托命令
        /// </summary>
        public ICommand AddAlgoCommand
        {
            get
            {
                return new DelegateCommand(ImportBasket);
            }
        }

        /// <summary>
        /// 独立执行的批量委托中的终止委托命令
        /// </summary>
        public ICommand StopCommand
        {
            get
            {
                return new DelegateCommand(DelBasket);
            }
        }

        /// <summary>
        /// 报告查询命令
        /// </summary>
        public ICommand QueryCommand
        {
            get
            {
                return new DelegateCommand(QueryReport);
            }
        }
        #endregion
        #region  委托实现
        /// <summary>
        /// 查询委托
        /// </summary>
        private void QueryReport()
        {
            // Opens the report window only if it is not already shown, so repeated clicks do not
            // create a second window over the same view model.
            if (!basketAutoImportQueryViewModel.IsWindowShow)
            {
                WindowManager.ShowWindow(basketAutoImportQueryViewModel, null, true, true);
            }
        }
        /// <summary>
        /// 批量终止委托调用方法
        /// </summary>
        private void DelBasket()
        {
            // ToList takes a snapshot of the checked rows, so the loop does not depend on later
            // changes to BasketComponentInfos. Rows whose AlgoInfo is null are skipped by the
            // null-conditional Stop call.
            var items = BasketComponentInfos.Where(x => x.IsChecked).ToList();
            items.ForEach(
                (item) =>
               {
                   ((Bribebex.PTrade.Algorithm.Algorithm)item.AlgoInfo)?.Stop();
               });
        }

        /// <summary>
        /// 批量加载委托调用方法
        /// </summary>
        private void ImportBasket()
        {
            // In auto-run mode an item cannot be added until both the import folder and the export
            // folder are set. In manual mode no folder check is made.
            if (IsAutoRunMode)
            {
                if (string.IsNullOrEmpty(FileExportPath) || string.IsNullOrEmpty(BasketFilePath))
                {
                    Bribebex.WPF.Core.MessageBox.Info("请先配置文件导入导出目录", "提示");
                    return;
                }
            }
            var run = new AddAlgorithmicViewModel();
            WindowManager.ShowDialog(run, null);
            // Nothing is added unless the dialog is confirmed with a true result. Closing or
            // cancelling it leaves every list unchanged.
            if (run.DialogResult == true)
            {
                // New items start as "未处理" with TWAP and a zero amount when the dialog gave none.
                // EntrustBS is turned into text, then into an int, then into the enum, so its
                // numeric value must match an EntrustBsEnum member.
                BasketImportEntrustInfo item = new BasketImportEntrustInfo()
                {
                    FundAccount = SecuUser.FundAccount,
                    DealFlag = "未处理",
                    IsChecked = isImportChecked,
                    CreateTime = Convert.ToInt32(DateTime.Now.ToString(Constant.DateTimeFormatter)),
                    ExchangeType = run.InputConfirmResponse.ExchangeType,
                    EntrustBs = (EntrustBsEnum)Convert.ToInt32(run.EntrustBS.ToString()),
                    ComponentCode = run.InputConfirmResponse.StockCode,
                    EntrustAmount = run.EntrustAmount ?? 0,
                    EntrustProp = "0",
                    AlgoType = Models.AlgoTypeEnum.TWAP,
                    UserType = UserType.Secu,
                };
                // The algorithm is set up before the item is placed in any list. As a result,
                // anything that reads those lists finds an item that is already initialised.
                InitBizAlgorithm(item);
                // Adds to basketEntrustListImport are made under oneTimeObjLock because that list
                // is shared with other code guarded by the same lock. BasketComponentInfos and the
                // query bag are updated outside the lock.
                lock (oneTimeObjLock)
                {
                    basketEntrustListImport.Add(item);
                }
                BasketComponentInfos.Add(item);
                //篮子正常执行时加载到正在执行里面
                basketAutoImportQueryViewModel.basketImportEntrustBag.Add(item);
            }
        }
        /// <summary>
        /// 刷新业务方法
        /// </summary>
        /// <returns></returns>
        private async Task RefreshHandler()
        {
            await SecuUser.TradeData.QueryEntrustInfo();
        }

        /// <summary>
        /// 处理快捷键：导出委托凭证
        /// </summary>
        /// <param name="shortcut">快捷键命令</param>
        /// <returns>True：有快捷键事件，False：没有相应的快捷键事件</returns>
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            // The check runs on a pool thread. The export is pushed back to the UI thread with
            // Dispatcher.Invoke, which blocks until it finishes, so true is returned only after
            // the export has run. Every other shortcut type returns false.
            return await Task.Factory.StartNew(() =>
            {
                if (shortcut.Type == ShortcutType.Basket_Import_ExportTemp)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        OnExportTemp();
                    });
                    return true;
                }
                return false;
            });
        }
        #endregion
        /// <summary>
        /// 导出空CSV导入用的模板
        /// </summary>
        public void OnExportTemp()
        {
            // Swap mode gets the contract template and every other mode gets the securities
            // template. Exactly one of the two runs.
            if (Global.IsSwapMode)
            {
                this.ExportSwapTemp();
                return;
            }
            this.ExportSecuTemp();
        }
        /// <summary>
        /// 导出空CSV导入用的模板
        /// </summary>
        public void ExportSecuTemp()
        {


            DataTable dt = new DataTable();
            dt.Columns.Add("Contract_ID", typeof(string));
            dt.Columns.Add("交易日期", typeof(string));
            dt.Columns.Add("证券代码", typeof(string));
            dt.Columns.Add("交易市场", typeof(string));
            dt.Columns.Add("报价类型", typeof(string));
            dt.Columns.Add("操作", typeof(string));
            dt.Columns.Add("委托数量", typeof(string));
            dt.Columns.Add("委托价格", typeof(string));
            dt.Columns.Add("委托属性", typeof(string));
            dt.Columns.Add("商品期货交易方式", typeof(string));
            dt.Columns.Add("当前状态", typeof(string));
            dt.Columns.Add("处理结果", typeof(string));
            dt.Columns.Add("资金账号", typeof(string));
            // With holdSingle set, the table has 13 columns. The ten values fill the columns up to
            // "商品期货交易方式", and the status, result and fund account cells are left empty.
            if (holdSingle)
            {
                // The Contract_ID is the first 12 characters of a new GUID. For example,
                // "3f2a9c1e-7b4d-..." gives "3f2a9c1e-7b4", so each exported template gets a
                // different ID.
                dt.Rows.Add(Guid.NewGuid().ToString().Substring(0, 12), "", "", "HS_A", "", "", "", "", "0", "1");
            }
            else
            {
                // In this branch the extra "算法交易" column is added last as the 14th column. The row
                // then gives 14 values, ending with the fund account and "TWAP".
                dt.Columns.Add("算法交易", typeof(string));
                dt.Rows.Add(Guid.NewGuid().ToString().Substring(0, 12), "", "", "HS_A", "", "", "", "", "0", "1", "", "", SecuUser.FundAccount, "TWAP");
            }
            Exception ex;
            if (FileHelper.ExportCSVFile(dt, "委托股票导入模板", out ex, false, true))
            {
                Notification.Success("导出成功！");
            }
            else
            {
                // If the export fails and no exception is returned, the user sees no message at
                // all.
                if (ex != null)
                    Notification.Error(string.Format("导出失败：{0}", ex.Message));
            }
        }

        /// <summary>
        /// 导出空CSV导入用的模板
        /// </summary>
        public void ExportSwapTemp()
        {


            DataTable dt = new DataTable();
            dt.Columns.Add("Contract_ID", typeof(string));
            dt.Columns.Add("交易日期", typeof(string));
            dt.Columns.Add("契约代码", typeof(string));
            dt.Columns.Add("交易市场", typeof(string));
            dt.Columns.Add("操作", typeof(string));
            dt.Columns.Add("委托数量", typeof(string));
            dt.Columns.Add("委托价格", typeof(string));
            dt.Columns.Add("委托属性", typeof(string));
            dt.Columns.Add("商品期货交易方式", typeof(string));
            dt.Columns.Add("算法交易", typeof(string));
            dt.Columns.Add("当前状态", typeof(string));
            dt.Columns.Add("处理结果", typeof(string));
            dt.Columns.Add("资金账号", typeof(string));
            dt.Columns.Add("交易账户", typeof(string));
            dt.Columns.Add("投机套保", typeof(string));
            dt.Columns.Add("开平仓", typeof(string));
            // Sixteen values fill all sixteen columns: the contract ID goes to the fund account
            // column, and "投机" and "开" land in the hedge-flag and open-close columns.
            dt.Rows.Add(Guid.NewGuid().ToString().Substring(0, 12), "", "", "HS_A", "0", "", "", "0", "1", "", "", "", SwapUser.TradeData.ContractInfo.ContractId, "", "投机", "开");
            Exception ex;
            if (FileHelper.ExportCSVFile(dt, "委托期权导入模板", out ex, false, true))
            {
                Notification.Success("导出成功！");
            }
            else
            {
                if (ex != null)
                    Notification.Error(string.Format("导出失败：{0}", ex.Message));
            }
        }

        /// <summary>
        /// 设置文件路径
        /// </summary>
        /// <param name="type">Export：导入路径；其他：导出路径</param>
        public void OnSetFilePath(string type)
        {
            //先判断有没有开启监控
            if (this.fileSystemWatcher.EnableRaisingEvents)
            {
                Bribebex.WPF.Core.MessageBox.Error("监控已开启，不能重新选择，请先关闭监控再设置文件路径", "提示");
                return;
            }
            try
            {

                var folder = new System.Windows.Forms.FolderBrowserDialog();
                folder.Description = "请选择文件夹";
                if (folder.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (!string.IsNullOrEmpty(folder.SelectedPath))
                    {
                        // "Export" stores the chosen folder in BasketFilePath, the folder the
                        // watcher monitors. Any other value stores it in FileExportPath. In both
                        // cases the choice is rejected if it equals the other path.
                        if (type == "Export")
                        {
                            if (folder.SelectedPath.Equals(FileExportPath))
                            {
                                Bribebex.WPF.Core.MessageBox.Error("导出地址与导入地址相同，导入地址保持不变", "提示");
                                return;
                            }
                            BasketFilePath = folder.SelectedPath;
                        }
                        else
                        {
                            if (folder.SelectedPath.Equals(BasketFilePath))
                            {
                                Bribebex.WPF.Core.MessageBox.Error("导出地址与导入地址相同，导入地址保持不变", "提示");
                                return;
                            }
                            FileExportPath = folder.SelectedPath;
                        }
                    }
                    else
                    {
                        Bribebex.WPF.Core.MessageBox.Error("请选择文件夹路径", "提示");
                        return;
                    }
                }

            }
            catch (System.Exception ex)
            {
                // If the dialog throws, the method returns here, so neither the user settings nor
                // the global settings are saved.
                Bribebex.WPF.Core.MessageBox.Error(string.Format("文件设置异常，请刷新修改或者在一级账号中接收csm文件并打开查看，异常信息：{0}", ex.Message), "提示");
                return;
            }

            // This is reached after a successful choice and also when the dialog is cancelled. In
            // both cases the current paths are saved again.
            SaveUserPara();
            Global.Save();
        }
        /// <summary>
        /// 文件操作监控状态
        /// </summary>
        public void OnChangeFileWatchStatus()
        {
            // If CheckPath fails, the watcher state is left unchanged and only a log entry is
            // written.
            if (!CheckPath())
            {
                LogHelper.LogInfo("暂停导入盯盘", "导入盯盘");
                return;
            }
            fileSystemWatcher.Path = BasketFilePath;
            // The path is set before the toggle, so a watcher that is being switched on always
            // monitors the current BasketFilePath. The same call both starts and stops watching.
            fileSystemWatcher.EnableRaisingEvents = !fileSystemWatcher.EnableRaisingEvents;
            if (fileSystemWatcher.EnableRaisingEvents)
            {
                // The export file is opened once and then stays open. isExportFileOpen keeps later
                // toggles from opening it again.
                if (!isExportFileOpen) isExportFileOpen = InitExportFile();
                WatchStatus = true;
                LogHelper.LogInfo("开启导入盯盘", "导入盯盘");
                //有可能存在监控开启时之前有未导入的文件没有导入，立刻执行一次导入
                DealExistFile();
                // A status file with the start time is written into the watched folder after the
                // existing files have been processed.
                System.IO.File.WriteAllText(BasketFilePath + "\\" + "导入管理_盯盘状态.CSM", $"盯盘开启时间：[{DateTime.Now}]", Encoding.Default);
                _timer.Start();
                return;
            }
            WatchStatus = false;
            _timer.Stop();
            LogHelper.LogInfo("结束导入盯盘", "导入盯盘");
            // When watching stops, a record file is written only if isShowDetail is set.
            if (isShowDetail)
            {
                basketRecordService.CreateRecordFile();
            }
        }
        /// <summary>
        /// 手动导入已存在的文件
        /// </summary>
        public void OnManualImport()
        {
            if (string.IsNullOrEmpty(BasketFilePath))
            {
                Bribebex.WPF.Core.MessageBox.Error("请先设置导入路径", "提示");
                return;
            }
            // If the backup folder cannot be created, the failure is only logged and the import
            // still goes ahead.
            bool bStatus = this.CreateDirectory(importBackPath);
            if (!bStatus)
            {
                LogHelper.LogInfo("文件备份文件夹不存在，创建失败", "手动导入");
            }
            DirectoryInfo dir = new DirectoryInfo(BasketFilePath);
            var files = dir.GetFiles("*.csv");
            DealExistFile();
        }
        /// <summary>
        /// 删除选中的(内存删除)
        /// </summary>
        public void OnDeleteComponent()
        {
            // Removing row i moves the next row into index i. The i-- makes the loop check that
            // index again, so no checked row is skipped. Each removed row's algorithm is stopped
            // before the row leaves basketEntrustListImport and BasketComponentInfos. The query
            // bag is not touched.
            for (var i = 0; i < BasketComponentInfos.Count; i++)
            {
                // 删除选中的
                if (BasketComponentInfos[i].IsChecked)
                {
                    //先终止委托，在移除列表
                    ((Bribebex.PTrade.Algorithm.Algorithm)BasketComponentInfos[i].AlgoInfo)?.Stop();
                    basketEntrustListImport.Remove(BasketComponentInfos[i]);
                    BasketComponentInfos.Remove(BasketComponentInfos[i]);
                    i--; // 索引值重置
                }
            }
            // The select-all flag is cleared after deletion, so the header state does not claim
            // that the remaining rows are all selected.
            IsAllSelect = false;
        }
        /// <summary>
        /// 全选/全不选
        /// </summary>
        public void OnAllSelectBasketItem()
        {
            // Copies the current IsAllSelect value onto every row. The same command therefore
            // selects all rows or clears all of them, depending on that flag.
            foreach (var item in BasketComponentInfos)
            {
                item.IsChecked = IsAllSelect;
            }
        }
    }

}
