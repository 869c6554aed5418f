/*
 * Builds an entrust query view for the quantization trade menu from a mode key passed to
 * UpdateParam. The key picks a header text, whether a second group panel is shown, and the IoC
 * contract names of the query plugins to resolve. ShowPlugin then fills QueryGroupPanel, and
 * CYQueryGroupPanel when IsShowCY is true, with plugins whose Filter delegates split the same
 * response records between the two panels. Later AHStockRefreshMessage messages, subscribed in
 * RegisterMessages, refresh each plugin of the second panel in turn. The plugin-name fields are
 * written only in UpdateParam and read only in ShowPlugin, so UpdateParam is what builds the
 * panels.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System;

using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Threading;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported as IPlugin under a contract name; NonShared makes the MEF container create a
    /// separate instance per request, so each view keeps its own mode, names and panels.
    /// </summary>
    [Export("QuantizationTradeEntrustExViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuantizationTradeEntrustExViewModel : Plugin
    {
        /// <summary>
        /// Mode key from UpdateParam; both UpdateParam and ShowPlugin branch on it by exact,
        /// case-sensitive string comparison.
        /// </summary>
        private string _Mode;
        /// <summary>
        /// IoC contract names for the main panel's two plugins, assigned in every mode branch of
        /// UpdateParam.
        /// </summary>
        private string _StockEntrustPlugin;
        private string _StockEntrustPlugin1;
        /// <summary>
        /// Contract names for the second panel's plugins; only the modes that set IsShowCY to true
        /// assign them, and ShowPlugin reads them only in that case.
        /// </summary>
        private string _CYStockEntrustPlugin;
        private string _CYStockEntrustPlugin1;

        public IQueryGroupPanel QueryGroupPanel
        {
            get { return GetValue(() => QueryGroupPanel); }
            set { SetValue(() => QueryGroupPanel, value); }
        }

        /// <summary>
        /// Decides whether ShowPlugin builds CYQueryGroupPanel; when false this class never creates
        /// that panel, and ShowPlugin1's null check then skips the refresh.
        /// </summary>
        public bool IsShowCY
        {
            get { return GetValue(() => IsShowCY); }
            set { SetValue(() => IsShowCY, value); }
        }

        public IQueryGroupPanel CYQueryGroupPanel
        {
            get { return GetValue(() => CYQueryGroupPanel); }
            set { SetValue(() => CYQueryGroupPanel, value); }
        }

        public string EntrustHeader
        {
            get { return GetValue(() => EntrustHeader); }
            set { SetValue(() => EntrustHeader, value); }
        }

        public QuantizationTradeEntrustExViewModel()
        {
        }

        /// <summary>
        /// Each branch sets the header, IsShowCY and the contract names before ShowPlugin runs,
        /// because ShowPlugin reads all of them; the asha and asz branches also pass a
        /// mode-specific number to the inherited UpdateGroup first.
        /// </summary>
        public override void UpdateParam(object param)
        {
            _Mode = param as string;
            if (_Mode == "trade_entrust_asha")
            {
                this.EntrustHeader = "A股 AH";
                this.IsShowCY = true;
                _StockEntrustPlugin = "StockEntrustPlugin";
                _StockEntrustPlugin1 = "StockEntrustPlugin1";
                _CYStockEntrustPlugin = "StockEntrustPlugin2";
                _CYStockEntrustPlugin1 = "StockEntrustPlugin3";

                UpdateGroup(152);
            }
            else if (_Mode == "trade_entrust_hsha")
            {
                this.EntrustHeader = "港股通AH";
                this.IsShowCY = false;
                _StockEntrustPlugin = "StockEntrustPlugin";
                _StockEntrustPlugin1 = "StockEntrustPlugin1";
            }
            else if (_Mode == "trade_entrust_asz")
            {
                this.EntrustHeader = "A股SZ";
                this.IsShowCY = true;
                _StockEntrustPlugin = "StockEntrustPlugin";
                _StockEntrustPlugin1 = "StockEntrustPlugin1";
                _CYStockEntrustPlugin = "StockEntrustPlugin2";
                _CYStockEntrustPlugin1 = "StockEntrustPlugin3";
                UpdateGroup(160);
            }
            else if (_Mode == "trade_entrust_hssz")
            {
                this.EntrustHeader = "港股通SZ";
                this.IsShowCY = false;
                _StockEntrustPlugin = "StockEntrustPlugin";
                _StockEntrustPlugin1 = "StockEntrustPlugin1";
            }
            else if (_Mode == "trade_entrust_Option")
            {
                this.EntrustHeader = "期权";
                this.IsShowCY = false;
                _StockEntrustPlugin = "StockEntrustPlugin";
                _StockEntrustPlugin1 = "StockEntrustPlugin1";
            }
            // Called after the mode branch so the flag and names are already in place when plugins
            // are resolved.
            ShowPlugin();
        }

        private void ShowPlugin()
        {
            // The parsed menu id is copied to the first plugin of each panel below.
            this.TradeMenuId = int.Parse(Constant.MENU_QUANTIZATION);

            #region  QueryGroupPanel

            // Plugins resolved below are appended to this panel's Panels in the order they are
            // added.
            this.QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanel") as IQueryGroupPanel;
            var stockEntrustPlugin = IoC.Get<IPlugin>(_StockEntrustPlugin) as IQueryPlugin;
            stockEntrustPlugin.Title = "全部";
            stockEntrustPlugin.ShowRefresh = false;
            stockEntrustPlugin.TradeMenuId = this.TradeMenuId;
            // The asha and hsha filters are complements over ExchangeType: a record with "2"
            // passes in asha mode but not hsha, while "1" or "3" passes only in hsha. Records are
            // cast with as to EntrustQryResponse here, and to MarginEntrustQryResponse in asz
            // mode.
            if (_Mode == "trade_entrust_asha")
            {
                stockEntrustPlugin.Filter = (oo) => {
                    var m = oo as EntrustQryResponse;
                    return m.ExchangeType != "1" && m.ExchangeType != "3";
                }; ;
            }
            else if (_Mode == "trade_entrust_hsha")
            {
                stockEntrustPlugin.Filter = (oo) => {
                    var m = oo as EntrustQryResponse;
                    return m.ExchangeType == "1" || m.ExchangeType == "3";
                };
            }
            else if (_Mode == "trade_entrust_asz")
            {
                // In asz mode the main panel keeps records whose EntrustProp is not "1", and the
                // second panel's filter keeps only those equal to "1", so each record lands in
                // exactly one panel.
                stockEntrustPlugin.Filter = (oo) => {
                    var m = oo as MarginEntrustQryResponse;
                    return m.EntrustProp != "1";
                };
            }
            this.QueryGroupPanel.Panels.Add(stockEntrustPlugin);
            // Same split as the first plugin, but over DealQryResponse or MarginDealQryResponse
            // records.
            var stockEntrustPlugin1 = IoC.Get<IPlugin>(_StockEntrustPlugin1) as IQueryPlugin;
            stockEntrustPlugin1.Title = "撤单";
            stockEntrustPlugin1.ShowRefresh = false;
            if (_Mode == "trade_entrust_asha")
            {
                stockEntrustPlugin1.Filter = (oo) => {
                    var m = oo as DealQryResponse;
                    return m.ExchangeType != "1" && m.ExchangeType != "3";
                };
            }
            else if (_Mode == "trade_entrust_hsha")
            {
                stockEntrustPlugin1.Filter = (oo) => {
                    var m = oo as DealQryResponse;
                    return m.ExchangeType == "1" || m.ExchangeType == "3";
                };
            }
            else if (_Mode == "trade_entrust_asz")
            {
                stockEntrustPlugin1.Filter = (oo) => {
                    var m = oo as MarginDealQryResponse;
                    return m.EntrustProp != "1";
                };
            }
            this.QueryGroupPanel.Panels.Add(stockEntrustPlugin1);

            // Option mode appends two more plugins resolved by the same contract
            // "StockEntrustPlugin2"; they differ only in title, in the EntrustBS char their filter
            // accepts ('1' or '2'), and in the number passed to UpdateGroup.
            if (_Mode == "trade_entrust_Option")
            {
                var stockEntrustPlugin2 = IoC.Get<IPlugin>("EntrusExciseWeekendsPlugin") as IQueryPlugin;
                stockEntrustPlugin2.Title = "行权委托";
                stockEntrustPlugin2.ShowRefresh = false;
                this.QueryGroupPanel.Panels.Add(stockEntrustPlugin2);
                var stockEntrustPlugin3 = IoC.Get<IPlugin>("StockEntrustPlugin2") as IQueryPlugin;
                stockEntrustPlugin3.Title = "买入委托";
                stockEntrustPlugin3.ShowRefresh = false;
                stockEntrustPlugin3.Filter = (oo) =>
                {
                    var m = oo as OptionQryEntrustResponse;
                    return m.EntrustBS == '1';
                };
                stockEntrustPlugin3.UpdateGroup(136);
                this.QueryGroupPanel.Panels.Add(stockEntrustPlugin3);
                var stockEntrustPlugin4 = IoC.Get<IPlugin>("StockEntrustPlugin2") as IQueryPlugin;
                stockEntrustPlugin4.Title = "卖出委托";
                stockEntrustPlugin4.ShowRefresh = false;
                stockEntrustPlugin4.Filter = (oo) =>
                {
                    var m = oo as OptionQryEntrustResponse;
                    return m.EntrustBS == '2';
                };
                stockEntrustPlugin4.UpdateGroup(50);
                this.QueryGroupPanel.Panels.Add(stockEntrustPlugin4);
            }

            // Built only in modes that also assigned the two CY contract names.
            if (IsShowCY)
            {
                #region CYQueryGroupPanel
                this.CYQueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanel") as IQueryGroupPanel;
                var cYStockEntrustPlugin = IoC.Get<IPlugin>(_CYStockEntrustPlugin) as IQueryPlugin;
                cYStockEntrustPlugin.Title = "全部";
                cYStockEntrustPlugin.ShowRefresh = false;
                // Both CY plugins get QueryProp "1", the same value their asha and asz filters
                // require in EntrustProp.
                cYStockEntrustPlugin.QueryProp = "1";
                cYStockEntrustPlugin.TradeMenuId = this.TradeMenuId;
                if (_Mode == "trade_entrust_asha")
                {
                    cYStockEntrustPlugin.Filter = (oo) => {
                        var m = oo as EntrustQryResponse;
                        return m.EntrustProp == "1";
                    };
                }
                else if (_Mode == "trade_entrust_asz")
                {
                    cYStockEntrustPlugin.Filter = (oo) => {
                        var m = oo as MarginEntrustQryResponse;
                        return m.EntrustProp == "1";
                    };
                }

                this.CYQueryGroupPanel.Panels.Add(cYStockEntrustPlugin);

                var cYStockEntrustPlugin1 = IoC.Get<IPlugin>(_CYStockEntrustPlugin1) as IQueryPlugin;
                cYStockEntrustPlugin1.Title = "撤单";
                cYStockEntrustPlugin1.ShowRefresh = false;
                cYStockEntrustPlugin1.QueryProp = "1";


                if (_Mode == "trade_entrust_asha")
                {
                    cYStockEntrustPlugin1.Filter = (oo) => {
                        var m = oo as DealQryResponse;
                        return m.EntrustProp == "1";
                    };
                }
                else if (_Mode == "trade_entrust_asz")
                {
                    cYStockEntrustPlugin1.Filter = (oo) => {
                        var m = oo as MarginDealQryResponse;
                        return m.EntrustProp == "1";
                    };
                }
                this.CYQueryGroupPanel.Panels.Add(cYStockEntrustPlugin1);
                #endregion
            }
            #endregion



        }

        /// <summary>
        /// Refreshes only when mode is 1 and a second panel exists; each OnRefresh is awaited
        /// before the next starts, so refreshes run one at a time. Being async void, it returns to
        /// AHStockRefreshCallback at the first await.
        /// </summary>
        private async void ShowPlugin1(int mode)
        {
            if (mode == 1 && this.CYQueryGroupPanel != null)
            {
                foreach (var item in this.CYQueryGroupPanel.Panels)
                {
                    await item.OnRefresh();
                }
            }
        }

        /// <summary>
        /// Base registration runs first; the subscription passes the inherited FilterMessage as its
        /// predicate.
        /// </summary>
        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            SubscribeMessage<AHStockRefreshMessage>(AHStockRefreshCallback, FilterMessage);
        }

        /// <summary>
        /// Forwards the message's Mode, which ShowPlugin1 acts on only when it equals 1.
        /// </summary>
        private void AHStockRefreshCallback(AHStockRefreshMessage message)
        {
            ShowPlugin1(message.Mode);
        }
    }
}
