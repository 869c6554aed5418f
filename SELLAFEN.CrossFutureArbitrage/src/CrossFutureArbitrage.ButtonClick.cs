/*
 * Handles the settings button. It refuses to open when any scheme item is not start-enabled.
 * Otherwise it shows the settings dialog over a freshly loaded CrossFutureSetting. On confirmation
 * it installs that setting, clears the monitor and pushes the new strategies to the schemes and
 * arbitrage-info regions, while a busy mask stays up for about three seconds. The file also builds
 * the two spread series the chart displays.
 */
using System;
using System.Collections.Generic;
using SELLAFEN.DataCenter;
using System.Windows;
using QUABERIX.Core.Common;
using SELLAFEN.CrossFutureArbitrage.Themes;

namespace SELLAFEN.CrossFutureArbitrage
{
    /// <summary>
    /// 界面的比较小的弹窗打开之类的
    /// </summary>
    public partial class CrossFutureArbitrage
    {
        /// <summary>
        /// Together with the futures account ID, these names form the keys under which EntrustData
        /// loads and saves this module's setting, scheme items and order manager.
        /// </summary>
        internal const string MODULE_MARK = "SELLAFEN._01._517IQKJBZ08TL_CFAModule";
        internal const string FILE_NAME_Schemes = "Schemes";
        internal const string FILE_NAME_SETTING = "CrossFutureSetting";
        private const string FILE_NAME_OrderManager = "OrderMana";
        #region 按钮响应
        /// <summary>
        /// “开始”按钮响应
        /// </summary>
        /// <param name="sender">事件来源</param>
        /// <param name="e"></param>
        private void Button_Start_Click(object sender, RoutedEventArgs e)
        {
            #region 虚拟执行方案的开始激活判定

            foreach (SchemeItem item in SchemesRegion.SchemeItems)
            {
                // A single disabled item is enough to abort before the dialog opens.
                if (!item.IsStartEnable)
                {
                    MessageBox.Show("合法的执行方案少于三套");
                    return;
                }
            }

            #endregion

            // Window options travel as an ExpandoObject so WindowHelper.ShowWindow can read them
            // by name.
            dynamic winEx = new System.Dynamic.ExpandoObject();
            winEx.ResizeMode = ResizeMode.NoResize;
            winEx.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            winEx.Width = 640;
            winEx.Height = 620;
            winEx.Title = "设置";

            CrossFutureSetting cFSetting = Load();
            cFSetting.SetContainer(this);
            dynamic resultNotUsed = WindowHelper.ShowWindow(this.WindowType, cFSetting, SELLAFEN.CrossFutureArbitrage.Themes.CrossFutureThemeKeys.CrossFutureSettingTemplateKey,  winEx);

            // The dynamic result is compared with true, so false, null or any other result leaves
            // the current setting untouched.
            if (true == resultNotUsed)
            {
                #region mark操作有遮罩
                IsBusy = true;
                BusyText = "正在将参数更新至界面";
                System.Threading.AutoResetEvent auto = new System.Threading.AutoResetEvent(false);
                // The timer signals the event after 3 seconds; the finally block waits on that
                // event, so the mask stays up at least that long even when the update is quick.
                SELLAFENContext.Timer.AddOneTimeAction(TimeSpan.FromSeconds(3), state => auto.Set());
                #endregion

              
                    try
                    {
                        // Stored first so the strategy list assigned below comes from the new
                        // setting.
                        CrossFutureSetting = cFSetting;

                        CFAMonitorRegion.ClearAll();

                        SchemesRegion.UpdateSetting();
                        CF_ArbitrageInfoMonitorRegion.CF_ArbitrageInfoRegion.StrategyList = this.CrossFutureSetting.StrategySetting.Strategies;
                        if (CF_ArbitrageInfoMonitorRegion.CF_ArbitrageInfoRegion.StrategyList.Count > 0)
                        {
                            // The first strategy is selected only when the list is non-empty,
                            // which avoids an index error.
                            CF_ArbitrageInfoMonitorRegion.CF_ArbitrageInfoRegion.SelectedStrategy = CF_ArbitrageInfoMonitorRegion.CF_ArbitrageInfoRegion.StrategyList[0];
                        }
                    }
                    catch (Exception err)
                    {
                    }
                    finally
                    {
                        #region 搭配mark操作遮罩
                        // Captured on the click thread so the worker can hand IsBusy back to it;
                        // the worker, not the UI thread, is the one that blocks on the event.
                        System.Windows.Threading.Dispatcher uiDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                        System.Threading.ThreadPool.QueueUserWorkItem(_ =>
                        {
                            auto.WaitOne(); //等待3秒才释放进程锁
                            uiDispatcher.BeginInvoke(new Action(() => IsBusy = false));
                        });
                        #endregion
                    }
                
            }
        }
        #endregion

        #region 图表
        private void SetChartSymbol()
        {
            // Chart is null when the template has no DG_Chart, and then no series are set.
            if (null == Chart)
                return;

            List<QUABERIX.Component.Quote.SpreadSeries> seriesSources = new List<QUABERIX.Component.Quote.SpreadSeries>();

            {
                seriesSources.Add(new QUABERIX.Component.Quote.SpreadSeries()
                {
                    LineColor = System.Windows.Media.Colors.Blue,
                    Name = "实时套利机会带走上轨线"
                });
                seriesSources.Add(new QUABERIX.Component.Quote.SpreadSeries()
                {
                    LineColor = System.Windows.Media.Colors.Yellow,
                    Name = "实时套利机会带走下轨线"
                });
            }

            Chart.SetSymbol(seriesSources, "多路走势监控线");
        }
        #endregion
    }
}
