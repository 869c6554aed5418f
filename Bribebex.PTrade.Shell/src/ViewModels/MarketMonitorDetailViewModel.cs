/*
 * Backs a detail view of market monitor strategy items. It holds the shared MonitorData and
 * exposes commands that start, stop or delete either the checked items or one bound item. It also
 * hosts a query group panel with order and deal record plugins. The constructor stores the data,
 * calls UpdateGroup(200), builds the query panels and then sets TradeMenuId. Each command that
 * changes an item ends with SaveMonitorData.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using TORREBEX.WPF.Core;
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Bribebex.WPF.Core;
using System.Linq;

namespace Bribebex.PTrade.Shell.ViewModels
{
    /// <summary>
    /// 市场监视插件详情
    /// </summary>
    [Export("MarketMonitorDetailViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MarketMonitorDetailViewModel : Plugin
    {
        /// <summary>
        /// The strategy data set in the constructor; every command reads its MonitorItems and
        /// persists changes through SaveMonitorData.
        /// </summary>
        public MarketMonitorStrategyData MonitorData
        {
            get { return GetValue(() => MonitorData); }
            set { SetValue(() => MonitorData, value); }
        }

        /// <summary>
        /// The group panel holding the order and deal query plugins; OnClosed closes each of its
        /// panels.
        /// </summary>
        public IQueryGroupPanel QueryPlugins
        {
            get { return GetValue(() => QueryPlugins); }
            set { SetValue(() => QueryPlugins, value); }
        }

        public MarketMonitorDetailViewModel(MarketMonitorStrategyData marketMonitorStrategyData)
        {
            this.MonitorData = marketMonitorStrategyData;
            this.UpdateGroup(200);
            // InitialQueryPlugins reads base.TradeMenuId, so it sees the value held before the
            // next line assigns it.
            this.InitialQueryPlugins();
            this.TradeMenuId = int.Parse(Constant.TOOL_STRATEGY_MONITOR);
        }

        public override void OnClosed()
        {
            if (QueryPlugins != null)
            {
                // Each child panel gets OnClosed before base.OnClosed runs for this plugin.
                foreach (var plugin in QueryPlugins.Panels)
                {
                    plugin.OnClosed();
                }
            }
            base.OnClosed();
        }

        public ICommand DeleteCommand
        {
            get
            {
                // Each read of the property builds a new DelegateCommand, and the lambda reads
                // MonitorData only when it executes.
                return new DelegateCommand(() =>
                {
                    Log("准备删除行");
                    // With no items an error box is shown and nothing is saved; with items but
                    // none checked, the confirm still appears and SaveMonitorData still runs.
                    if (MonitorData.MonitorItems.Count <= 0)
                    {
                        MessageBox.Error("当前没有监视", "错误");
                        return;
                    }
                    if (MessageBox.Confirm(string.Format("删除之后将停止相关业务，你确认要删除选中项吗？"), "删除选中项") == MessageBoxResult.Yes)
                    {
                        // ToList snapshots the checked items, so removing them from MonitorData
                        // does not change the sequence being walked; with A and C checked and B
                        // not, A and C are stopped and removed while B stays.
                        foreach (MarketMonitorStrategyItem item in MonitorData.MonitorItems.Where(i => i.IsChecked).ToList())
                        {
                            if (item.IsChecked)
                            {
                                Log(string.Format("准备删除市场监视 {0}, 触发条件：{1}，触发动作：{2}", item.StockCode, item.TriggerPram, item.TriggerAction));
                                // Stop runs before Remove, so the item is stopped while
                                // MonitorData still holds it.
                                item.Stop();
                                MonitorData.Remove(item);
                                Log(string.Format("删除市场监视成功 {0}, 触发条件：{1}，触发动作：{2}", item.StockCode, item.TriggerPram, item.TriggerAction));
                            }
                        }
                        // Saved once after the loop rather than per item.
                        MonitorData.SaveMonitorData();
                    }
                });
            }
        }

        public ICommand StartCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    Log("启动活动行");
                    // Walks every item but starts only checked ones; the save runs even when none
                    // are checked.
                    foreach (MarketMonitorStrategyItem item in MonitorData.MonitorItems)
                    {
                        if (item.IsChecked)
                        {
                            Log(string.Format("准备启动市场监视 {0}, 触发条件：{1}，触发动作：{2}", item.StockCode, item.TriggerPram, item.TriggerAction));
                            item.Start();
                        }
                    }
                    MonitorData.SaveMonitorData();
                });
            }
        }

        public ICommand StopCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    Log("停止活动行");
                    // Same walk as StartCommand, stopping checked items instead.
                    foreach (MarketMonitorStrategyItem item in MonitorData.MonitorItems)
                    {
                        if (item.IsChecked)
                        {
                            Log(string.Format("准备删除市场监视 {0}, 触发条件：{1}，触发动作：{2}", item.StockCode, item.TriggerPram, item.TriggerAction));
                            item.Stop();
                        }
                    }
                    MonitorData.SaveMonitorData();
                });
            }
        }


        public ICommand StartSingleCommand
        {
            get
            {
                // The parameter is the item passed by the binding, and the change is saved right
                // after that one item starts.
                return new DelegateCommand<MarketMonitorStrategyItem>((a) =>
                {
                    Log(string.Format("启动市场监视 {0}, 触发条件：{1}，触发动作：{2}", a.StockCode, a.TriggerPram, a.TriggerAction));
                    a.Start();
                    MonitorData.SaveMonitorData();
                });
            }
        }

        public ICommand StopSingleCommand
        {
            get
            {
                return new DelegateCommand<MarketMonitorStrategyItem>((a) =>
                {
                    Log(string.Format("停止市场监视 {0}, 触发条件：{1}，触发动作：{2}", a.StockCode, a.TriggerPram, a.TriggerAction));
                    a.Stop();
                    MonitorData.SaveMonitorData();
                });
            }
        }

        public ICommand DeleteSingleCommand
        {
            get
            {
                return new DelegateCommand<MarketMonitorStrategyItem>((a) =>
                {
                    Log("准备删除行");
                    // State stays empty for any status other than Running or Waiting, so the
                    // prompt then names no state.
                    string state = string.Empty;
                    if (a.MonitorStatus == MarketMonitorStrategyStatus.Running)
                    {
                        state = "活动中";
                    }
                    else if (a.MonitorStatus == MarketMonitorStrategyStatus.Waiting)
                    {
                        state = "等待中";
                    }
                    // Unlike DeleteCommand there is no empty check; only after Yes is the passed
                    // item stopped, removed and saved.
                    if (MessageBox.Confirm(string.Format("该市场监视{0}将停止相关业务，删除之后将无法恢复，你确认要删除选中项吗？", state), "删除选中项") == MessageBoxResult.Yes)
                    {
                        Log(string.Format("准备删除市场监视 {0}, 触发条件：{1}，触发动作：{2}", a.StockCode, a.TriggerPram, a.TriggerAction));
                        a.Stop();
                        MonitorData.Remove(a);
                        Log(string.Format("删除市场监视成功 {0}, 触发条件：{1}，触发动作：{2}", a.StockCode, a.TriggerPram, a.TriggerAction));
                        MonitorData.SaveMonitorData();
                    }
                });
            }
        }

        /// <summary>
        /// 初始化数据查询插件
        /// </summary>
        private void InitialQueryPlugins()
        {
            // Each plugin is resolved by its export name from the IoC container and cast to the
            // interface it is used through.
            QueryPlugins = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;

            var QueryOrder = IoC.Get<IPlugin>("QueryStockEntrustViewModel") as IQueryPlugin;

            QueryOrder.Title = "委托记录";
            QueryOrder.ShowRefresh = false;
            // Only the order plugin receives TradeMenuId.
            QueryOrder.TradeMenuId = base.TradeMenuId;

            var QueryDeal = IoC.Get<IPlugin>("QueryStockDealViewModel") as IQueryPlugin;

            QueryDeal.Title = "成交记录";
            QueryDeal.ShowRefresh = false;
            // Order records are added before deal records, which fixes their order in Panels.
            QueryPlugins.Panels.Add(QueryOrder);
            QueryPlugins.Panels.Add(QueryDeal);
            (QueryPlugins as IPlugin)?.UpdateGroup(200);
        }

        private void Log(string logMessage)
        {
            // Every entry goes to UcfContext.LogInfo with a fixed prefix for this detail view.
            UcfContext.LogInfo(string.Format("市场简易监视策略（详情）：{0}", logMessage));
        }
    }
}
