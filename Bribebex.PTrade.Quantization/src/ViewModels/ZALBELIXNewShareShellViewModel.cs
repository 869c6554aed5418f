/*
 * A trading shell view model that assembles an entrust panel and a query group panel, either from
 * a saved setting plugin or from a default set of query plugins resolved through IoC. The
 * constructor sets the group and then calls InitialPanels, so the panels exist once construction
 * finishes. NewSettingDictionary supplies a row filter, keyed by plugin name, to the setting
 * lookup. HandleShortcut sends F9 to whichever query panel is current and passes every other key
 * to the base class.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using IoC = Bribebex.WPF.Core.IoC;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [Export("ZALBELIXNewShareShellViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ZALBELIXNewShareShellViewModel : QueryPlugin
    {
        public ZALBELIXNewShareShellViewModel()
        {
            // The group is set before the panels are built, so it is already in place when the
            // plugins are resolved.
            UpdateGroup((int)XGroup.量化);
            InitialPanels();
        }

        public IEntrustPanel EntrustPanel
        {
            get => GetValue(() => EntrustPanel);
            set => SetValue(() => EntrustPanel, value);
        }

        public IQuotationPanel QuotationPanel
        {
            get => GetValue(() => QuotationPanel);
            set => SetValue(() => QuotationPanel, value);
        }

        public IQueryGroupPanel QueryGroupPanel
        {
            get => GetValue(() => QueryGroupPanel);
            set => SetValue(() => QueryGroupPanel, value);
        }

        /// <summary>
        /// A saved setting takes priority. Only when the setting plugin reports HasSetting false
        /// does it fall back to NewPanels and return early.
        /// </summary>
        protected void InitialPanels()
        {
            var settingPlugin = TradeHelper.GetSettingMenuPlugin(PluginName.SettingPanel, SecuUser.NodeType,NewSettingDictionary());
            if (!settingPlugin.HasSetting)
            {
                NewPanels();
                return;
            }
            EntrustPanel = settingPlugin.EntrustPanel;
            QueryGroupPanel = settingPlugin.QueryGroupPanel;
        }

        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            var handled = false;

            switch (shortcut.Key)
            {
                case "F9":
                    // If no panel is current, or OnRefresh gives back no task, there is nothing to
                    // await. F9 still counts as handled, so the base class never sees it.
                    var refresh = QueryGroupPanel.Current?.OnRefresh();
                    if (refresh != null)
                        await refresh;
                    handled = true;
                    break;
                default:
                    handled = await base.HandleShortcut(shortcut);
                    break;

            }

            return handled;
        }

        /// <summary>
        /// Builds the default layout. The three query plugins are added to Panels in this order,
        /// which sets their order inside the group. ShowRefresh is turned off on each of them.
        /// </summary>
        private void NewPanels()
        {
            EntrustPanel = IoC.Get<IPlugin>(PluginName.EntrustPanel) as IEntrustPanel;
            QueryGroupPanel = IoC.Get<IPlugin>(PluginName.QueryGroupPanel) as IQueryGroupPanel;

            var query = IoC.Get<IPlugin>("KSAIJK") as IQueryPlugin;
            query.Title = "今日委托";
            query.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(query);

            var query1 = IoC.Get<IPlugin>("KSAIDR") as IQueryPlugin;
            query1.Title = "历史委托";
            query1.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(query1);

            var query2 = IoC.Get<IPlugin>("ZALBELIXReDealPlugin") as IQueryPlugin;
            query2.Title = "当日对账";
            query2.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(query2);
        }

        /// <summary>
        /// Maps the "KSAIJK" plugin to a predicate. The predicate keeps only EntrustQryResponse
        /// rows whose ExchangeType is neither "SI" nor "T0". For example, a row with "SI" is
        /// dropped and a row with any other code is kept.
        /// </summary>
        private Dictionary<string, System.Predicate<object>> NewSettingDictionary()
        {
            var dic = new Dictionary<string, System.Predicate<object>>();
            System.Predicate<object> pm = o => {
                var model = o as EntrustQryResponse;
                return model.ExchangeType != "SI" && model.ExchangeType != "T0";
            };
            dic.Add("KSAIJK", pm);
            return dic;
        }
    }
}
