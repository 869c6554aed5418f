/*
 * Sets up the panels of a margin online-vote trade view and handles one refresh shortcut. When a
 * stored settings-menu plugin has settings, InitialPanels takes the entrust and query-group panels
 * from it; otherwise SetDefaultPanels builds defaults. In both paths a stock risk notice panel is
 * added only when ShowStockRiskNoticePanel is true. HandleShortcut refreshes whichever query panel
 * is current for one key and passes every other key to the base class.
 */
using System;
using System.Threading.Tasks;

using System.Runtime.CompilerServices;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    [global::System.ComponentModel.Composition.Export("MarginOnlineVoteViewModel", typeof(global::Bribebex.PBOXFAST.Infrastructure.IPlugin))]
    [global::System.ComponentModel.Composition.PartCreationPolicy(global::System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class MarginOnlineVoteViewModel : TradePlugin
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MarginOnlineVoteViewModel()
        {
            base.UpdateGroup(205);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitialPanels()
        {
            SettingMenuPlugin settingMenuPlugin = TradeHelper.GetSettingMenuPlugin(ProtectedStrings.Get(9930), base.SecuUser.NodeType, null);
            // Without stored settings the view falls back to a fixed default layout.
            if (!settingMenuPlugin.HasSetting)
            {
                this.SetDefaultPanels();
            }
            else
            {
                base.EntrustPanel = settingMenuPlugin.EntrustPanel;
                if (base.ShowStockRiskNoticePanel)
                {
                    base.StockRiskNoticePanel = IoC.Get<IPlugin>(ProtectedStrings.Get(9984));
                    // The notice panel is parameterized from RiskNoticeDictionary; the indexer
                    // throws KeyNotFoundException if stockRiskNoticeKey is absent.
                    base.StockRiskNoticePanel.UpdateParam(base.RiskNoticeDictionary[base.stockRiskNoticeKey]);
                }
                base.QueryGroupPanel = settingMenuPlugin.QueryGroupPanel;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            bool handled = false;
            string key = shortcut.Key;
            // This shortcut is reported as handled even when no query panel is current, so it
            // never reaches the base handler.
            if (key == ProtectedStrings.Get(13504))
            {
                if (this.QueryGroupPanel.Current != null)
                {
                    await this.QueryGroupPanel.Current.OnRefresh();
                }
                handled = true;
                return handled;
            }
            return await base.HandleShortcut(shortcut);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDefaultPanels()
        {
            // int.Parse throws FormatException if the menu constant is not numeric.
            base.TradeMenuId = int.Parse(Constant.MENU_TRADE);
            base.EntrustPanel = (IEntrustPanel)IoC.Get<IPlugin>(ProtectedStrings.Get(10046));
            if (base.ShowStockRiskNoticePanel)
            {
                base.StockRiskNoticePanel = IoC.Get<IPlugin>(ProtectedStrings.Get(9984));
                base.StockRiskNoticePanel.UpdateParam(base.RiskNoticeDictionary[base.stockRiskNoticeKey]);
            }
            base.QueryGroupPanel = (IQueryGroupPanel)IoC.Get<IPlugin>(ProtectedStrings.Get(7786));
            // Each default query tab is resolved from the container, given a title, has its own
            // refresh control hidden, and is appended in order, so tab order follows these four
            // blocks. The casts throw InvalidCastException if a resolved plugin does not implement
            // the expected interface.
            IQueryPlugin queryPlugin = (IQueryPlugin)IoC.Get<IPlugin>(ProtectedStrings.Get(10108));
            queryPlugin.Title = ProtectedStrings.Get(10178);
            queryPlugin.ShowRefresh = false;
            base.QueryGroupPanel.Panels.Add(queryPlugin);
            IQueryPlugin queryPlugin2 = (IQueryPlugin)IoC.Get<IPlugin>(ProtectedStrings.Get(10198));
            queryPlugin2.Title = ProtectedStrings.Get(10268);
            queryPlugin2.ShowRefresh = false;
            base.QueryGroupPanel.Panels.Add(queryPlugin2);
            IQueryPlugin queryPlugin3 = (IQueryPlugin)IoC.Get<IPlugin>(ProtectedStrings.Get(10288));
            queryPlugin3.Title = ProtectedStrings.Get(10354);
            queryPlugin3.ShowRefresh = false;
            base.QueryGroupPanel.Panels.Add(queryPlugin3);
            IQueryPlugin queryPlugin4 = (IQueryPlugin)IoC.Get<IPlugin>(ProtectedStrings.Get(10370));
            queryPlugin4.Title = ProtectedStrings.Get(10442);
            queryPlugin4.ShowRefresh = false;
            base.QueryGroupPanel.Panels.Add(queryPlugin4);
        }
    }
}
