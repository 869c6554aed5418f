/*
 * A pluggable WPF view model for quick option order entry around one contract, or a call and put
 * pair. A constructor picks the contract, loads its quote snapshot, sets default order fields and
 * publishes the contract to the quote panel that shares its group. OnOpened builds the contract
 * choice list from trade data and the order-type list for the exchange, queries the maximum amount
 * and subscribes to order-book clicks. Changing side, open/close, covered flag or price sends a
 * new maximum-amount query, and a counter drops replies that arrive after a newer query. The
 * Entrust command checks price and amount, then sends the order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Collections.ObjectModel;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using QUABERIX.Core;
using QUABERIX.Common.Models;

namespace Bribebex.PBOXFAST.MarketDetail
{

    /// <summary>
    /// MEF export under a plugin name; NonShared makes each import get its own instance, so each
    /// window keeps its own order state.
    /// </summary>
    [Export("FlashTradeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FlashTradeViewModel : ToolPlugin
    {

        /// <summary>
        /// The put code is set only by the call/put constructor and stays null otherwise, so
        /// OnOpened then lists just one contract.
        /// </summary>
        private string putContractCode;
        private string callContractCode;
        public string MarketCode;
        /// <summary>
        /// Guards AlgorithmCodeNoticeInfo: setters that run in a constructor send no query until
        /// OnOpened sets this.
        /// </summary>
        private bool isOpened = false;
        /// <summary>
        /// Char form of IsCovered sent as CoveredFlag: '1' when covered, '\0' when not; the
        /// IsCovered setter keeps it in step.
        /// </summary>
        private char isCovered;
        /// <summary>
        /// Each amount query takes the next number from this counter, and its reply is applied only
        /// if no newer query has started since.
        /// </summary>
        private int enAmountQueryId;


        public IQuotationPanel QuotationPanel
        {
            get { return GetValue<IQuotationPanel>(() => QuotationPanel); }
            set { SetValue<IQuotationPanel>(() => QuotationPanel, value); }
        }

        /// <summary>
        /// 委托开平
        /// </summary>
        public char EntrustOc
        {
            get { return GetValue<char>(() => EntrustOc); }
            set
            {
                // Resetting IsCovered may fire its own query as well; the counter keeps only the
                // last reply, so the two queries cannot leave a stale maximum.
                SetValue<char>(() => EntrustOc, value, () =>
                {
                    IsCovered = false;  // 开平变化时禁用备兑
                    AlgorithmCodeNoticeInfo(false);
                });
            }
        }

        public int MaxEntrustAmount
        {
            get { return GetValue<int>(() => MaxEntrustAmount); }
            set { SetValue<int>(() => MaxEntrustAmount, value); }
        }

        /// <summary>
        /// 当前选择合约
        /// </summary>
        public string SelectedContractCode
        {
            get { return GetValue<string>(() => SelectedContractCode); }
            set { SetValue<string>(() => SelectedContractCode, value); }
        }
        public string ExchangeType
        {
            get { return GetValue<string>(() => ExchangeType); }
            set { SetValue<string>(() => ExchangeType, value); }
        }

        public double? EntrustPrice
        {
            get { return GetValue<double?>(() => EntrustPrice); }
            // Only a non-null price triggers a query, and it passes true so any server notice
            // about the new price is shown as a warning.
            set { SetValue<double?>(() => EntrustPrice, value, () => { if (value.HasValue) { AlgorithmCodeNoticeInfo(true); } }); }
        }

        public int EntrustAmount
        {
            get { return GetValue<int>(() => EntrustAmount); }
            set { SetValue<int>(() => EntrustAmount, value); }
        }

        public char EntrustBs
        {
            get { return GetValue<char>(() => EntrustBs); }
            set { SetValue<char>(() => EntrustBs, value, () => { IsCovered = false; AlgorithmCodeNoticeInfo(false); }); }
        }

        public QuoteCode SelectedStock
        {
            get { return GetValue<QuoteCode>(() => SelectedStock); }
            set { SetValue<QuoteCode>(() => SelectedStock, value); }
        }

        public ObservableCollection<OptionQryOptionCodeResponse> OptionCodeInfos
        {
            get { return GetValue<ObservableCollection<OptionQryOptionCodeResponse>>(() => OptionCodeInfos); }
            set { SetValue<ObservableCollection<OptionQryOptionCodeResponse>>(() => OptionCodeInfos, value); }
        }

        public OptionQryOptionCodeResponse ContractCodeSelectInfo
        {
            get { return GetValue<OptionQryOptionCodeResponse>(() => ContractCodeSelectInfo); }
            set { SetValue<OptionQryOptionCodeResponse>(() => ContractCodeSelectInfo, value); }
        }

        public ObservableCollection<ConfigItem> EntrustProps
        {
            get { return GetValue<ObservableCollection<ConfigItem>>(() => EntrustProps); }
            set { SetValue<ObservableCollection<ConfigItem>>(() => EntrustProps, value); }
        }

        public string EntrustProp
        {
            get { return GetValue<string>(() => EntrustProp); }
            set { SetValue<string>(() => EntrustProp, value); }
        }

        public char OptionType
        {
            get { return GetValue<char>(() => OptionType); }
            set { SetValue<char>(() => OptionType, value); }
        }

        /// <summary>
        /// 备兑选项
        /// </summary>
        public bool IsCovered
        {
            get { return GetValue<bool>(() => IsCovered); }
            // The char flag is updated before the query so EntrustNum_Request sends the new
            // covered state.
            set { SetValue<bool>(() => IsCovered, value, () => { this.isCovered = (value ? '1' : '\0'); AlgorithmCodeNoticeInfo(false); }); }
        }

        public ICommand Entrust
        {
            get
            {
                // A new command object is created on each read of the property.
                return new AsyncCommand(ExecuteEntrust);
            }
        }

        private async Task ExecuteEntrust()
        {
            // The price check applies only when the order type is "0", the item shown as limit
            // order; other order types may be sent with no price.
            if ((EntrustPrice == null || EntrustPrice == 0.0) && EntrustProp == "0")
            {
                MessageBox.Info("证券数量不能为0", "交易信息");
                FocusedElement = FocusedElement.Price;
                return;
            }
            if (EntrustAmount == 0)
            {
                MessageBox.Info("证券数量不能为0", "交易信息");
                FocusedElement = FocusedElement.Amount;
                return;
            }
            // On success the shown number comes from GetEntrustNoView, not the raw EntrustNo.
            var reply = await Entrust_Request();
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "交易失败");
            }
            else
            {
                MessageBox.Success(string.Format("委托成功，委托编号{0}", GetEntrustNoView(reply.Response.EntrustNo)), "交易成功");
            }
        }


        public ICommand TradeGridPreviewKeyDownCommand
        {
            get
            {
                return new DelegateCommand<KeyEventArgs>(async e =>
{
    // Keys the helper marks as shielded are left to normal WPF handling.
    if (ShortcutHandleHelper.ShouldShield(e))
        return;

    var shortcut = ShortcutService.FindShortcut(e);
    if (shortcut != null)
    {
        switch (shortcut.Type)
        {
            case "Navigation":

                switch (shortcut.Key)
                {
                    case "FocusToPreviousTradePanelInput":
                        MoveFocusHelper.MoveFocus(e, FocusNavigationDirection.Previous);
                        e.Handled = true;
                        break;
                    case "FocusToNextTradePanelInput":
                        MoveFocusHelper.MoveFocus(e, FocusNavigationDirection.Next);
                        e.Handled = true;
                        break;
                    // Handled is set before the await because the key event finishes routing at
                    // the first await, and setting it afterwards would come too late.
                    case "TradePanelEntrust":
                        e.Handled = true;
                        await ExecuteEntrust();
                        break;
                    default:
                        break;
                }
                break;
            default:
                break;
        }
    }
    // Fallback: if no navigation shortcut consumed the key, the stock-code shortcut moves focus to
    // the next element.
    if (!e.Handled && ShortcutHelper.GetShortcut(e) == Shortcut.Keys.MarketDetailFocusToStockCodeInput)
    {
        MoveFocusHelper.MoveNextFocus(e);
        e.Handled = true;
    }
});
            }
        }

        public ICommand ContractCodeSelectionChanged
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Switching contract reloads the snapshot, resets price to its last price and
                    // clears covered, then tells the linked quote panel to follow.
                    var item = QuoteHelper.GetSnapshot(this.ContractCodeSelectInfo.OptionCode, this.MarketCode);
                    this.SelectedStock = item;
                    this.SelectedContractCode = this.ContractCodeSelectInfo.OptionCode;
                    this.EntrustPrice = (double)item.LastPrice;
                    this.OptionType = this.ContractCodeSelectInfo.OptionType;
                    this.IsCovered = false;

                    this.PublishQuoteCodeMessage(item);
                });
            }
        }

        /// <summary>
        /// 下单
        /// </summary>
        private async Task<Reply<OptionEntrustResponse>> Entrust_Request()
        {
            // A null price is sent as 0, which the check in ExecuteEntrust allows only for
            // non-limit order types.
            var req = new OptionEntrustRequest(OptionUser)
            {
                ExchangeType = ExchangeType,
                OptionCode = SelectedContractCode,
                EntrustPrice = EntrustPrice ?? 0,
                EntrustAmount = EntrustAmount,
                EntrustBS = EntrustBs,  //'B'-买入
                EntrustOC = EntrustOc,  //O 开 C 平
                CoveredFlag = isCovered,   //'1'-备兑
                EntrustProp = EntrustProp
            };
            var res = await OptionUser.OptionApiService.Entrust(req);
            return res;
        }

        /// <summary>
        /// 查询可委托数
        /// </summary>
        private async Task<Reply<OptionQryEnAmountResponse>> EntrustNum_Request()
        {
            // Carries the same fields as the order except amount, because the reply gives the
            // largest amount allowed for them.
            OptionQryEnAmountRequest request = new OptionQryEnAmountRequest(this.OptionUser);
            request.ExchangeType = this.ExchangeType;
            request.OptionCode = SelectedContractCode;
            request.EntrustPrice = EntrustPrice ?? 0;
            request.EntrustBS = EntrustBs;
            request.EntrustOC = EntrustOc;
            request.CoveredFlag = isCovered;
            var reply = await OptionUser.OptionApiService.QueryEnAmount(request);
            return reply;
        }

        /// <summary>
        /// 构造
        /// </summary>
        public FlashTradeViewModel(string callCode, string putCode, char entrustBs, string marketCode, char type)
        {
            // Puts this view model and the option quote panel in the same group so the quote-code
            // messages published below reach that panel.
            UpdateGroup(166);
            QuotationPanel = (IQuotationPanel)IoC.Get<IPlugin>(IPluginName.QuoteForOption);
            var quotationPlugin = QuotationPanel as IPlugin;
            if (quotationPlugin != null)
            {
                quotationPlugin.UpdateGroup(166);
            }
            // These defaults run before isOpened is set, so their setter callbacks send no amount
            // query.
            EntrustOc = 'O';
            OptionType = 'C';
            isCovered = '\0';
            // Type '1' picks the call code; any other value picks the put code.
            SelectedContractCode = type == '1' ? callCode : putCode;
            var item = QuoteHelper.GetSnapshot(SelectedContractCode, marketCode);
            EntrustBs = entrustBs;
            this.MarketCode = marketCode;
            this.putContractCode = putCode;
            this.callContractCode = callCode;
            EntrustPrice = (double)item.LastPrice;
            SelectedStock = item;

            PublishQuoteCodeMessage(item);
        }

        /// <summary>
        /// Single-contract form with an explicit price; only callContractCode is set, so the choice
        /// list holds this one contract.
        /// </summary>
        public FlashTradeViewModel(string code, char entrustBs, string marketCode, double price)
        {
            UpdateGroup(166);
            QuotationPanel = (IQuotationPanel)IoC.Get<IPlugin>(IPluginName.QuoteForOption);
            var quotationPlugin = QuotationPanel as IPlugin;
            if (quotationPlugin != null)
            {
                quotationPlugin.UpdateGroup(166);
            }
            EntrustOc = 'O';
            OptionType = 'C';
            isCovered = '\0';
            var item = QuoteHelper.GetSnapshot(code, marketCode);
            EntrustBs = entrustBs;
            this.MarketCode = marketCode;
            SelectedContractCode = code;
            this.callContractCode = code;
            this.SelectedStock = item;
            this.EntrustPrice = price;

            PublishQuoteCodeMessage(item);
        }
        public override void OnOpened()
        {
            // Set first so that setters called below and later can send amount queries.
            isOpened = true;

            var optionCodeInfos = new List<OptionQryOptionCodeResponse>();
            OptionQryOptionCodeResponse putOption;
            // Put is added before call, so for a pair ExchangeType comes from the put entry.
            if (!string.IsNullOrEmpty(putContractCode) && OptionUser.TradeData.AllOptionCodeDic.TryGetValue(putContractCode, out putOption))
            {
                optionCodeInfos.Add(putOption);
            }

            OptionQryOptionCodeResponse callOption;
            if (OptionUser.TradeData.AllOptionCodeDic.TryGetValue(callContractCode, out callOption))
            {
                optionCodeInfos.Add(callOption);
            }
            if (optionCodeInfos.Count > 0)
            {
                ExchangeType = optionCodeInfos[0].ExchangeType;
                var infos = new List<OptionQryOptionCodeResponse>(optionCodeInfos);
                OptionCodeInfos = Ex.GoObservableCollection(infos);
                // Selects the entry matching the contract chosen in the constructor, so the combo
                // box starts on it.
                ContractCodeSelectInfo = OptionCodeInfos.Where(i => i.OptionCode == SelectedContractCode).ToList()[0];
                this.OptionType = ContractCodeSelectInfo.OptionType;
            }

            // Must follow the ExchangeType assignment above, because the order-type filter depends
            // on the exchange.
            FetchEntrustPropInfo();
            AlgorithmCodeNoticeInfo();
            FocusedElement = FocusedElement.Amount;

            // Clicks on order-book levels arrive as StockMarketMessage and fill price or amount.
            SubscribeMessage<StockMarketMessage>((StockMarketMessage msg) =>
            {
                SetPriceOrAmtByStockMarketMessage(msg);
            });
        }

        /// <summary>
        /// 资金可委托数
        /// </summary>
        /// <param name="isPriceChanged"></param>
        private async void AlgorithmCodeNoticeInfo(bool isPriceChanged = false)
        {
            if (!isOpened)
            {
                return;
            }
            // Example: a price change starts query 1, then a side change starts query 2; if reply
            // 1 arrives after query 2 began, queryId 1 no longer equals 2 and the reply is
            // dropped.
            var queryId = ++enAmountQueryId;
            var reply = await EntrustNum_Request();
            if (queryId != enAmountQueryId)
            {
                return;
            }
            if (!reply.HasError)
            {
                if (isPriceChanged && !string.IsNullOrEmpty(reply.Response.NoticeInfo))
                {
                    MessageBox.Warn(reply.Response.NoticeInfo, "提示");
                }
                MaxEntrustAmount = reply.Response.MaxEntrustAmount;
            }
            else
            {
                // On a failed query the maximum is shown as 0 rather than keeping the old value.
                MaxEntrustAmount = 0;
            }

        }

        private void FetchEntrustPropInfo()
        {
            string[] filterKeys = new string[] { };
            // The filter key order sets the list order, and "0" comes first in both lists, so it
            // becomes the default order type.
            if (this.ExchangeType == Bribebex.TradeApi.ExchangeType.Sse)
            {
                filterKeys = new string[] { "0", "Y", "I", "G", "C", "E", "J" };
            }
            else
            {
                filterKeys = new string[] { "0", "Y", "D", "Q", "N" };
            }

            var keyValuePairs = this.Global.SystemConfig[ConfigType.EntrustProp][ConfigKey.EntrustProp].Items;

            var arr = new List<ConfigItem>();
            // Lazy projection: each FirstOrDefault below builds fresh ConfigItem copies, so
            // renaming key "0" changes only the copy added to arr, not the stored config.
            var prev = keyValuePairs.Select(c => new ConfigItem { Key = c.Key, Name = c.Name });
            foreach (var filterKey in filterKeys)
            {
                var p = prev.FirstOrDefault(i => i.Key == filterKey);
                if (p.Key == "0")
                {
                    p.Name = "限价委托";
                }
                arr.Add(p);
            }

            EntrustProps = Ex.GoObservableCollection(arr);
            // Defaults to the first filtered key, which is "0".
            EntrustProp = EntrustProps[0].Key;
        }

        private void PublishQuoteCodeMessage(QuoteCode quoteCode)
        {
            var message = new H5QuoteCodeMessage
            {
                QuoteCode = quoteCode
            };
            // GroupId limits delivery to panels in this view model's group.
            message.GroupId = GroupId;
            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(message);
        }

        /// <summary>
        /// 根据鼠标点击五档的情况设置价格和数量
        /// </summary>
        /// <param name="args"></param>
        private void SetPriceOrAmtByStockMarketMessage(StockMarketMessage args)
        {
            // An ask click sets only the price and focuses price; a bid click also takes the
            // amount when given and focuses amount; other event types change nothing.
            if (args.EventType == StockMarketEventType.Ask)
            {
                EntrustPrice = args.Price;
                FocusedElement = FocusedElement.Price;
                return;
            }
            if (args.EventType == StockMarketEventType.Bid)
            {
                if (args.Amount.HasValue)
                {
                    EntrustAmount = args.Amount.Value;
                }
                EntrustPrice = args.Price;
                FocusedElement = FocusedElement.Amount;
            }
        }
    }
}
