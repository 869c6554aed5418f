/*
 * Builds the option-combination exercise page as an exported plugin; the constructor calls
 * UpdateGroup(176). InitialPanels reuses the panels from the saved menu setting when one exists.
 * Otherwise it creates an OptionCombExercisePanelViewModel and a query group holding an
 * application query and the day's entrusts. Unlike the entrust page, it subscribes to no messages,
 * so the query group stays as InitialPanels set it.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Option.Models;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using System.Windows;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Option.ViewModels
{
    [Export("OptionCombExerciseViewModel", typeof(IPlugin))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public  class OptionCombExerciseViewModel: TradePlugin
    {
        public OptionCombExerciseViewModel()
        {
            this.UpdateGroup(176);
        }

        protected override void InitialPanels()
        {
            var settingPlugin = TradeHelper.GetSettingMenuPlugin("OptionCombExerciseViewModel", OptionUser.NodeType);
            if (!settingPlugin.HasSetting)
            {
                // Created with new rather than through IoC, so this panel is not resolved by its
                // export name.
                this.EntrustPanel = new ViewModels.OptionCombExercisePanelViewModel();
                this.QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;
                var viewModel = IoC.Get<IPlugin>("QueryOptionCombExerciseViewModel") as IQueryPlugin;
                // Refresh is hidden on both query panels, in the order they are added.
                viewModel.Title = "申请查询";  viewModel.ShowRefresh = false;
                this.QueryGroupPanel.Panels.Add(viewModel);
                var viewModel2 = IoC.Get<IPlugin>("QueryOptionEntrustViewModel") as IQueryPlugin;
                viewModel2.Title = "当日委托";
                viewModel2.ShowRefresh = false;
                this.QueryGroupPanel.Panels.Add(viewModel2); 
            }
            else
            {
                // With a saved setting, both panels come from it and none of the defaults are
                // built.
                this.EntrustPanel = settingPlugin.EntrustPanel;
                this.QueryGroupPanel = settingPlugin.QueryGroupPanel;
            }
        }
    }
}
