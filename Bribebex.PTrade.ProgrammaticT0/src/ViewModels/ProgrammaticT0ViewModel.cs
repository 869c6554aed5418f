/*
 * Builds the programmatic T0 tool screen out of plugins that it resolves by contract name through
 * IoC. The constructor first fetches the strategy, real-time income and historical income plugins.
 * It then builds a detail group panel and adds four query plugins to its Panels in this order:
 * stock, entrust, deal and statistics. Each of the four gets a title and has its refresh control
 * hidden. The strategy and stock plugins also receive this tool's ToolMenuId, which is read after
 * the base constructor has run.
 */
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using System.ComponentModel.Composition.Hosting;
using System.Timers;
using Bribebex.PTrade.ProgrammaticT0;




namespace Bribebex.PTrade.ProgrammaticT0.ViewModels
{
    /// <summary>
    /// Exported to MEF as an IScreen under this contract name. The non-shared policy gives each
    /// import its own instance, and with it its own set of child plugins.
    /// </summary>
    [Export("ProgrammaticT0ViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ProgrammaticT0ViewModel : ToolPlugin
    {
        /// <summary>
        /// Like the properties below, this one is stored through the base GetValue/SetValue pair,
        /// keyed by the property expression, rather than in a backing field.
        /// </summary>
        public IPlugin QueryStrategyPlugin
        {
            get { return GetValue(() => QueryStrategyPlugin); }
            set { SetValue(() => QueryStrategyPlugin, value); }
        }

        public IPlugin QueryStrategyIncomePlugin
        {
            get { return GetValue(() => QueryStrategyIncomePlugin); }
            set { SetValue(() => QueryStrategyIncomePlugin, value); }
        }
        public IPlugin QueryStrategyHisIncomePlugin
        {
            get { return GetValue(() => QueryStrategyHisIncomePlugin); }
            set { SetValue(() => QueryStrategyHisIncomePlugin, value); }
        }

        public IQueryGroupPanel QueryGroupPanel
        {
            get { return GetValue(() => QueryGroupPanel); }
            set { SetValue(() => QueryGroupPanel, value); }
        }

        public IQueryPlugin QueryStrategyStockPlugin
        {
            get { return GetValue(() => QueryStrategyStockPlugin); }
            set { SetValue(() => QueryStrategyStockPlugin, value); }
        }

        public IQueryPlugin QueryStrategyEntrustPlugin
        {
            get { return GetValue(() => QueryStrategyEntrustPlugin); }
            set { SetValue(() => QueryStrategyEntrustPlugin, value); }
        }

        public IQueryPlugin QueryStrategyDealPlugin
        {
            get { return GetValue(() => QueryStrategyDealPlugin); }
            set { SetValue(() => QueryStrategyDealPlugin, value); }
        }

        public IQueryPlugin QueryStrategySignalPlugin
        {
            get { return GetValue(() => QueryStrategySignalPlugin); }
            set { SetValue(() => QueryStrategySignalPlugin, value); }
        }

        public IQueryPlugin QueryStrategyStatisticsPlugin
        {
            get { return GetValue(() => QueryStrategyStatisticsPlugin); }
            set { SetValue(() => QueryStrategyStatisticsPlugin, value); }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProgrammaticT0ViewModel()
            : base()
        {
            // The as-casts in this constructor assume that each contract resolves to the expected
            // type. If it does not, the cast yields null and the next member access or call
            // throws.
            QueryStrategyPlugin = IoC.Get<IPlugin>("QueryStrategyViewModel");
            (QueryStrategyPlugin as QueryStrategyViewModel).SetToolMenuId(ToolMenuId);
            QueryStrategyIncomePlugin = IoC.Get<IPlugin>("QueryStrategyIncomeViewModel"); //实时收益 
            QueryStrategyHisIncomePlugin = IoC.Get<IPlugin>("QueryStrategyHisIncomeViewModel"); //历史收益       


            // The group panel must be resolved before any query plugin is added, because each Add
            // goes through its Panels collection.
            QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel; //详情分屏

            QueryStrategyStockPlugin = IoC.Get<IPlugin>("QueryStrategyStockViewModel") as IQueryPlugin;//查询股票
            QueryStrategyStockPlugin.Title = "股票";
            QueryStrategyStockPlugin.ShowRefresh = false;
            (QueryStrategyStockPlugin as QueryStrategyStockViewModel).SetToolMenuId(ToolMenuId);

            // The stock plugin gets the menu id before it joins the panel; the entrust, deal and
            // statistics plugins get only a title and a hidden refresh.
            QueryGroupPanel.Panels.Add(QueryStrategyStockPlugin);

            QueryStrategyEntrustPlugin = IoC.Get<IPlugin>("QueryStrategyEntrustViewModel") as IQueryPlugin; //查询委托
            QueryStrategyEntrustPlugin.Title = "委托";
            QueryStrategyEntrustPlugin.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(QueryStrategyEntrustPlugin);

            QueryStrategyDealPlugin = IoC.Get<IPlugin>("QueryStrategyDealViewModel") as IQueryPlugin; //查询成交
            QueryStrategyDealPlugin.Title = "成交";
            QueryStrategyDealPlugin.ShowRefresh = false;

            QueryGroupPanel.Panels.Add(QueryStrategyDealPlugin);

            QueryStrategyStatisticsPlugin = IoC.Get<IPlugin>("QueryStrategyStatisticsViewModel") as IQueryPlugin; //交易统计
            QueryStrategyStatisticsPlugin.Title = "交易统计";
            QueryStrategyStatisticsPlugin.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(QueryStrategyStatisticsPlugin);

        }


    }
}
