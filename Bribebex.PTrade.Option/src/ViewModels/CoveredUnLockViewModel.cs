/*
 * Sets up a trading plugin that combines an entrust panel with a query group panel and routes
 * keyboard shortcuts for them. InitialPanels takes both panels from a named settings menu when one
 * exists. Otherwise InitialPanelByCode builds them directly and adds a holdings query tab.
 * Validate supplies the row filter handed to that settings lookup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Option.ViewModels
{
    /// <summary>
    /// 备兑解锁 单一版本
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("CoveredUnLockViewModel", typeof(IPlugin))]
    [NeedUser(UserType = UserType.Option)]
    public class CoveredUnLockViewModel : TradePlugin
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CoveredUnLockViewModel()
        {
            this.UpdateGroup(137);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitialPanels()
        {
            // Looks up a saved panel setup by this settings name for the option user's node type,
            // passing along the filters built by Validate.
            var setting = TradeHelper.GetSettingMenuPlugin("备兑解锁设置", OptionUser.NodeType, Validate());
            // With no saved setup, the panels are built in code, and the early return keeps the
            // assignments below from replacing them.
            if (!setting.HasSetting)
            {
                InitialPanelByCode();
                return;
            }
            EntrustPanel = setting.EntrustPanel;
            QueryGroupPanel = setting.QueryGroupPanel;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitialPanelByCode()
        {
            EntrustPanel = new CoveredUnLockPanelViewModel();
            // Both query parts are resolved from the IoC container by export name; the holdings
            // tab gets its title and has its refresh button hidden before being added.
            QueryGroupPanel = (IQueryGroupPanel)IoC.Get<IPlugin>("QueryGroupPanel");
            var queryCovered = (IQueryPlugin)IoC.Get<IPlugin>("QueryCoveredViewModel");
            queryCovered.Title = "持仓";
            queryCovered.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(queryCovered);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, Predicate<Object>> Validate()
        {
            var dict = new Dictionary<String, Predicate<Object>>();
            // Keeps only entrust rows whose EntrustBS is '2', registered under the holdings filter
            // key.
            Predicate<Object> predicate = o => (o as OptionQryEntrustResponse).EntrustBS == '2';
            dict.Add("备兑解锁持仓", predicate);
            return dict;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async override Task<bool> HandleShortcut(IShortcut shortcut)
        {
            bool ret = false;
            switch (shortcut.Key)
            {
                // These keys are swallowed here: ret stays false and the base handler never sees
                // them.
                case "F2":
                case "RightCtrl":
                case "RightShift":
                case "Alt+Q":
                case "Alt+Q1":
                case "F8":
                case "F9":
                case "F10":
                case "F12":
                case "Shift+Q":
                case "Shift+Q1":
                    break;
                case "Enter":
                    ShortcutPublish(shortcut);
                    ret = true;
                    break;
                case "Ctrl+R":
                    // Only the currently selected query panel is refreshed; if there is none, or
                    // it returns no task, nothing is awaited, yet the key still counts as handled.
                    var refresh = QueryGroupPanel.Current?.OnRefresh();
                    if (refresh != null)
                        await refresh;
                    ret = true;
                    break;
                default:
                    // Any other key is left to the TradePlugin base handling, whose result is
                    // returned as is.
                    ret = await base.HandleShortcut(shortcut);
                    break;
            }
            return ret;
        }

    }
}
