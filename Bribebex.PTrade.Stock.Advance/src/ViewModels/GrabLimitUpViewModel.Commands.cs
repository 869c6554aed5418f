/*
 * Edits, saves and runs the limit-up grab tool's settings and its watch lists. SetParameter opens
 * a settings dialog. If the user confirms, it copies the values onto _parameter, refreshes the
 * view and then calls SaveParameter, which writes one value per field under
 * FIELD_INI_SECTION_PARAM. The command properties hand the UI wrappers around the private handlers
 * below. The handlers share the monitor dictionaries and MonitorInfos, guarded by _monitorLock,
 * and CustomMonitorInfos, whose adds and removes here take _customLock. They also share
 * _customMonitorInfoDict and _forbidCodeInfoDict, both keyed by stock code.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 抢板配置编辑视图
    /// </summary>
    public partial class GrabLimitUpViewModel : ToolPlugin
    {
        #region private方法

        #region 基础方法

        #endregion

        #region 参数设置功能
        /// <summary>
        /// 启动配置模块
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] 
protected override void SetParameter()
        {
            // The dialog's values are read back only when ShowDialog returns true. A false or null
            // result skips every assignment and the save, so _parameter keeps its old values.
            GrabLimitUpConfigViewModel viewModel = new GrabLimitUpConfigViewModel(_parameter, false);
            if (true == base.WindowManager.ShowDialog(viewModel))
            {
                //更新排序逻辑
                bool isChangeSort = ((_parameter.UpDownPercent != viewModel.UpDownPercent)
                    || (_parameter.GEMUpDownPercent != viewModel.GEMUpDownPercent));

                //保存参数
                _parameter.UpDownPercent = viewModel.UpDownPercent;
                // isChangeSort is computed before either percentage is overwritten, so it compares
                // old values with new ones. If the comparison moved below these assignments, it
                // would always be false.
                _parameter.GEMUpDownPercent = viewModel.GEMUpDownPercent;
                _parameter.EntrustBalance = viewModel.EntrustBalance;
                _parameter.EntrustHandicap = viewModel.EntrustHandicap;
                // A blank offset in the dialog is stored as 0. For example, a null HandicapOffset
                // becomes 0 here and is saved as 0.
                _parameter.HandicapOffset = viewModel.HandicapOffset ?? 0;
                _parameter.SplitType = viewModel.SplitType;
                _parameter.EntrustConfirm = viewModel.EntrustConfirm;
                _parameter.ReEntrustConfirm = viewModel.ReEntrustConfirm;

                //自动下单配置
                _parameter.IsAutoEntrust = viewModel.IsAutoEntrust;
                // The begin and end times are copied as given. Nothing here checks that BeginTime
                // comes before EndTime.
                _parameter.BeginTime = viewModel.BeginTime;
                _parameter.EndTime = viewModel.EndTime;
                // The trigger type is stored together with both bid-one thresholds, balance and
                // amount. Both thresholds are kept whatever the type is.
                _parameter.AutoEntrustTriggerType = viewModel.AutoEntrustTriggerType;
                _parameter.BidOneBalance = viewModel.BidOneBalance;
                _parameter.BidOneAmount = viewModel.BidOneAmount;
                _parameter.AutoWithdrawWaitTime = viewModel.AutoWithdrawWaitTime;
                // ClosureAmount and ClosureBalance are both copied whatever ClosureValueType
                // holds, so switching type later still finds the other value.
                _parameter.ClosureValueType = viewModel.ClosureValueType;
                _parameter.ClosureAmount = viewModel.ClosureAmount;
                _parameter.ClosureBalance = viewModel.ClosureBalance;

                // The credit buy and sell entrust types are copied last. SaveParameter writes them
                // last too.
                _parameter.CrdtBuyEntrustType = viewModel.CrdtBuyEntrustType;
                _parameter.CrdtSellEntrustType = viewModel.CrdtSellEntrustType;

                // The in-memory state is refreshed first, with the sort flag, and only then
                // persisted. The flag is true only when UpUpDownPercent or GEMUpDownPercent
                // actually changed.
                UpdateParameterInfo(isChangeSort);

                //持久化数据
                SaveParameter();
            }
        }
        /// <summary>
        /// 持久化数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] 
protected override void SaveParameter()
        {
            // This reads the Parameter property, not the _parameter field. If Parameter is null or
            // not a GrabLimitUpParameter, nothing is written.
            if (Parameter is GrabLimitUpParameter parameter)
            {
                // Each key is read back by InitParameter under the same lookup, from the account layer.
                ConfigHelper.Save(FIELD_INI_SECTION_PARAM, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(44644), parameter.IsUsed, true);
                // Every Save call passes the same section, a key from the lookup call, the value,
                // and true. A new setting needs its own key here and a matching assignment in
                // SetParameter.
                ConfigHelper.Save(FIELD_INI_SECTION_PARAM, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63172), parameter.UpDownPercent, true);
                ConfigHelper.Save(FIELD_INI_SECTION_PARAM, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63202), parameter.GEMUpDownPercent, true);
                ConfigHelper.Save(FIELD_INI_SECTION_PARAM, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63238), parameter.EntrustBalance, true);
                ConfigHelper.Save(FIELD_INI_SECTION_PARAM, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63270), parameter.EntrustHandicap, true);
                // HandicapOffset is never null by this point, because SetParameter stores 0 in
                // place of a blank value.
                ConfigHelper.Save(FIELD_INI_SECTION_PARAM, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63304), parameter.HandicapOffset, true);
                ConfigHelper.Save(FIELD_INI_SECTION_PARAM, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63336), parameter.SplitType, true);
                ConfigHelper.Save(FIELD_INI_SECTION_PARAM, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63358), parameter.EntrustConfirm, true);
                ConfigHelper.Save(FIELD_INI_SECTION_PARAM, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63390), parameter.ReEntrustConfirm, true);

                //自动下单配置
                ConfigHelper.Save(FIELD_INI_SECTION_PARAM, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63426), parameter.IsAutoEntrust, true);
                // The auto-entrust window and trigger fields follow in the same order as
                // SetParameter assigns them.
                ConfigHelper.Save(FIELD_INI_SECTION_PARAM, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63456), parameter.BeginTime, true);
                ConfigHelper.Save(FIELD_INI_SECTION_PARAM, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63478), parameter.EndTime, true);
                ConfigHelper.Save(FIELD_INI_SECTION_PARAM, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63496), parameter.AutoEntrustTriggerType, true);
                ConfigHelper.Save(FIELD_INI_SECTION_PARAM, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63544), parameter.BidOneBalance, true);
                ConfigHelper.Save(FIELD_INI_SECTION_PARAM, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63574), parameter.BidOneAmount, true);
                ConfigHelper.Save(FIELD_INI_SECTION_PARAM, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63602), parameter.AutoWithdrawWaitTime, true);
                // All three closure fields are saved, matching SetParameter, which copies all
                // three regardless of type.
                ConfigHelper.Save(FIELD_INI_SECTION_PARAM, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63646), parameter.ClosureValueType, true);
                ConfigHelper.Save(FIELD_INI_SECTION_PARAM, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63682), parameter.ClosureAmount, true);
                ConfigHelper.Save(FIELD_INI_SECTION_PARAM, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63712), parameter.ClosureBalance, true);

                // The credit entrust types use the same section and the same trailing true as the
                // other keys.
                ConfigHelper.Save(FIELD_INI_SECTION_PARAM, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62922), parameter.CrdtBuyEntrustType, true);
                ConfigHelper.Save(FIELD_INI_SECTION_PARAM, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62962), parameter.CrdtSellEntrustType, true);
            }
        }
        #endregion

        #region 数据持久化
        /// <summary>
        /// 数据持久化
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] 
protected override void SaveData(bool isTimeSave = false)
        {
            // The three lists are written first: the whitelist, the forbidden codes and the
            // triggered entrusts. Then base.SaveData runs. isTimeSave is not read here and is not
            // passed to the base call.
            this.SaveGrabLimitUpWhitelist();//自选的股票
            this.SaveGrabLimitUpForbidInstrument();//禁买列表
            this.SaveGrabLimitUpStocks();   //已触发的委托

            base.SaveData();

        }
        #endregion

        #endregion

        #region 命令绑定
        /// <summary>
        /// 开始监控
        /// </summary>
        public ICommand StartCommand
        {
            get
            {
                // Each read of a command property builds a new command object around its handler.
                // Nothing is cached between reads.
                return new DelegateCommand(Start);
            }
        }
        /// <summary>
        /// 停止监控
        /// </summary>
        public ICommand StopCommand
        {
            get
            {
                return new DelegateCommand(Stop);
            }
        }
        /// <summary>
        /// 自定义监控行情命令
        /// </summary>
        public ICommand CustomStartCommand
        {
            get
            {
                return new DelegateCommand(CustomStart);
            }
        }
        /// <summary>
        /// 关闭自定义监控行情命令
        /// </summary>
        public ICommand CustomStopCommand
        {
            get
            {
                return new DelegateCommand(CustomStop);
            }
        }
        /// <summary>
        /// 输入股票代码
        /// </summary>
        public ICommand CodeInputCommand
        {
            get
            {
                // The row bound to the command arrives as the GrabLimitUpMonitorInfo argument of
                // CodeInput.
                return new DelegateCommand<GrabLimitUpMonitorInfo>(CodeInput);
            }
        }
        /// <summary>
        /// 下单
        /// </summary>
        public ICommand EntrustCommand
        {
            get
            {
                // Unlike the other commands, this one is an AsyncCommand. Its row argument goes to
                // AddToolPlugin_OpenMonitorClicked.
                return new AsyncCommand<GrabLimitUpMonitorInfo>(AddToolPlugin_OpenMonitorClicked);
            }
        }
        /// <summary>
        /// 导入文档响应命令
        /// </summary>
        public ICommand ImportCommand
        {
            get
            {
                return new DelegateCommand(Import);
            }
        }
        /// <summary>
        /// 导出文档响应命令
        /// </summary>
        public ICommand ExportCommand
        {
            get
            {
                return new DelegateCommand(Export);
            }
        }
        /// <summary>
        /// 添加自选命令
        /// </summary>
        public ICommand AddCustomCommand
        {
            get
            {
                return new DelegateCommand(AddCustom);
            }
        }
        /// <summary>
        /// 批量删除自选命令
        /// </summary>
        public ICommand BatchDeleteCustomCommand
        {
            get
            {
                return new DelegateCommand(BatchDeleteCustom);
            }
        }
        /// <summary>
        /// 修改自选命令
        /// </summary>
        public ICommand ModifyCustomCommand
        {
            get
            {
                // Modify and delete each take the clicked GrabLimitUpMonitorInfo row as their
                // argument.
                return new DelegateCommand<GrabLimitUpMonitorInfo>(ModifyMonitor);
            }
        }
        /// <summary>
        /// 删除自选命令
        /// </summary>
        public ICommand DeleteCustomCommand
        {
            get
            {
                return new DelegateCommand<GrabLimitUpMonitorInfo>(DeleteMonitor);
            }
        }
        /// <summary>
        /// 加入禁买导入命令
        /// </summary>
        public ICommand ForbidImportCommand
        {
            get
            {
                return new DelegateCommand(ImportForbidCodes);
            }
        }
        /// <summary>
        /// 加入禁买导出命令
        /// </summary>
        public ICommand ForbidExportCommand
        {
            get
            {
                return new DelegateCommand(ExportForbidCodeTemplate);
            }
        }
        /// <summary>
        /// 加入禁买添加命令
        /// </summary>
        public ICommand AddForbidCommand
        {
            get
            {
                return new DelegateCommand(AddForbidCode);
            }
        }
        /// <summary>
        /// 加入禁买删除命令
        /// </summary>
        public ICommand DeleteForbidCommand
        {
            get
            {
                return new DelegateCommand(BatchDeleteForbidCodes);
            }
        }
        /// <summary>
        /// 禁买恢复加入自选
        /// </summary>
        public ICommand ReAddCustomCommand
        {
            get
            {
                // Re-adding runs DeleteForbidCode with the clicked forbidden-code row.
                return new DelegateCommand<GrabLimitUpForbidCodeInfo>(DeleteForbidCode);
            }
        }
        #endregion

        #region 命令执行方法
        /// <summary>
        /// 开始监控
        /// </summary>
        private void Start()
        {
            // The flag is raised before BindingGrabLimitUp runs. Stop clears the dictionaries, so
            // a Start after a Stop binds again from empty caches.
            IsMonitoring = true;
            BindingGrabLimitUp();
        }
        /// <summary>
        /// 停止监控
        /// </summary>
        private void Stop()
        {
            // The two dictionaries are cleared without a lock. Only the MonitorInfos clear below
            // is taken under _monitorLock.
            IsMonitoring = false;
            _monitorInfoDict.Clear();
            _snapshotDict.Clear();
            // MonitorInfos is cleared under _monitorLock, the same lock used around the sorted
            // list, so the clear does not interleave with a sort that holds that lock.
            lock (_monitorLock)
            {
                MonitorInfos.Clear();
            }
        }
        /// <summary>
        /// 自定义监控行情
        /// </summary>
        private void CustomStart()
        {
            // Only checked rows are started. Unchecked rows keep their current state.
            for (int i = 0; i < CustomMonitorInfos.Count; i++)
            {
                var info = CustomMonitorInfos[i];
                if (info.IsChecked)
                {
                    info.StartMonitor();
                    // A code can be both in the list and in _customMonitorInfoDict, and the two can be
                    // separate objects. Both are started so that each keeps the same monitoring
                    // state.
                    if (_customMonitorInfoDict.TryGetValue(info.StockCode, out var temp))
                    {
                        temp.StartMonitor();
                    }
                }
            }
            //刷新挂单状态
            RefreshTipInfo();
        }
        /// <summary>
        /// 关闭自定义监控行情
        /// </summary>
        private void CustomStop()
        {
            // This mirrors CustomStart but calls StopCustomMonitor on both the list entry and the
            // dictionary entry. Unlike CustomStart, it does not call RefreshTipInfo afterwards.
            for (int i = 0; i < CustomMonitorInfos.Count; i++)
            {
                var info = CustomMonitorInfos[i];
                if (info.IsChecked)
                {
                    info.StopCustomMonitor();
                    if (_customMonitorInfoDict.TryGetValue(info.StockCode, out var temp))
                    {
                        temp.StopCustomMonitor();
                    }
                }
            }
        }
        /// <summary>
        /// 输入股票代码
        /// </summary>
        /// <param name="info"></param>
        private void CodeInput(GrabLimitUpMonitorInfo info)
        {
            // A null row is ignored.
            if (info == null) return;
            // If the code is the same as the last one published, nothing is sent, so clicking the
            // same row twice publishes only once.
            if (info.StockCode == m_sPublishCode) return;         
            m_sPublishCode = info.StockCode;

            //发布股票码
            StockMarketMessage marketMsg = new StockMarketMessage
            {
                QuoteCode = new QuoteCode(info.StockCode, info.MarketCode),
                EventType = StockMarketEventType.Code,
                GroupId = this.GroupId
            };
            // The message carries the code, its market and this tool's GroupId, with EventType set
            // to Code.
            base.EventAggregator.GetEvent<PubSubEvent<StockMarketMessage>>().Publish(marketMsg);
        }
        /// <summary>
        /// 导入
        /// </summary>
        private void Import()
        {
            try
            {
                // The dialog offers only .csv files.
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Filter = "csv文件|*.csv";
                if (openFileDialog.ShowDialog() == true)
                {
                    string fileName = openFileDialog.FileName;
                    if (fileName is null) return;
                    // TipInfo and IsReady are set on the calling thread before the import starts
                    // on a pool thread. The catch below covers only the dialog and this setup, not
                    // exceptions thrown inside the Task.Run body.
                    TipInfo = "正在导入自选中，请稍后...";
                    this.IsReady = false;
                    Task.Run(() =>
                    {
                        this.ImportCustomMonitorInfoList(fileName);
                    });
                }
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message, "提示");
            }
        }
        /// <summary>
        /// 导出
        /// </summary>
        private void Export()
        {
            // The template has one string column, Data. Its four rows list the numeric codes
            // accepted for market, priority type, priority level and market-cap level.
            System.Data.DataTable tableHeader = new System.Data.DataTable();
            tableHeader.Columns.Add("Data", System.Type.GetType("System.String"));
            tableHeader.Rows.Add(new object[] { "市场代码:沪市=0,深市=1,北证=4"});
            tableHeader.Rows.Add(new object[] { "优先级类型:1=代码，2=冷热度" });
            tableHeader.Rows.Add(new object[] { "优先级高低:1=偏低，2=偏高" });
            tableHeader.Rows.Add(new object[] { "市值等级:1=大值，2=中值，3=小值" });
            // The path is relative, so it resolves against the process's current working
            // directory.
            string filePath = @".\Config\Advance\GrabLimitUpList.csv";
            //导出模板  
            FileHelper.ExportCSVFile(tableHeader, filePath);
        }
        /// <summary>
        /// 添加自选
        /// </summary>
        private void AddCustom()
        {
            try
            {
                // This returns silently when there is no current quote, or when the entered
                // StockCode differs from QuoteCode.ProdCode.
                if (QuoteCode == null || this.StockCode != QuoteCode.ProdCode)
                {
                    return;
                }
                // Duplicates are rejected by code key before the forbidden list is checked. A code
                // in both is reported as already in the watch list.
                if (_customMonitorInfoDict.ContainsKey(QuoteCode.ProdCode))
                {
                    MessageBox.Info("已存在自选列表", "提示");
                    return;
                }
                if (_forbidCodeInfoDict.ContainsKey(QuoteCode.ProdCode))
                {
                    MessageBox.Info("已在禁买列表中", "提示");
                    return;
                }
                // The snapshot is looked up by product code and market. A null result means the
                // code was wrong or there is no quote yet.
                var snapshot = QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode);
                if (snapshot == null)
                {
                    MessageBox.Info("输入有误或当前无行情", "提示");
                    return;
                }
                // Any stock whose snapshot name contains the delisted marker is refused.
                if (snapshot.Name.Contains("退市"))
                {
                    MessageBox.Info("当前股票已退市", "提示");
                    return;
                }
                // The count is checked before adding. With 99 rows the add goes ahead to 100; with
                // 100 rows it is refused.
                int lLimitCount = 100;
                if (CustomMonitorInfos.Count >= lLimitCount)
                {
                    MessageBox.Info($"自选监控超{lLimitCount}支，请优化配置", "提示");
                    return;
                }
                // The new row is built from the shared _parameter and the snapshot. Monitoring
                // starts before the row is added to the list and the dictionary.
                var temp = new GrabLimitUpMonitorInfo(_parameter, snapshot);
                this.StartMonitor(temp);
                lock (_customLock)
                {
                    // The list is changed under _customLock. TryAdd on the dictionary follows
                    // without the lock.
                    CustomMonitorInfos.Add(temp);
                }
                //更新自选行情
                _customMonitorInfoDict.TryAdd(temp.StockCode, temp);
                //刷新挂单状态
                RefreshTipInfo();
                //保存自选信息
                SaveGrabLimitUpWhitelist();
            }
            catch (Exception ex)
            {
                // Any exception along the way is shown as an error box and the add stops there.
                // Steps already done, such as StartMonitor, are not undone.
                MessageBox.Error(ex.Message, "提示");
            }
        }
        /// <summary>
        /// 批量删除自选
        /// </summary>
        private void BatchDeleteCustom()
        {
            // An empty list returns without a message.
            if (CustomMonitorInfos.Count == 0)
            {
                return;
            }
            // The check only asks whether any row is selected. Nothing is removed until the user
            // confirms.
            if (CustomMonitorInfos.Count(m => m.IsChecked) == 0)
            {
                MessageBox.Info("请至少选择一条数据", "提示");
                return;
            }
            if (MessageBox.Confirm("批量删除自选列表中选定股票?", "提示") != MessageBoxResult.Yes)
            {
                return;
            }
            // Each removal takes the lock on its own, but the count and indexing happen outside
            // it. Other code that changes this list without taking _customLock can still run
            // between steps.
            for (int i = 0; i < CustomMonitorInfos.Count; i++)
            {
                // After a removal the next row shifts into the same index, so i is stepped back.
                // For example, with rows 1 and 2 checked: removing row 1 sets i to 0, the loop
                // moves to 1, and the old row 2 is found there.
                var info = CustomMonitorInfos[i];
                if (info.IsChecked)
                {
                    lock (_customLock)
                    {
                        CustomMonitorInfos.Remove(info);
                    }
                    i--;
                }
            }
            //更新订阅
            _customMonitorInfoDict.Clear();
            // The dictionary is rebuilt from the rows that remain instead of removing keys one by
            // one. TryAdd keeps the first row if a code appears twice. The whitelist is saved
            // afterwards.
            for (int i = 0; i < CustomMonitorInfos.Count; i++)
            {
                var info = CustomMonitorInfos[i];
                _customMonitorInfoDict.TryAdd(info.StockCode, info);
            }
            //保存自选信息
            SaveGrabLimitUpWhitelist();
        }
        #endregion
    }
}
