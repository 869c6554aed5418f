/*
 * Runs a day-trade window for quota distribution. Its commands import a quota distribution file
 * and open dialogs for omissive entrust queries and historical quota export. Child trade windows
 * are opened, switched and closed through plugin messages and key presses, and each open window is
 * given a free letter from a 26-letter table guarded by PluginLocker. A one-minute timer, created
 * in OnOpened, exports income infos once the time passes 15:10 and then disables itself. OnClosed
 * runs a fallback export before 16:00 and disposes the timer, and HandleInitDataMessage re-enables
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Timers;
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Newtonsoft.Json;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Menu.DayTrade.ViewModels
{
    public class QuotaDistributionViewModel: DayTradeViewModel
    {
        /// <summary>
        /// 创建配额分配实例
        /// </summary>
        public QuotaDistributionViewModel()
        {
            // The dictionary must exist before InitPluginLetterNos adds the letters to it.
            _pluginLetterNoDict = new Dictionary<char, bool>();
            InitPluginLetterNos();
        }

        /// <summary>
        /// 刷新窗口
        /// </summary>
        public ICommand RefreshCommand
        {
            // Each read of a command property builds a new DelegateCommand around the method.
            get { return new DelegateCommand(Refresh); }
        }

        /// <summary>
        /// 导入份额分配文件
        /// </summary>
        public ICommand ImportQuotaDistributionFileCommand
        {
            get { return new DelegateCommand(ImportQuotaDistributionFile); }
        }

        /// <summary>
        /// 疏漏委托查询
        /// </summary>
        public ICommand OmissiveEntrustQryCommand
        {
            get { return new DelegateCommand(QryOmissiveEntrust); }
        }

        /// <summary>
        /// 导出历史份额查询
        /// </summary>
        public ICommand ExportHisQuotaQryFileCommand
        {
            get { return new DelegateCommand(ExportHisQuotaFile); }
        }


        private void ImportQuotaDistributionFile()
        {
            // IsIdle blocks a second import while one is running. HandlePluginActionMessage also
            // ignores plugin messages while it is false.
            if (!IsIdle)
            {
                return;
            }
            IsIdle = false;
            // A non-empty string carries the error text, and null or empty means success. Quota
            // infos are refreshed only after a successful reload.
            string iRet = QuotaDistributionService.ReloadQuotaDistributionFile();
            if (!string.IsNullOrEmpty(iRet))
            {
                MessageBox.Error(string.Format("份额分配文件读取失败：{0}", iRet), "消息提示");
            }
            else
            {
                DayTradeService.RefreshQuotaInfos();
                UcfContext.LogDebug("份额分配文件导入成功！");
                MessageBox.Info("份额分配文件导入成功！", "消息提示");
            }
            IsIdle = true;
        }

        private void QryOmissiveEntrust()
        {
            var v = IoC.Get<IDayTradePlugin>(DayTradeHelper.GetPluginViewModel(DayTradePluginType.QuotaDistributionOmissiveEntrustQry));
            WindowManager.ShowDialog(v);
            // Refresh runs only after the modal dialog returns.
            Refresh();
        }

        private void ExportHisQuotaFile()
        {
            var v = IoC.Get<IDayTradePlugin>(DayTradeHelper.GetPluginViewModel(DayTradePluginType.QuotaDistributionHisQuotaExport));
            WindowManager.ShowDialog(v);
        }

        public override void OnOpened()
        {
            base.OnOpened();
            // The interval is 60 * 1000 ms, one minute. System.Timers.Timer raises Elapsed on a
            // thread-pool thread, not the UI thread.
            _exportIncomeFileTimer = new Timer(60 * 1000);
            _exportIncomeFileTimer.Elapsed += this.OnTimer;
            _exportIncomeFileTimer.Start();
        }

        public override void OnClosed()
        {
            // This is the fallback export. For example, a close at 15:05 exports here even though
            // OnTimer has not yet passed 15:10. A close at 16:30 skips it.
            if (DateTime.Now < DateTime.Today.AddHours(16))
            {
                //兜底导一下收益计算文件
                DayTradeService.ExportIncomeInfos();
            }
            // The handler is unsubscribed before Dispose, and the field is nulled so the null
            // check in HandleInitDataMessage sees the timer as gone.
            if (_exportIncomeFileTimer != null)
            {
                _exportIncomeFileTimer.Stop();
                _exportIncomeFileTimer.Elapsed -= this.OnTimer;
                _exportIncomeFileTimer.Dispose();
                _exportIncomeFileTimer = null;
            }
            base.OnClosed();
        }

        protected override void HandleInitDataMessage(InitDataMessage message)
        {
            // This re-enables a timer that OnTimer disabled after exporting. If the time is still
            // past 15:10, the next tick exports again.
            if (_exportIncomeFileTimer != null)
                _exportIncomeFileTimer.Enabled = true;
            base.HandleInitDataMessage(message);
        }

        /// <summary>
        /// 窗口插件集
        /// </summary>
        protected override void InitPlugins()
        {
            // The trade, quota and position plugins are resolved through the helper's view-model
            // names. The mini trade and price check windows are resolved by literal names and
            // appended to Plugins.
            EntrustPlugin = IoC.Get<IDayTradeEntrustPlugin>(DayTradeHelper.GetPluginViewModel(DayTradePluginType.QuotaDistributionTrade));
            QuotaQryPlugin =IoC.Get<IDayTradeQueryPlugin>(DayTradeHelper.GetPluginViewModel(DayTradePluginType.QuotaDistributionQuotaQry));
            PositionQryPlugin = IoC.Get<IDayTradeQueryPlugin>(DayTradeHelper.GetPluginViewModel(DayTradePluginType.QuotaDistributionPositionQry));
            IDayTradeQueryPlugin minutePlugin = IoC.Get<IDayTradeQueryPlugin>("MiniTradeWindowViewModel");
            IDayTradeQueryPlugin priceCheckPlugin = IoC.Get<IDayTradeQueryPlugin>("PriceCheckWindowViewModel");
            Plugins.Add(minutePlugin);
            Plugins.Add(priceCheckPlugin);
        }

        /// <summary>
        /// 键盘事件处理
        /// </summary>
        /// <param name="args">键盘事件参数</param>
        protected override void OnPreviewKeyDown(KeyEventArgs args)
        {
            // GetSwitchKey returns default(char) when the key is not a switch key. Otherwise the
            // char widens to an int plugin id that matches a letter assigned in OnOpenWindow.
            var pluginId = DayTradeHelper.GetSwitchKey(args);
            if (pluginId != default(char))
            {
                SwitchTradeView(DayTradePluginType.QuotaDistributionTrade, pluginId);
                args.Handled = true;
            }
        }

        /// <summary>
        /// 处理组合页面消息
        /// </summary>
        /// <param name="msg">组合页面消息</param>
        protected override void HandlePluginActionMessage(DayTradePluginActionMessage msg)
        {
            if (!IsIdle)
            {
                return;
            }

            if (msg.PluginAction == PluginAction.Active)  //切换子窗口
            {
                SwitchTradeView(DayTradePluginType.QuotaDistributionTrade, msg.PluginId);
            }
            //关闭子窗口
            else if (msg.PluginAction == PluginAction.Close)
            {
                lock (PluginLocker)
                {
                    // The letter is freed only when an opened plugin with that id is found.
                    // Duplicate or unknown close messages change nothing.
                    IDayTradePlugin plugin = OpenedPlugins.FirstOrDefault(p => p.PluginId == msg.PluginId);
                    if (plugin != null)
                    {
                        // The int id is narrowed back to the letter it was created from, so that
                        // slot can be reused.
                        char pluginNo = (char) msg.PluginId;
                        _pluginLetterNoDict[pluginNo] = false;
                        OpenedPlugins.Remove(plugin);
                    }
                }
                // With pluginId left at -1, the first remaining opened window is activated.
                SwitchTradeView(DayTradePluginType.QuotaDistributionTrade);
            }
            //打开子窗口
            else if (msg.PluginAction == PluginAction.Open)
            {
                //打开子窗口
                IDayTradePlugin plugin = OnOpenWindow(msg.PluginType);
                if (plugin != null)
                {
                    // OnOpenWindow returns null when no letter is free, so Param is forwarded only
                    // to a window that actually opened.
                    plugin.UpdateParam(msg.Param);
                }
                
            }
        }

        /// <summary>
        /// 打开其他交易子窗口
        /// </summary>
        /// <param name="pluginType">插件类型</param>
        protected override IDayTradePlugin OnOpenWindow(DayTradePluginType pluginType)
        {
            lock (PluginLocker)
            {
                //获取空闲的窗口号
                char pluginNo = _pluginLetterNoDict.FirstOrDefault(i => !i.Value).Key;
                // When every letter is in use, FirstOrDefault yields a default pair whose key is
                // '\0', and that is tested here.
                if (pluginNo == default(char))
                {
                    MessageBox.Error("已里面打开窗口超过26个，不能再打开窗口！", "消息提示");
                    return null;
                }
                // The letter is marked in use inside the lock before the window is shown, so
                // another open cannot take the same letter.
                _pluginLetterNoDict[pluginNo] = true;

                var pluginViewModel = IoC.Get<IDayTradePlugin>(DayTradeHelper.GetPluginViewModel(pluginType));
                pluginViewModel.SetPluginInfo(pluginType, pluginNo);
                pluginViewModel.UpdateGroup(GroupId);
                OpenedPlugins.Add(pluginViewModel);
                WindowManager.ShowWindow(pluginViewModel);
                return pluginViewModel;
            }
        }

        /// <summary>
        /// 切换子窗口至
        /// </summary>
        /// <param name="pluginType">插件类型</param>
        /// <param name="pluginId">插件Id</param>
        protected override void SwitchTradeView(DayTradePluginType pluginType = DayTradePluginType.QuotaDistributionTrade, int pluginId = -1)
        {
            lock (PluginLocker)
            {
                // A pluginId of -1 selects the first opened window. Any other value selects the
                // window with that id. If nothing matches, nothing is activated.
                IDayTradePlugin plugin = pluginId == -1 ? OpenedPlugins.FirstOrDefault() : OpenedPlugins.FirstOrDefault(p => p.PluginId == pluginId);
                if (plugin != null)
                    WindowManager.ActiveWindow(plugin);
            }
        }

        /// <summary>
        /// 初始化窗口编号
        /// </summary>
        private void InitPluginLetterNos()
        {
            // The 26 letters follow keyboard row order. Each becomes a window number and starts as
            // free.
            const string letterNos = "QWERTYUIOPASDFGHJKLZXCVBNM";
            foreach (char no in letterNos)
            {
                _pluginLetterNoDict.Add(no, false);
            }
        }

        private void OnTimer(Object source, ElapsedEventArgs e)
        {
            // Example: a tick at 15:11 is past 15:10, so the timer stops and the export runs. A
            // tick at 15:09 does nothing.
            DateTime dt = DateTime.Now;
            DateTime closettime = DateTime.Today;
            closettime = closettime.AddHours(15); //15点

            if (dt > closettime.AddMinutes(10)) //15点10分后导出收益计算文件并停止定时器
            {
                // Disabling first stops further Elapsed events, so one-minute ticks cannot start
                // overlapping exports during a slow export.
                _exportIncomeFileTimer.Enabled = false;
                DayTradeService.ExportIncomeInfos();
            }
        }

        /// <summary>
        /// Maps each window letter to whether an open child window holds it. OnOpenWindow and the
        /// close branch of HandlePluginActionMessage change it under PluginLocker.
        /// </summary>
        private Dictionary<char, bool> _pluginLetterNoDict { get; set; }
        #region 依赖属性

        /// <summary>
        /// 是否布局操作
        /// </summary>
        protected override bool EnableLayout
        {
            // Returning false turns layout operations off for this window.
            get { return false; }
        }

        /// <summary>
        /// 份额查询插件
        /// </summary>
        public IDayTradeQueryPlugin QuotaQryPlugin
        {
            // The value is kept through the base class's GetValue/SetValue, keyed by the property
            // expression.
            get { return GetValue(() => QuotaQryPlugin); }
            set { SetValue(() => QuotaQryPlugin, value); }
        }

        /// <summary>
        /// 持仓插件
        /// </summary>
        public IDayTradeQueryPlugin PositionQryPlugin
        {
            // Like QuotaQryPlugin, this is assigned once in InitPlugins.
            get { return GetValue(() => PositionQryPlugin); }
            set { SetValue(() => PositionQryPlugin, value); }
        }
        

        /// <summary>
        /// Created in OnOpened and set to null in OnClosed. Between those calls it is enabled and
        /// disabled by HandleInitDataMessage and OnTimer.
        /// </summary>
        private Timer _exportIncomeFileTimer;
        #endregion
    }

}
