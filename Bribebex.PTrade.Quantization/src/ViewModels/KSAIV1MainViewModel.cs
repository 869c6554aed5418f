/*
 * Builds the KSAI V1 main trading screen and lets the user add the currently quoted stock to a
 * server-side pool. The constructor gets market, order-entry, quotation and four KSAI child
 * plugins from the IoC container, puts each in group 168, then fills a query group panel with six
 * titled query plugins. H5 quote messages for the same group store the selected product code,
 * market code and MIC in private fields. The add-stock command reads those fields on a background
 * thread, sends them to the trade API and, on success, publishes a stock message to group 168.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;
using Bribebex.Core;
using Bribebex.TradeApi;
using MODELS = Bribebex.WPF.Controls.Models;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [Export(nameof(KSAIV1MainViewModel), typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class KSAIV1MainViewModel : Plugin
    {
        /// <summary>
        /// 光源代码
        /// </summary>
        string _lightCode;
        /// <summary>
        /// Market代码
        /// </summary>
        string _exchCode;
        /// <summary>
        /// Market Id
        /// </summary>
        string _micCode;

        /// <summary>
        /// This view and every child get group 168, so the GroupId filter in RegisterMessages and
        /// the group set on published messages match across the screen.
        /// </summary>
        public KSAIV1MainViewModel()
        {
            UpdateGroup(168);

            MarketPlugin = IoC.Get<IPlugin>("MarketViewModel");
            EntrustPanel = IoC.Get<IEntrustPanel>("EntrustPanelViewModel");
            QuotationPanel = IoC.Get<IPlugin>("QuotationPanelViewModel") as IQuotationPanel;

            MarketPlugin.UpdateGroup(168);
            EntrustPanel.UpdateGroup(168);
            QuotationPanel.UpdateGroup(168);

            StockPoolPlugin = IoC.Get<IPlugin>("KSAIV1StockPoolViewModel");
            AutoTradePlugin = IoC.Get<IPlugin>("KSAIV1AutoTradeViewModel");
            HistoryQueryPlugin = IoC.Get<IPlugin>("KSAIV1HistoryQueryViewModel");
            StrategyPoolPlugin = IoC.Get<IPlugin>("KSAIV1StrategyPoolViewModel");

            StockPoolPlugin.UpdateGroup(168);
            AutoTradePlugin.UpdateGroup(168);
            HistoryQueryPlugin.UpdateGroup(168);
            StrategyPoolPlugin.UpdateGroup(168);

            InitQueryPanel();
        }

        public override void OnOpened()
        {

        }

        /// <summary>
        /// 订阅绑定事件
        /// </summary>
        protected override void RegisterMessages()
        {
            // Only messages whose GroupId equals this view's group are delivered, so quote
            // selections made elsewhere do not overwrite the stored codes.
            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Subscribe(H5QuoteCodeMessageReceived, vm => vm.GroupId == GroupId);
        }

        public IPlugin StockPoolPlugin
        {
            get { return GetValue(() => StockPoolPlugin); }
            set { SetValue(() => StockPoolPlugin, value); }
        }

        public IPlugin AutoTradePlugin
        {
            get { return GetValue(() => AutoTradePlugin); }
            set { SetValue(() => AutoTradePlugin, value); }
        }

        public IPlugin HistoryQueryPlugin
        {
            get { return GetValue(() => HistoryQueryPlugin); }
            set { SetValue(() => HistoryQueryPlugin, value); }
        }

        public IPlugin StrategyPoolPlugin
        {
            get { return GetValue(() => StrategyPoolPlugin); }
            set { SetValue(() => StrategyPoolPlugin, value); }
        }


        public IEntrustPanel EntrustPanel
        {
            get { return GetValue(() => EntrustPanel); }
            set { SetValue(() => EntrustPanel, value); }
        }

        public IQuotationPanel QuotationPanel
        {
            get { return GetValue(() => QuotationPanel); }
            set { SetValue(() => QuotationPanel, value); }
        }

        public IPlugin MarketPlugin
        {
            get { return GetValue(() => MarketPlugin); }
            set { SetValue(() => MarketPlugin, value); }
        }

        public IQueryGroupPanel QueryGroupPanel
        {
            get { return GetValue(() => QueryGroupPanel); }
            set { SetValue(() => QueryGroupPanel, value); }
        }

        /// <summary>
        /// The getter builds a new AsyncCommand on every read, so the busy state lives in IsIdle
        /// rather than in the command.
        /// </summary>
        public ICommand AddStockCodeCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    // The empty check runs before the idle check, so with no quote selected the
                    // error shows even while an earlier add is still running.
                    if (string.IsNullOrEmpty(_lightCode))
                    {
                        MessageBox.Error("没有股票代码可添加", Strings.Error);
                        return;
                    }

                    // A second click while an add is in progress returns here without doing
                    // anything; the flag is restored after the background call completes.
                    if (!IsIdle) return;

                    this.IsIdle = false;
                    await Task.Run(() => AddStockCodeI());
                    this.IsIdle = true;
                });
            }
        }

        /// <summary>
        /// 绑定查询条件容器和插件
        /// </summary>
        private void InitQueryPanel()
        {
            // Each query plugin is fetched, titled, given a refresh flag and group 168, then
            // appended, so the order of the Add calls is the order of the panels.
            QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;
            QueryGroupPanel.UpdateGroup(168);

            var ksaipooll = IoC.Get<IPlugin>("QueryPluginViewModel") as IQueryPlugin;
            ksaipooll.Title = "KSAI股票池";
            ksaipooll.ShowRefresh = false;
            ksaipooll.UpdateGroup(168);
            QueryGroupPanel.Panels.Add(ksaipooll);

            var ksaipoolr = IoC.Get<IPlugin>("QueryPluginViewModel") as IQueryPlugin;
            ksaipoolr.Title = "KSAI股票池TableControl";
            ksaipoolr.ShowRefresh = true;
            ksaipoolr.UpdateGroup(168);
            QueryGroupPanel.Panels.Add(ksaipoolr);

            var hisbtr = IoC.Get<IPlugin>("QueryPluginViewModel") as IQueryPlugin;
            hisbtr.Title = "历史回测记录";
            hisbtr.ShowRefresh = false;
            hisbtr.UpdateGroup(168);
            // A record is kept only when its ExchangeType matches neither CreditKsExchType nor
            // StandardKsExchType; the same rule is repeated below for deal and position records.
            hisbtr.Filter = o =>
            {
                var v = o as EntrustQryResponse;
                return v.ExchangeType != Constants.CreditKsExchType && v.ExchangeType != Constants.StandardKsExchType;
            };
            QueryGroupPanel.Panels.Add(hisbtr);

            var bzjcak = IoC.Get<IPlugin>("QueryPluginViewModel") as IQueryPlugin;
            bzjcak.Title = "保证金持仓";
            bzjcak.ShowRefresh = false;
            bzjcak.UpdateGroup(168);
            bzjcak.Filter = o =>
            {
                var v = o as DealQryResponse;
                return v.ExchangeType != Constants.CreditKsExchType && v.ExchangeType != Constants.StandardKsExchType;
            };
            QueryGroupPanel.Panels.Add(bzjcak);

            var bzjchf = IoC.Get<IPlugin>("QueryPluginViewModel") as IQueryPlugin;
            bzjchf.Title = "保证金流水";
            bzjchf.ShowRefresh = true;
            bzjchf.UpdateGroup(168);
            bzjchf.Filter = o =>
            {
                var v = o as PositionQryResponse;
                return v.ExchangeType != Constants.CreditKsExchType && v.ExchangeType != Constants.StandardKsExchType;
            };
            QueryGroupPanel.Panels.Add(bzjchf);

            var ksaippours = IoC.Get<IPlugin>("QueryPluginViewModel") as IQueryPlugin;
            ksaippours.Title = "KSAI股票池记录";
            ksaippours.ShowRefresh = true;
            ksaippours.UpdateGroup(168);
            QueryGroupPanel.Panels.Add(ksaippours);

            var btr = IoC.Get<IPlugin>("QueryPluginViewModel") as IQueryPlugin;
            btr.Title = "回测记录";
            btr.ShowRefresh = true;
            btr.UpdateGroup(168);
            QueryGroupPanel.Panels.Add(btr);

        }

        /// <summary>
        /// H5光源代码消息
        /// </summary>
        /// <param name="msg"></param>
        void H5QuoteCodeMessageReceived(H5QuoteCodeMessage msg)
        {
            // Messages flagged IsOnlyRefreshMarket leave the stored codes alone, so the last real
            // selection stays available to the add command.
            if (!msg.IsOnlyRefreshMarket)
            {
                var qc = msg.QuoteCode;
                _lightCode = qc.ProdCode;
                _exchCode = qc.MarketCode;
                _micCode = qc.Mic;
            }
        }

        /// <summary>
        /// 添加股票代码和黑名单池
        /// </summary>
        void AddStockCodeI()
        {
            string stockId;
            // Example: with a MIC equal to H_SEHK_MIC_CODE, product code 00700 becomes 00700.HK.
            // Any other MIC, including null before any quote arrives, gives a .US suffix.
            if (_micCode == Constants.H_SEHK_MIC_CODE) stockId = _lightCode + ".HK";
            else stockId = _lightCode + ".US";

            //交易模板参数新增
            var list = new List<KeyValuePair<string, string>>();
            // Two key/value pairs are sent under pool set POOL_SET_NO_OTHER: the exchange constant
            // and the suffixed stock id.
            list.Add(new KeyValuePair<string, string>("Exchange", QuantizationStatic.BLACK_HSUS));
            list.Add(new KeyValuePair<string, string>("StockCode", stockId));
            var apiR = QuantizationStatic.GetApi().TradeTemplateParamsAdd(QuantizationStatic.POOL_SET_NO_OTHER, "StockCode", list);
            // Only ErrorNo 0 counts as success; any other value shows the API's ErrorInfo instead.
            if (apiR.ErrorNo == 0)
            {
                MessageBox.Info("添加成功", Strings.Information);
                //发送消息让对应的池子刷新
                var km = new ZALBELIXStockMessage()
                {
                    Type = QuantizationStatic.BLACK_HSUS,
                    StockCode = stockId,
                };
                // The message carries group 168 and the same type and stock id that went to the
                // API, so subscribers in this screen's group can refresh the matching pool.
                km.GroupId = 168;
                EventAggregator.GetEvent<PubSubEvent<ZALBELIXStockMessage>>().Publish(km);
            }
            else
            {
                MessageBox.Error(apiR.ErrorInfo, Strings.Error);
            }
        }
    }
}
