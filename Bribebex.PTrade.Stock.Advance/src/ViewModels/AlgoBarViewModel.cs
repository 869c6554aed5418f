/*
 * Builds the general algorithm bar tool panel around an AlgoBarService obtained for its group id,
 * which is 202 unless a subclass overrides groupId. The constructor fetches the service, resolves
 * the strategy detail, list, entrust and deal panels from the IoC container, and applies the
 * group. Last, it copies the base ToolMenuId into the service. Opening the panel asks the service
 * to refresh strategy information, except when the group is 175.
 */
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System;
using Bribebex.TradeApi;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PBOXFAST.Infrastructure;
using QUABERIX;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 算法栏ViewModel
    /// </summary>
    [Export("AlgoBarViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AlgoBarViewModel : ToolPlugin
    {
        /// <summary>
        /// This is virtual so a subclass can supply another group. The base constructor reads it
        /// before any subclass constructor body runs, so an override must not depend on values
        /// assigned in that body.
        /// </summary>
        protected virtual int groupId { get { return 202; } }

        /// <summary>
        /// 算法栏服务
        /// </summary>
        public AlgoBarService Service
        {
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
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
        /// 构造函数
        /// </summary>
        public AlgoBarViewModel()
        {
            CodeTransferPathUtils.VertifyFilePath();
            Service = AlgoBarService.GetAlgoBarServiceInstance(groupId);
            InitialPanels();
            UpdateGroup(groupId);
            // ToolMenuId is copied last, after UpdateGroup, so the service gets whatever value the
            // base class holds at that point.
            Service.ToolMenuId = ToolMenuId;
        }

        public override void UpdateGroup(int groupId)
        {
            base.UpdateGroup(groupId);
            // Here the group id goes to the detail plugin and the group panel, not to the scheme
            // list. Both must already be assigned by InitialPanels.
            QuerySchemeDetailPlugin.UpdateGroup(groupId);
            QueryGroupPanel.UpdateGroup(groupId);
        }

        /// <summary>
        /// 打开本界面
        /// </summary>
        public override async void OnOpened( )
        { 
            base.OnOpened();
            if (groupId == 175) { return; } //原先是用175组id，所以如果打开另外一个dll调用该组件id等信息会出错，所以需特殊判断
            // With the default groupId of 202 the early return above never fires; it only matters
            // for a subclass that returns 175. Because OnOpened is async void, its caller does not
            // wait for this refresh, and an exception from it is raised on the synchronization
            // context rather than returned.
            await Service.RefreshStrategyInfos();
        }
        #region Private

        /// <summary>
        /// 初始化面板
        /// </summary>
        private void InitialPanels()
        {
            //策略状态窗口
            QuerySchemeDetailPlugin = (IQueryPlugin)IoC.Get<IPlugin>("AlgoQuerySchemeDetailViewModel");
            // The detail plugin gets no title and is not added to QueryGroupPanel; it is reachable
            // only through its own property.
            QuerySchemeDetailPlugin.ShowRefresh = false;

            //查询委托分组
            QueryGroupPanel = (IQueryGroupPanel)IoC.Get<IPlugin>("QueryGroupPanel");

            //查询算法单面板
            QuerySchemePlugin = (IQueryPlugin)IoC.Get<IPlugin>("AlgoQuerySchemeViewModel");
            QuerySchemePlugin.Title = "策略列表";
            QuerySchemePlugin.ShowRefresh = false;
            QuerySchemePlugin.ShowRefreshIcon = false;
            // The group panel holds the list, entrust and deal plugins in the order of these Add
            // calls. Only the list also hides its refresh icon.
            QueryGroupPanel.Panels.Add(QuerySchemePlugin);

            //策略委托
            QuerySchemeEntrustPlugin = (IQueryPlugin)IoC.Get<IPlugin>("AlgoQuerySchemeEntrustViewModel");
            QuerySchemeEntrustPlugin.Title = "委托列表";
            QuerySchemeEntrustPlugin.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(QuerySchemeEntrustPlugin);

            //策略成交
            QuerySchemeDealPlugin = (IQueryPlugin)IoC.Get<IPlugin>("AlgoQuerySchemeDealViewModel");
            QuerySchemeDealPlugin.Title = "成交列表";
            QuerySchemeDealPlugin.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(QuerySchemeDealPlugin);
        }

        #endregion
    }
}
