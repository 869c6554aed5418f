/*
 * Builds an algorithmic-trading screen from plugins fetched by name from the IoC container. The
 * constructor first creates the plugins, then pushes the group id to the screen and two of them.
 * The strategy, entrust and deal plugins sit as tabs in a shared group panel. The detail plugin
 * stands apart and gets the group id directly.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using System.Net.Http;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a fresh instance, with its own plugins, for every import.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("AlgoTradeViewModel", typeof(IScreen))]
    public class AlgoTradeViewModel : ToolPlugin
    {
        /// <summary>
        /// Subclasses override this; since it is virtual, the base constructor already sees the
        /// override's value, as in 201 for the T0 screen.
        /// </summary>
        protected virtual int groupId => 202;
        public AlgoTradeViewModel()
        {
            // This must come before UpdateGroup, which dereferences the detail plugin and group
            // panel created here.
            InitPlugins();
            this.UpdateGroup(groupId);
        }

        public override void UpdateGroup(int groupId)
        {
            base.UpdateGroup(groupId);
            // The detail plugin is not one of the panel's tabs, so it has to receive the group
            // separately.
            QuerySchemeDetailPlugin.UpdateGroup(groupId);
            QueryGroupPanel.UpdateGroup(groupId);
        }

        public override void OnOpened()
        {
            base.OnOpened();
        }

        public IQueryPlugin QuerySchemePlugin
        {
            get { return GetValue<IQueryPlugin>(() => QuerySchemePlugin); }
            set { SetValue(() => QuerySchemePlugin, value); }
        }
        public IQueryGroupPanel QueryGroupPanel
        {
            get { return GetValue<IQueryGroupPanel>(() => QueryGroupPanel); }
            set { SetValue(() => QueryGroupPanel, value); }
        }
        public IQueryPlugin QuerySchemeDetailPlugin
        {
            get { return GetValue<IQueryPlugin>(() => QuerySchemeDetailPlugin); }
            set { SetValue(() => QuerySchemeDetailPlugin, value); }
        }
        public IQueryPlugin QuerySchemeEntrustPlugin
        {
            get { return GetValue<IQueryPlugin>(() => QuerySchemeEntrustPlugin); }
            set { SetValue(() => QuerySchemeEntrustPlugin, value); }
        }
        public IQueryPlugin QuerySchemeDealPlugin
        {
            get { return GetValue<IQueryPlugin>(() => QuerySchemeDealPlugin); }
            set { SetValue(() => QuerySchemeDealPlugin, value); }
        }

        public virtual void InitPlugins()
        {
            QuerySchemeDetailPlugin = IoC.Get<IPlugin>("AlgoQuerySchemeDetailViewModel") as IQueryPlugin;
            QuerySchemeDetailPlugin.ShowRefresh = false;
            QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;
            QuerySchemePlugin = IoC.Get<IPlugin>("AlgoQuerySchemeViewModel") as IQueryPlugin;
            QuerySchemePlugin.Title = "终端策略";
            QuerySchemePlugin.ShowRefresh = false;
            QuerySchemePlugin.ShowRefreshIcon = false;
            // Tabs appear in insertion order: strategies, then entrusts, then deals.
            QueryGroupPanel.Panels.Add(QuerySchemePlugin);

            QuerySchemeEntrustPlugin = IoC.Get<IPlugin>("AlgoQuerySchemeEntrustViewModel") as IQueryPlugin;
            QuerySchemeEntrustPlugin.Title = "委托";
            QuerySchemeEntrustPlugin.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(QuerySchemeEntrustPlugin);
            
            QuerySchemeDealPlugin = IoC.Get<IPlugin>("AlgoQuerySchemeDealViewModel") as IQueryPlugin;
            QuerySchemeDealPlugin.Title = "成交";
            QuerySchemeDealPlugin.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(QuerySchemeDealPlugin);

        }
    }
}
