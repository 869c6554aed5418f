/*
 * A templated WPF control that shows a strategy's trade log, positions, business and fund details
 * in tabs, and talks to other panels through AIRobotContext. When the template is applied, it
 * registers as the publisher of trade queries, subscribes to trade notifications and binds the
 * graph command. Each trade notification stores a strategy id, which the graph command later reads
 * to open a graph window. A tab change publishes a query naming the grid for the new tab, unless
 * that tab is already current.
 */
using DevExpress.Xpf.Bars;
using TORREBEX.WPF.Core;
using TORREBEX.WPF.Controls;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.SmartInvest
{
    [TemplatePart(Name = "Part_StrategyTradeLog", Type = typeof(StrategyTradeLogGrid))]
    [TemplatePart(Name = "Part_PositionDetail", Type = typeof(PositionDetailPaginationGrid))]
    [TemplatePart(Name = "Part_BusinessDetail", Type = typeof(BusinessDetailPaginationGrid))]
    [TemplatePart(Name = "Part_FundDetail", Type = typeof(FundDetailGrid))]
    public class StrategyTradeTable : QUABERIX.Core.ComponentBase
    {
        private StrategyTradeLogGrid log;
        /// <summary>
        /// Index of the tab that last triggered a query. The constructor sets it to -1 so the first
        /// selection, including tab 0, always publishes.
        /// </summary>
        private int tradeInfoIndex;
        /// <summary>
        /// Strategy id from the latest Trade notification. It stays null until one arrives, and
        /// DoGraph shows a prompt instead of a graph while it is null.
        /// </summary>
        private string _strategyid;

        public static readonly DependencyProperty GraphCommandProperty =
        DependencyProperty.Register("GraphCommand", typeof(ICommand), typeof(StrategyTradeTable));

        /// <summary>
        /// 曲线按钮
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("曲线按钮")]
        public ICommand GraphCommand
        {
            set
            {
                base.SetValue(GraphCommandProperty, value);
            }
            get
            {
                return (ICommand)base.GetValue(GraphCommandProperty);
            }
        }
        static StrategyTradeTable()
        {
            // Makes the control look up its default style under its own type, so the theme's
            // template supplies the named parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StrategyTradeTable), new FrameworkPropertyMetadata(typeof(StrategyTradeTable)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // This is null if the applied template has no StrategyTradeLogGrid with this name.
            log = GetTemplateChild("Part_StrategyTradeLog") as StrategyTradeLogGrid;
            // Registers this control as publisher on the query channel that QueryData later
            // publishes on.
            AIRobotContext.RegisterPublish(AIRobotPanel.AITradeQuery);
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotTrade,
                new NotifyEventHandler(OnAIRobotTradeResponseChanged));
            // GraphCommand stays null until the template has been applied.
            GraphCommand = new RelayCommand(DoGraph);
        }

        /// <summary>
        /// 数据刷新
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="args"></param>
        private void OnAIRobotTradeResponseChanged(AIRobotOperation operation, object args)
        {
            // Other operations are ignored. Args that are not a string become null through the as
            // cast and clear the stored id.
            if (operation == AIRobotOperation.Trade)
            {
                string strategyid = args as string;
                if (_strategyid != strategyid)
                {
                    _strategyid = strategyid;
                }
            }
        }

        /// <summary>
        ///  查询数据
        /// </summary>
        /// <param name="index"></param>
        private void QueryData(int index)
        {
            // Maps a tab index to a grid name; for example, index 2 publishes
            // "BusinessDetailPaginationGrid". Any index outside 0–3 falls back to the trade log
            // grid.
            switch (index)
            {
                case 0:
                    AIRobotContext.Publish(AIRobotPanel.AITradeQuery, AIRobotOperation.Query, "StrategyTradeLogGrid");
                    break;
                case 1:
                    AIRobotContext.Publish(AIRobotPanel.AITradeQuery, AIRobotOperation.Query, "PositionDetailPaginationGrid");
                    break;
                case 2:
                    AIRobotContext.Publish(AIRobotPanel.AITradeQuery, AIRobotOperation.Query, "BusinessDetailPaginationGrid");
                    break;
                case 3:
                    AIRobotContext.Publish(AIRobotPanel.AITradeQuery, AIRobotOperation.Query, "FundDetailGrid");
                    break;
                default:
                    AIRobotContext.Publish(AIRobotPanel.AITradeQuery, AIRobotOperation.Query, "StrategyTradeLogGrid");
                    break;
            }
        }

        /// <summary>
        /// tab切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        { 
            HsTabControl hstall= sender as HsTabControl;
            // Marks the event handled so the selection change stops bubbling to outer selectors.
            e.Handled = true;

            // Selecting the current tab again publishes nothing; for example, choosing tab 1 twice
            // sends one query.
            if (this.tradeInfoIndex == hstall.SelectedIndex)
            {
                return;
            }

            this.tradeInfoIndex = hstall.SelectedIndex;
            // 不同设置查询数据（Grid自动查询）
            QueryData(hstall.SelectedIndex);
            
        }
        public StrategyTradeTable()
        {
            this.tradeInfoIndex = -1;
        }

        private void DoGraph()
        {
            if (_strategyid != null)
            {
                AIRobotContext.OpenGraphWindow(_strategyid);            
            }
            else
            {
                Bribebex.WPF.Core.MessageBox.Info("请选中一条策略", "提示");
            }
        }
    }
}
