/*
 * Builds the option-combination entrust page as an exported plugin: an entrust panel plus a group
 * of query panels. InitialPanels reuses the panels from the saved menu setting when one exists,
 * and otherwise builds a default panel with two query tabs. The constructor calls UpdateGroup(172)
 * and subscribes to combination buy/sell change messages. On each message CombBSChange rebuilds
 * the query group to fit the new value, then calls UpdateGroup again with the same value.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Option.Models;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using System;
using System.Windows;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Option.ViewModels
{
    /// <summary>
    /// The contract name lets IoC lookups by this string resolve the class, and NonShared gives
    /// each lookup its own instance.
    /// </summary>
    [Export("OptionCombEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public  class OptionCombEntrustViewModel: TradePlugin
    {
        public OptionCombEntrustViewModel()
        {
            this.UpdateGroup(172);

            this.SubscribeEvents();
        }

        protected override void InitialPanels()
        {
            // The setting is looked up by this page's name and the node type of OptionUser; when
            // it has a setting, its panels are taken as they are.
            var settingPlugin = TradeHelper.GetSettingMenuPlugin("OptionCombEntrustViewModel", OptionUser.NodeType);
            if (!settingPlugin.HasSetting)
            {
                this.EntrustPanel = new ViewModels.OptionCombEntrustPanelViewModel();
                this.QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;
                var viewModel = IoC.Get<IPlugin>("QueryOptionCombEntrustViewModel") as IQueryPlugin;
                viewModel.Title = "申请查询";
                viewModel.ShowRefresh = false;
                // Panels appear in the order they are added: the combination application query
                // first, then the day's entrusts, both with refresh hidden.
                this.QueryGroupPanel.Panels.Add(viewModel);
                var viewModel2 = IoC.Get<IPlugin>("QueryOptionEntrustViewModel") as IQueryPlugin;
                viewModel2.Title = "当日委托";
                viewModel2.ShowRefresh = false;
                this.QueryGroupPanel.Panels.Add(viewModel2);
            }
            else
            {
                this.EntrustPanel = settingPlugin.EntrustPanel;
                this.QueryGroupPanel = settingPlugin.QueryGroupPanel;
            }
        }
        private void SubscribeEvents()
        {
            this.EventAggregator.GetEvent<PubSubEvent<OptionCombBSChangedMessage>>().Subscribe(this.CombBSChange);
        }

        private void CombBSChange(OptionCombBSChangedMessage message)
        {
            // Every message replaces the whole query group with a freshly resolved one, so panels
            // added for an earlier message are not carried over.
            this.QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;
            // Only '1' and '2' add a combination-specific query; any other value leaves just the
            // day's entrust panel.
            switch (message.CombBS)
            {
                case '1':
                    var viewModel = IoC.Get<IPlugin>("QueryOptionCombEntrustViewModel") as IQueryPlugin;
                    viewModel.Title = "申请查询";
                    viewModel.ShowRefresh = false;
                    this.QueryGroupPanel.Panels.Add(viewModel);
                    break;
                case '2':
                    var viewModel2 = IoC.Get<IPlugin>("QueryOptionCombSplitEntrustViewModel") as IQueryPlugin;
                    viewModel2.Title = " 组合拆分申请查询";
                    viewModel2.ShowRefresh = false;
                    this.QueryGroupPanel.Panels.Add(viewModel2);
                    break;
            }
            // Added after the switch whatever the value, so it is always the last panel.
            var viewModel3 = IoC.Get<IPlugin>("QueryOptionEntrustViewModel") as IQueryPlugin;
                viewModel3.Title = "当日委托";
                viewModel3.ShowRefresh = false;
                this.QueryGroupPanel.Panels.Add(viewModel3); 

            // Called after the panels are rebuilt, with the same group value used in the
            // constructor.
            this.UpdateGroup(172);
        }

    }
}
