/*
 * Builds a trading shell that holds an order-entry panel and a group of query panels. The
 * constructor calls UpdateGroup and then InitialPanels. InitialPanels takes both panels from a
 * saved custom setting when one exists; otherwise it resolves default panels by export name from
 * IoC and fills the query group with three query plugins. F5 refreshes the query panel that is
 * current in the group, and other shortcuts go to the base QueryPlugin.
 */
using System;
using System.Collections.Generic;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using System.ComponentModel.Composition;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;


namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported by name as an IPlugin, and NonShared makes each resolution create a fresh shell
    /// with its own panels.
    /// </summary>
    [Export("KSAIV1NewShareShellViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class KSAIV1NewShareShellViewModel : QueryPlugin
    {
        public KSAIV1NewShareShellViewModel()
        {
            UpdateGroup(168);
            InitialPanels();
        }

        /// <summary>
        /// 交易面板
        /// </summary>
        public IEntrustPanel EntrustPanel
        {
            get { return GetValue(() => EntrustPanel); }
            set { SetValue(() => EntrustPanel, value); }
        }

        /// <summary>
        /// 行情面板
        /// </summary>
        public IQuotationPanel QuotationPanel
        {
            get { return GetValue(() => QuotationPanel); }
            set { SetValue(() => QuotationPanel, value); }
        }

        /// <summary>
        /// 查询面板
        /// </summary>
        public IQueryGroupPanel QueryGroupPanel
        {
            get { return GetValue(() => QueryGroupPanel); }
            set { SetValue(() => QueryGroupPanel, value); }
        }


        /// <summary>
        /// 加载交易面板和查询面板
        /// </summary>
        protected void InitialPanels()
        {
             //直接使用自定义设置
            var pset = TradeHelper.GetSettingMenuPlugin("定制炒股1.0", SecuUser.NodeType, 
                new Dictionary<string,Predicate<object>>(){
                    {"EntrustQueryPlugin",o=> { var d=o as Bribebex.TradeApi.EntrustQryResponse; return d.ExchangeType != "HK" && d.ExchangeType != "US"; } }
                });

            // The lookup's filter for EntrustQueryPlugin keeps a row only when its ExchangeType is
            // neither "HK" nor "US", so an "HK" order is dropped. Without a saved setting, the
            // default panels below are built.
            if (!pset.HasSetting)
            {
                EntrustPanel = IoC.Get<IPlugin>("Quantization.Entrust.ViewModels.KSAIV1CustomerEntrustShellViewModel") as IEntrustPanel;
                QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;
                var MyEntrustDelegationPlugin = IoC.Get<IPlugin>("Quantization.TreadingConfigPlugin.ViewModels.KSAIV1MyEntrustDelegationViewModel") as IQueryPlugin;
                MyEntrustDelegationPlugin.Title = "我的委托";
                MyEntrustDelegationPlugin.ShowRefresh = false;
                // Query plugins are added in the order delegation, position, trades, each with
                // ShowRefresh turned off.
                QueryGroupPanel.Panels.Add(MyEntrustDelegationPlugin);
                var MyPositionPlugin = IoC.Get<IPlugin>("MyPositionQueryPlugin") as IQueryPlugin;
                MyPositionPlugin.Title = "我的持仓";
                MyPositionPlugin.ShowRefresh = false;
                QueryGroupPanel.Panels.Add(MyPositionPlugin);

                var actionPlugin = IoC.Get<IPlugin>("Quantization.ActionQueryGroupPluginForShare.ViewModels.KSAIV1ActionQueryGroup") as IQueryPlugin;
                actionPlugin.Title = "我的交易";
                actionPlugin.ShowRefresh = false;
                QueryGroupPanel.Panels.Add(actionPlugin);
                
            }
            else
            {
                // A saved setting supplies both panels, and no default query plugins are added to
                // its group.
                EntrustPanel = pset.EntrustPanel;
                QueryGroupPanel = pset.QueryGroupPanel;
            }
        }
        
        
        protected override async System.Threading.Tasks.Task<bool> HandleShortcut(IShortcut shortcut)
        {

            switch (shortcut.Key)
            {
                case "F5":
                    // F5 is reported as handled even when no query panel is current, so it never
                    // reaches the base handler.
                    if(QueryGroupPanel.Current != null)
                        await QueryGroupPanel.Current.OnRefresh();
                    return true;
            }
            return await base.HandleShortcut(shortcut);
        }
    }
}
