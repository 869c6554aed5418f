/*
 * Builds the T0 algorithm bar tool panel. The constructor calls
 * CodeTransferPathUtils.VertifyFilePath, resolves the child panels from the IoC container by
 * contract name, and then applies group 197. The entrust bar and the scheme list are kept as their
 * own properties. Four query plugins are titled, have their refresh control hidden and are placed
 * in the shared group panel. Opening the panel ties a loading indicator to algorithm data-init
 * messages, and closing it closes the child plugins before the base close.
 */
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 算法栏T0ViewModel
    /// </summary>
    [Export("AlgoBarT0ViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AlgoBarT0ViewModel : ToolPlugin
    {
        /// <summary>
        /// This is the fixed group id the constructor passes to UpdateGroup. Inside UpdateGroup the
        /// parameter of the same name shadows this property, so the argument is what gets used
        /// there.
        /// </summary>
        protected int groupId { get { return 197; } }


        /// <summary>
        /// 执行中委托面板
        /// </summary>
        public IPlugin AlgoEntrustPlugin
        {
            get { return GetValue(() => AlgoEntrustPlugin); }
            set { SetValue(() => AlgoEntrustPlugin, value); }
        }

        /// <summary>
        /// 策略列表面板
        /// </summary>
        public IQueryPlugin QuerySchemePlugin
        {
            get { return GetValue(() => QuerySchemePlugin); }
            set { SetValue(() => QuerySchemePlugin, value); }
        }

        /// <summary>
        /// 查询分组面板
        /// </summary>
        public IQueryGroupPanel QueryGroupPanel
        {
            get { return GetValue(() => QueryGroupPanel); }
            set { SetValue(() => QueryGroupPanel, value); }
        }

        /// <summary>
        /// 策略执行状态面板
        /// </summary>
        public IQueryPlugin QuerySchemeDetailPlugin
        {
            get { return GetValue(() => QuerySchemeDetailPlugin); }
            set { SetValue(() => QuerySchemeDetailPlugin, value); }
        }

        /// <summary>
        /// 策略委托委托面板
        /// </summary>
        public IQueryPlugin QuerySchemeEntrustPlugin
        {
            get { return GetValue(() => QuerySchemeEntrustPlugin); }
            set { SetValue(() => QuerySchemeEntrustPlugin, value); }
        }

        /// <summary>
        /// 策略成交委托面板
        /// </summary>
        public IQueryPlugin QuerySchemeDealPlugin
        {
            get { return GetValue(() => QuerySchemeDealPlugin); }
            set { SetValue(() => QuerySchemeDealPlugin, value); }
        }

        /// <summary>
        /// 策略统计面板
        /// </summary>
        public IQueryPlugin QueryStrategyStatisticsPlugin
        {
            get { return GetValue(() => QueryStrategyStatisticsPlugin); }
            set { SetValue(() => QueryStrategyStatisticsPlugin, value); }
        }

        /// <summary>
        /// 策略循环谈窗口中的加载提示
        /// </summary>
        public bool IsShowCircle
        {
            get { return GetValue(() => IsShowCircle); }
            set { SetValue(() => IsShowCircle, value); }
        }

        public AlgoBarT0ViewModel()
        {
            CodeTransferPathUtils.VertifyFilePath();
            // InitialPanels must run before UpdateGroup, because UpdateGroup dereferences
            // QuerySchemePlugin and QueryGroupPanel without null checks. Swapping the two calls
            // would throw a NullReferenceException.
            InitialPanels();
            UpdateGroup(groupId);
        }

        public override void UpdateGroup(int groupId)
        {
            base.UpdateGroup(groupId);
            // The detail, entrust, deal and statistics plugins are not updated directly here; they
            // are only reachable through QueryGroupPanel.Panels.
            QuerySchemePlugin.UpdateGroup(groupId);
            QueryGroupPanel.UpdateGroup(groupId);
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public override void OnClosed()
        {
            // The null-conditional calls let closing go ahead even if construction stopped partway
            // and left some plugins null.
            AlgoEntrustPlugin?.TryClose();
            QuerySchemePlugin?.TryClose();
            QuerySchemeDetailPlugin?.TryClose();
            QuerySchemeEntrustPlugin?.TryClose();
            QuerySchemeDealPlugin?.TryClose();
            QueryStrategyStatisticsPlugin?.TryClose();
            base.OnClosed();

        }

        #region Private
        /// <summary>
        /// 打开本界面
        /// </summary>
        public override void OnOpened()
        { 
            base.OnOpened();
            EventAggregator.GetEvent<PubSubEvent<AlgoDataInitMessage>>().Subscribe(a =>
            {
                // This mirrors the busy state of data initialization: a message with IsIdle false
                // sets IsShowCircle to true and shows the loading hint, and IsIdle true hides it
                // again.
                IsShowCircle = !a.IsIdle;
            });
        }

        /// <summary>
        /// 初始化面板
        /// </summary>
        private void InitialPanels()
        {
            //算法循环条
            AlgoEntrustPlugin = IoC.Get<IPlugin>("AlgoBarT0EntrustViewModel");

            //查询委托分组
            QuerySchemePlugin = (IQueryPlugin)IoC.Get<IPlugin>("AlgoT0QuerySchemeViewModel");
            // The explicit casts throw InvalidCastException if the object registered under a
            // contract name does not implement the expected interface, so a wrong registration
            // fails the constructor here.
            QueryGroupPanel = (IQueryGroupPanel)IoC.Get<IPlugin>("QueryGroupPanel");

            //策略状态窗口
            QuerySchemeDetailPlugin = (IQueryPlugin)IoC.Get<IPlugin>("AlgoT0QuerySchemeDetailViewModel");
            QuerySchemeDetailPlugin.Title = "策略状态";
            QuerySchemeDetailPlugin.ShowRefresh = false;
            // Children are appended, so the group panel holds them in the order status, entrust,
            // deal, statistics, following the order of these Add calls.
            QueryGroupPanel.Panels.Add(QuerySchemeDetailPlugin);

            //策略委托
            QuerySchemeEntrustPlugin = (IQueryPlugin)IoC.Get<IPlugin>("AlgoT0QuerySchemeEntrustViewModel");
            QuerySchemeEntrustPlugin.Title = "委托列表";
            QuerySchemeEntrustPlugin.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(QuerySchemeEntrustPlugin);

            //策略成交
            QuerySchemeDealPlugin = (IQueryPlugin)IoC.Get<IPlugin>("AlgoT0QuerySchemeDealViewModel");
            QuerySchemeDealPlugin.Title = "成交列表";
            QuerySchemeDealPlugin.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(QuerySchemeDealPlugin);

            //策略统计
            QueryStrategyStatisticsPlugin = (IQueryPlugin)IoC.Get<IPlugin>("AlgoT0QueryStrategyStatisticsViewModel");
            QueryStrategyStatisticsPlugin.Title = "统计列表";
            QueryStrategyStatisticsPlugin.ShowRefresh = false;
            // Only the statistics plugin also hides its refresh icon; the other three hide just
            // the refresh control.
            QueryStrategyStatisticsPlugin.ShowRefreshIcon = false;
            QueryGroupPanel.Panels.Add(QueryStrategyStatisticsPlugin);
        }

        #endregion
    }
}
