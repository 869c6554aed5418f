/*
 * Drives the trading panel for Hong Kong stock orders, extending the shared stock entrust panel
 * with HK-specific rules. It rebuilds the allowed entrust properties from the buy/sell direction
 * and the price-level choices from the entrust property. It derives the price tick from
 * price-table messages and sends buy-capacity queries and orders through the company service and
 * the user's API. It also fills the form from basket messages and shows a reusable confirmation
 * window, and it refreshes the available balance on load, after orders and on timer messages
 * matching the fund account.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QUABERIX.Common.Models;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a separate instance for each import, so every panel keeps its own
    /// confirmation window, price table and toggle state.
    /// </summary>
    [Export("HKEntrustPanelViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class HKEntrustPanelViewModel : StockEntrustPanel
    {
        /// <summary>
        /// Created on the first confirmed basket message and afterwards only shown or hidden, never
        /// replaced.
        /// </summary>
        private Window _confirmWindow;
        private RPAStockEntrustConfirmViewModel _stockEntrustConfirmViewModel = new RPAStockEntrustConfirmViewModel();
        /// <summary>
        /// Price tick table replaced wholesale by each HK price message; read when a new price
        /// interval is computed.
        /// </summary>
        private List<HKPriceQryResponse> _hkPriceInfos;
        /// <summary>
        /// Last stock lookup result, kept separately so the amount interval can be computed from it
        /// before the public property is updated.
        /// </summary>
        private InputConfirmResponse _inputConfirmResult = new InputConfirmResponse();
        /// <summary>
        /// 显示档位
        /// </summary>
        public ObservableCollection<ConfigItem> PriceLevelInfos
        {
            get { return GetValue(() => PriceLevelInfos); }
            set { SetValue(() => PriceLevelInfos, value); }
        }

        /// <summary>
        /// 显示档位
        /// </summary>
        public string PriceLevelInfo
        {
            get { return GetValue(() => PriceLevelInfo); }
            set { SetValue(() => PriceLevelInfo, value); }
        }

        /// <summary>
        /// 可用额度
        /// </summary>
        public double EnableBalance
        {
            get { return GetValue(() => EnableBalance); }
            set { SetValue(() => EnableBalance, value); }
        }
        /// <summary>
        /// 构造
        /// </summary>
        public HKEntrustPanelViewModel()
        {
            // Subscribed here rather than in RegisterMessages, so price tables and timer refreshes
            // are received as soon as the panel exists.
            SubscribeHKMessages();
        }

        /// <summary>
        /// 初始化页面选项
        /// </summary>
        protected override void InitialOptions()
        {
            // Entrust properties are built before the price levels because the level list depends
            // on the selected entrust property.
            InitialEntrustProps();
            //显示档位
            UpdatePriceLevelInfos();
            UpdateEnableBalance();
        }
        /// <summary>
        /// 初始化值
        /// </summary>
        protected override void InitialValues()
        {
            base.InitialValues();
            // Zero intervals until a stock is resolved; the real steps come from the lookup and
            // price table.
            EntrustAmountInterval = 0;
            EntrustPriceInterval = 0;
        }
        /// <summary>
        /// 初始化委托属性
        /// </summary>
        protected override void InitialEntrustProps()
        {
            // A buy ('1') offers only the first configured HK property; any other direction offers
            // both. First throws if a configured key has no matching item, and the first entry
            // always becomes the selection.
            string[] entrustProps = new[] { "" };
            if (this.EntrustBS == '1')
            {
                entrustProps = new string[] { Global.SystemConfig["hkEntrustProp"]["1"].Value };
            }
            else
            {
                entrustProps = new string[] { Global.SystemConfig["hkEntrustProp"]["1"].Value, Global.SystemConfig["hkEntrustProp"]["2"].Value };
            }
            var hkEntrustPropItems = Global.SystemConfig["entrustProp"]["HKEntrustProps"].Items;
            var tmpItems = new List<ConfigItem>();
            foreach (var item in entrustProps)
            {
                var entrustProp = hkEntrustPropItems.First(e => e.Key == item);
                tmpItems.Add(entrustProp);
            }
            EntrustProps = new ObservableCollection<ConfigItem>(tmpItems);
            EntrustProp = EntrustProps[0].Key;
        }

        /// <summary>
        /// 设置委托属性
        /// </summary>
        protected override void SetEntrustProp()
        {
        }

        /// <summary>
        /// Properties are rebuilt before the base handler runs, so it sees the list for the new
        /// direction.
        /// </summary>
        protected override void OnEntrustBSChanged()
        {
            InitialEntrustProps();
            base.OnEntrustBSChanged();
        }
        /// <summary>
        /// Only for a sell with a valid code is the stock re-checked, because the lookup and
        /// sellable amount depend on the entrust property. The level list is refreshed in every
        /// case.
        /// </summary>
        protected override async void OnEntrustPropChanged()
        {
            if (IsValidCode())
            {
                if (EntrustBS == '2')
                {
                    var result = await CheckStockCode(ExchangeType, QuoteCode.ProdCode);
                    if (!result.HasError)
                    {
                        InputConfirmResult = result.Response;
                        await UpdateEnableSellAmount();
                        SetDefaultEntrustAmount();
                    }
                }
            }
            UpdatePriceLevelInfos();
        }

        protected override async Task<Reply<InputConfirmResponse>> CheckStockCode(String exchangeType, String stockCode)
        {
            // Unlike the base lookup, the current entrust property is passed, so results differ
            // per property.
            var inputConfirm = await CompanyService.Instance.GetCompany(SecuUser).GetHKStockInfo(stockCode, exchangeType, EntrustProp);
            return inputConfirm;
        }

        protected override async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            // Stored first because UpdateEntrustAmountInterval below reads this field, not
            // InputConfirmResult.
            this._inputConfirmResult = inputConfirm;
            UpdateEnableBalance();
            GetHKDefaultPriceLevel();
            InputConfirmResult = inputConfirm;
            StockName = inputConfirm.StockName;
            StockType = inputConfirm.StockType;
            UpdateEntrustAmountUnit();
            UpdateEntrustAmountInterval();
            UpdatePricePrecision();
            SetDefaultEntrustPrice();
            // The property list is bound to the UI, so it is rebuilt on the dispatcher thread
            // before the enable amount and default amount are computed.
            Application.Current.Dispatcher.Invoke(() =>
            {
                InitialEntrustProps();
                SetEntrustProp();
            });
            await UpdateEnableAmount();
            SetDefaultEntrustAmount();
        }
        /// <summary>
        /// 更新委托数量间隔
        /// </summary>
        protected override void UpdateEntrustAmountInterval()
        {
            // Depends on both the last lookup result and the direction, so a stale lookup gives a
            // stale interval.
            EntrustAmountInterval = CompanyService.Instance.GetCompany(SecuUser).GetHKEntrustAmountInterval(_inputConfirmResult, EntrustBS);
        }

        protected override async Task<Reply<EnableBuyQryResponse>> EnableBuyQuery(String exchangeType, String stockCode, Double price, String entrustProp, Char entrustBs)
        {
            var request = new EnableBuyQryRequest(SecuUser)
            {
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = price,
                EntrustProp = entrustProp,
                EntrustBs = entrustBs,
                MaxPriceLevels = Int32.Parse(this.PriceLevelInfo),
                PtEntrustSrc = TradeMenuId,
            };
            var response = await CompanyService.Instance.GetCompany(SecuUser).GetHKEnableBuyQuery(request);
            return response;

        }

        /// <summary>
        /// 委托价格降低命令
        /// </summary>
        public ICommand EntrustPriceDecrementedCommand
        {
            get
            {
                // Only records the price before the step and arms the toggle; the actual
                // correction happens in OnEntrustPriceChanged.
                return new DelegateCommand(
                    () =>
                    {
                        if (EntrustPrice.HasValue)
                        {
                            _decrementToggle = true;
                            _currentPrice = EntrustPrice.Value;
                        }
                    });
            }
        }
        private bool _decrementToggle = false;
        private Double _currentPrice = 0d;
        protected override void OnEntrustPriceChanged()
        {
            base.OnEntrustPriceChanged();
            // With the toggle set, the interval is looked up for the price one old step below the
            // remembered price. Example: remembered 10.00, old step 0.02, lookup at 9.98 returns
            // 0.01, so the step becomes 0.01 and the price is reset to 9.99.
            var price = _decrementToggle ? _currentPrice - EntrustPriceInterval : (EntrustPrice ?? 0);
            var entrustPriceInterval = CompanyService.Instance.GetCompany(SecuUser).GetHKEntrustPriceInterval(_hkPriceInfos, price);
            if (!_decrementToggle)
            {
                EntrustPriceInterval = entrustPriceInterval;
            }
            else
            {
                // Cleared before setting the price again, so that assignment is treated as an
                // ordinary edit.
                _decrementToggle = false;
                if (entrustPriceInterval != EntrustPriceInterval)
                {
                    EntrustPriceInterval = entrustPriceInterval;
                    EntrustPrice = _currentPrice - EntrustPriceInterval;
                }
            }
        }

        protected override async Task<Reply> Entrust()
        {
            var request = new EntrustRequest(SecuUser)
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustAmount = EntrustAmount ?? 0,
                EntrustBs = EntrustBS,
                EntrustProp = EntrustProp,
                MaxPriceLevels = Int32.Parse(this.PriceLevelInfo),
                PtEntrustSrc = TradeMenuId,
            };
            var response = await SecuUser.Api.HKEntrust(request);
            return response;
        }
        /// <summary>
        /// 更新委托查询信息
        /// </summary>
        protected override void UpdateEntrustQueryInfo()
        {
            // After an order only the available balance is refreshed here.
            UpdateEnableBalance();
        }

        /// <summary>
        /// 订阅消息
        /// </summary>
        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            //接收一揽子委托消息
            EventAggregator.GetEvent<PubSubEvent<BasketEntrustRAPMeaasge>>().Subscribe(BasketEntrustRAPMeaaseHandler, (msg) => { return msg.SubTabName == "HK"; });
            SubscribeMessage<WindowRPAMessage>((msg) =>
            {
                // A zero or negative run flag hides any open confirmation window.
                if (msg.IsRunRPA <= 0)
                {
                    CloseConfirmWindow();
                }
            });
        }

        protected override void ClearInput()
        {
            base.ClearInput();
            EntrustAmountInterval = 0;
            // Publishing an empty quote code clears the linked quote display.
            PublistQuoteCodeMessage(new QuoteCode());
        }

        /// <summary>
        /// 订阅港股价位与定时更新消息
        /// </summary>
        private void SubscribeHKMessages()
        {
            // The received list is copied, so later changes to the message's list do not affect
            // this panel; handled on a background thread.
            EventAggregator.GetEvent<PubSubEvent<HKPriceMessage>>().Subscribe((a) => _hkPriceInfos = new List<HKPriceQryResponse>(a.HKPriceInfos), null, ThreadOption.BackgroundThread);
            //定时更新信息
            SubscribeMessage<TimingUpdateMessage>((a) => UpdateEnableBalance(), (a) => a.FundAccount == SecuUser.FundAccount);
        }

        private void CloseConfirmWindow()
        {
            if (_confirmWindow != null)
            {
                // Hidden rather than closed so the same window can be shown again for the next
                // basket message.
                Execute.OnUIThread(() =>
                {
                    _confirmWindow.Hide();
                });
            }
        }

        private void BasketEntrustRAPMeaaseHandler(BasketEntrustRAPMeaasge msg)
        {
            CloseConfirmWindow();
            // Direction is set first because its change handler rebuilds the property list that
            // the incoming property must belong to. The quote is updated before the property,
            // amount and price so those values are not overwritten by stock initialization.
            EntrustBS = msg.EntrustBS;
            var quoteCode = new QuoteCode(msg.StockCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(msg.ExchangeType));
            UpdateQuoteCode(quoteCode);
            StockCode = msg.StockCode;
            EntrustProp = msg.EntrustProp;
            EntrustAmount = msg.EntrustAmount;
            EntrustPrice = msg.EntrustPrice;
            // Without confirmation the fields are only filled; with it they are copied into the
            // confirm model, using the same price and amount fallbacks as Entrust.
            if (NeedConfirmEntrust)
            {
                _stockEntrustConfirmViewModel.ExchangeType = ExchangeType;//市场编码
                _stockEntrustConfirmViewModel.StockCode = StockCode;//证券代码
                _stockEntrustConfirmViewModel.StockName = StockName;//证券名称
                _stockEntrustConfirmViewModel.EntrustBS = EntrustBS;//操作类型

                _stockEntrustConfirmViewModel.EntrustProp = EntrustProp;//委托属性
                _stockEntrustConfirmViewModel.EntrustPrice = EntrustPrice ?? DefaultEntrustPrice;
                _stockEntrustConfirmViewModel.EntrustAmount = EntrustAmount ?? 0;
                _stockEntrustConfirmViewModel.StockType = StockType;//股票类别
                if (_confirmWindow == null)
                {
                    // Shown by the window manager on first use, then reused through Show on the UI
                    // thread.
                    _confirmWindow = WindowManager.ShowWindow(_stockEntrustConfirmViewModel, null, true, true, false, false);
                }
                else
                {
                    Execute.OnUIThread(() =>
                    {
                        _confirmWindow.Show();
                    });
                }
            }
        }


        /// <summary>
        /// 更新最新的价位集合
        /// </summary>
        private void UpdatePriceLevelInfos()
        {
            List<ConfigItem> priceLevelInfos = new List<ConfigItem>();
            // For the AFTER property only the item with key "100" is offered; otherwise every
            // configured level item is.
            if (EntrustProp == Global.EntrustProp.AFTER)
            {
                priceLevelInfos = Global.SystemConfig["entrustProp"]["EntrustAttribute"].Items.Where(i => i.Key.Equals("100")).ToList();
            }
            else
            {
                priceLevelInfos = Global.SystemConfig["entrustProp"]["EntrustAttribute"].Items;
            }
            List<ConfigItem> tmpLst = new List<ConfigItem>();
            foreach (var item in priceLevelInfos)
            {
                tmpLst.Add(item);
            }
            // A new collection is assigned instead of being changed in place, then the default
            // level is reselected from it.
            this.PriceLevelInfos = new ObservableCollection<ConfigItem>(tmpLst);
            GetHKDefaultPriceLevel();
        }

        /// <summary>
        /// 设置港股默认显示档位
        /// </summary>
        private void GetHKDefaultPriceLevel()
        {
            // The current time as an HHmmss integer, or 0 if the cast fails. Example: 09:15:30
            // gives 91530, inside the first window, so key "10" is chosen when present.
            int ntime = ObjectHelper.CastTo<int>(DateTime.Now.ToString("HHmmss"), 0);
            if ((90000 <= ntime && ntime <= 92200) || (160100 <= ntime && ntime <= 161000))
            {
                var item = PriceLevelInfos.FirstOrDefault(i => i.Key.Equals("10"));
                // Falls back to the first level; indexing throws if the level list is empty.
                this.PriceLevelInfo = item == null ? PriceLevelInfos[0].Key : item.Key;
            }
            else
            {
                this.PriceLevelInfo = PriceLevelInfos[0].Key;
            }
        }

        /// <summary>
        /// 更新可用额度
        /// </summary>
        private async void UpdateEnableBalance()
        {
            // Async void, so failures are not returned to callers and overlapping refreshes may
            // finish in any order.
            var capital = await CompanyService.Instance.GetCompany(SecuUser).QueryHKCapital();
            if (!capital.HasError && capital.Result.Count > 0)
            {
                // With several capital rows the row for the current exchange is preferred, else
                // the first row; a single row is used as is.
                if (capital.Result.Count > 1)
                {
                    if (capital.Result.Any(a => a.ExchangeType == this.ExchangeType))
                    {
                        this.EnableBalance = capital.Result.First(a => a.ExchangeType == this.ExchangeType).EnableBalance;
                    }
                    else
                    {
                        this.EnableBalance = capital.Result.First().EnableBalance;
                    }
                }
                else
                {
                    this.EnableBalance = capital.Result.First().EnableBalance;
                }
            }
            else
            {
                // An error or an empty result shows zero rather than keeping the old balance.
                this.EnableBalance = 0;
            }
        }
    }
}
