/*
 * Builds the option-exercise trading screen as a plugin and maps function keys to actions on its
 * panels. InitialPanels always takes the quotation panel from the container. It then uses the
 * entrust and query panels from the "OptionExercise" menu setting if one exists. Otherwise it
 * builds a default exercise panel and a query group holding a position list and an
 * exercisable-unit list. HandleShortcut covers F3 to F6 and passes any other key to the base
 * class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Option.ViewModels
{
    /// <summary>
    /// NonShared creation gives each import its own instance, so panel state is not shared between
    /// screens.
    /// </summary>
    [Export("OptionExerciseViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [NeedUser(UserType = UserType.Option)]
    public class OptionExerciseViewModel : TradePlugin
    {
        public OptionExerciseViewModel()
        {
            this.UpdateGroup(135);
        }

        protected override void InitialPanels()
        {
            this.QuotationPanel = (IQuotationPanel)IoC.Get<IPlugin>("QuotationPanelViewModel");
            // The query dictionary gives the setting lookup the same HoldType filter that the
            // default position list uses, so both paths filter positions alike.
            var setting = TradeHelper.GetSettingMenuPlugin("OptionExercise", this.OptionUser.NodeType, this.GetCurrentPanelQuery());
            if (setting.HasSetting)
            {
                this.EntrustPanel = setting.EntrustPanel;
                this.QueryGroupPanel = setting.QueryGroupPanel;
            }
            else
            {
                this.EntrustPanel = new OptionExercisePanelViewModel();
                this.QueryGroupPanel = (IQueryGroupPanel)IoC.Get<IPlugin>("QueryGroupPanelViewModel");
                var holdPlugin = (IQueryPlugin)IoC.Get<IPlugin>("QueryOptionPositionViewModel");
                holdPlugin.Title = "期权持仓";
                holdPlugin.ShowRefresh = false;
                holdPlugin.Filter = o => (o as OptionQryPositionResponse).HoldType == '0';
                this.QueryGroupPanel.Panels.Add(holdPlugin);
                var orderPlugin = (IQueryPlugin)IoC.Get<IPlugin>("OptionQryOptionOrderPlugin");
                orderPlugin.Title = "可行权单元";
                orderPlugin.ShowRefresh = false;
                this.QueryGroupPanel.Panels.Add(orderPlugin);
            }
        }

        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            bool result = false;
            switch (shortcut.Key)
            {
                case "F3":
                    // F3 reports the key as handled even when no query panel is selected.
                    if (this.QueryGroupPanel.Current != null)
                        await this.QueryGroupPanel.Current.OnRefresh();
                    result = true;
                    break;
                case "F4":
                    // F4 is published only while a position list is selected; otherwise result
                    // stays false and the base handler is not consulted.
                    if (this.QueryGroupPanel.Current is IQueryPositionPlugin)
                    {
                        this.ShortcutPublish(shortcut);
                        result = true;
                    }
                    break;
                case "F5":
                    this.ShortcutPublish(shortcut);
                    result = true;
                    break;
                case "F6":
                    // F6 switches the query group to its position plugin.
                    this.QueryGroupPanel.Select<IQueryPositionPlugin>();
                    result = true;
                    break;
                default:
                    result = await base.HandleShortcut(shortcut);
                    break;
            }
            return result;
        }

        private Dictionary<string, Predicate<object>> GetCurrentPanelQuery()
        {
            Dictionary<string, Predicate<object>> query = new Dictionary<string, Predicate<object>>();
            // The key "OptionHoldPlugin" names the panel this predicate applies to.
            query.Add("OptionHoldPlugin", o => (o as OptionQryPositionResponse).HoldType == '0');
            return query;
        }
    }
}
