/*
 * Builds the smart-algo trading screen, which is exported by name and created fresh for each
 * import. The constructor resolves the entrust plugin, a scheme query plugin and a group panel by
 * name from the IoC container. It then creates the tab panels, gives each a title and adds them to
 * the group panel in order. Finally it applies the session account's trade group. UpdateGroup
 * sends a new group id to the base and to the three top-level plugins. OnClosed closes the entrust
 * plugin before the base close runs.
 */
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// NonShared gives every import its own instance, so each opened screen resolves its own set of
    /// child plugins.
    /// </summary>
    [Export("SmartAlgoTradeViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SmartAlgoTradeViewModel : ToolPlugin
    {
        public IPlugin SmartAlgoEntrustPlugin
        {
            get => GetValue(() => SmartAlgoEntrustPlugin);
            set => SetValue(() => SmartAlgoEntrustPlugin, value);
        }

        public IQueryPlugin QuerySchemePlugin
        {
            get => GetValue(() => QuerySchemePlugin);
            set => SetValue(() => QuerySchemePlugin, value);
        }

        public IQueryGroupPanel QueryGroupPanel
        {
            get => GetValue(() => QueryGroupPanel);
            set => SetValue(() => QueryGroupPanel, value);
        }

        public SmartAlgoTradeViewModel()
        {
            // InitData must come first, because UpdateGroup forwards to plugins that InitData
            // creates; before that they are null and the calls would skip them.
            this.InitData();
            // The starting group comes from the current session account's trade account group.
            UpdateGroup(SessionCache.AccountObj.TradeAccountGroup);
        }

        public IQueryPlugin QuerySchemeDetailPlugin
        {
            get => GetValue(() => QuerySchemeDetailPlugin);
            set => SetValue(() => QuerySchemeDetailPlugin, value);
        }

        public IQueryPlugin QuerySchemeEntrustPlugin
        {
            get => GetValue(() => QuerySchemeEntrustPlugin);
            set => SetValue(() => QuerySchemeEntrustPlugin, value);
        }

        public IQueryPlugin QuerySchemeDealPlugin
        {
            get => GetValue(() => QuerySchemeDealPlugin);
            set => SetValue(() => QuerySchemeDealPlugin, value);
        }

        public IQueryPlugin QuerySchemePositionPlugin
        {
            get => GetValue(() => QuerySchemePositionPlugin);
            set => SetValue(() => QuerySchemePositionPlugin, value);
        }

        public IQueryPlugin QueryHisInfoPlugin
        {
            get => GetValue(() => QueryHisInfoPlugin);
            set => SetValue(() => QueryHisInfoPlugin, value);
        }

        /// <summary>
        /// Only the entrust plugin, the scheme query plugin and the group panel receive the group
        /// id here; the tab panels are not called directly.
        /// </summary>
        public override void UpdateGroup(int groupId)
        {
            base.UpdateGroup(groupId);
            // The null-conditional calls skip any plugin that is not set; the casts throw if a set
            // value does not implement IPlugin.
            this.SmartAlgoEntrustPlugin?.UpdateGroup(groupId);
            ((IPlugin)this.QuerySchemePlugin)?.UpdateGroup(groupId);
            ((IPlugin)this.QueryGroupPanel)?.UpdateGroup(groupId);
        }
        /// <summary>
        /// The entrust plugin is closed only if it implements IViewAware; otherwise it is skipped.
        /// </summary>
        public override void OnClosed()
        {
            (this.SmartAlgoEntrustPlugin as IViewAware)?.TryClose();
            base.OnClosed();
        }

        #region private

        private void InitData()
        {
            // Each plugin is fetched by its export name, and each cast throws InvalidCastException
            // if the resolved object lacks the target interface.
            this.SmartAlgoEntrustPlugin = Bribebex.WPF.Core.IoC.Get<Bribebex.PBOXFAST.Infrastructure.IPlugin>("SmartAlgoEntrustViewModel");
            this.QuerySchemePlugin = (IQueryPlugin)Bribebex.WPF.Core.IoC.Get<IPlugin>("SmartAlgoQuerySchemeViewModel");
            this.QueryGroupPanel = (IQueryGroupPanel)Bribebex.WPF.Core.IoC.Get<IPlugin>("QueryGroupPanelViewModel");

            this.QuerySchemeDetailPlugin = (IQueryPlugin)Bribebex.WPF.Core.IoC.Get<IPlugin>("SmartAlgoQuerySchemeDetailViewModel");
            // Every tab panel gets a caption and has ShowRefresh turned off before it is added.
            this.QuerySchemeDetailPlugin.Title = "成份";
            this.QuerySchemeDetailPlugin.ShowRefresh = false;
            // The order of Add calls sets the order in Panels: components, entrusts, deals,
            // positions, then details.
            this.QueryGroupPanel.Panels.Add(this.QuerySchemeDetailPlugin);

            this.QuerySchemeEntrustPlugin = (IQueryPlugin)Bribebex.WPF.Core.IoC.Get<IPlugin>("SmartAlgoQueryEntrustViewModel");
            this.QuerySchemeEntrustPlugin.Title = "委托";
            this.QuerySchemeEntrustPlugin.ShowRefresh = false;
            this.QueryGroupPanel.Panels.Add(this.QuerySchemeEntrustPlugin);

            this.QuerySchemeDealPlugin = (IQueryPlugin)Bribebex.WPF.Core.IoC.Get<IPlugin>("SmartAlgoQueryDealViewModel");
            this.QuerySchemeDealPlugin.Title = "成交";
            this.QuerySchemeDealPlugin.ShowRefresh = false;
            this.QueryGroupPanel.Panels.Add(this.QuerySchemeDealPlugin);

            this.QuerySchemePositionPlugin = (IQueryPlugin)Bribebex.WPF.Core.IoC.Get<IPlugin>("QuerySchemeHisPositionViewModel");
            this.QuerySchemePositionPlugin.Title = "持仓";
            this.QuerySchemePositionPlugin.ShowRefresh = false;
            this.QueryGroupPanel.Panels.Add(this.QuerySchemePositionPlugin);

            this.QuerySchemePositionPlugin = (IQueryPlugin)Bribebex.WPF.Core.IoC.Get<IPlugin>("SmartAlgoQueryHisInfoViewModel");
            this.QuerySchemePositionPlugin.Title = "明细";
            this.QuerySchemePositionPlugin.ShowRefresh = false;
            // Only this last panel also turns off ShowRefreshIcon.
            this.QuerySchemePositionPlugin.ShowRefreshIcon = false;

            this.QueryGroupPanel.Panels.Add(this.QuerySchemePositionPlugin);

        }
        #endregion
    }
}
