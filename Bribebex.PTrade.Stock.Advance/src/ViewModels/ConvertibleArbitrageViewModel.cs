/*
 * Lets the user pick a code, fetch its details and submit a buy entrust ('1'). When AutConversion
 * is on, it then sends conversion entrusts ('2', prop "8") for whatever part of that buy gets
 * filled. A code is chosen by typing it or by double-clicking a row of convertible data;
 * QueryStockInfo fetches its details, and UpdateStockInfo then sets the key fields, steps, price
 * and entrust props that Entrust and DoEntrust read later. Each accepted entrust number and its
 * amount go into _orders, and CheckConversion runs again on every entrust update message to
 * convert newly filled quantity. _orders is shared by UI code and background tasks under _locker,
 * saved per client and date on close, and reloaded on open only on the same day.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Non-shared creation gives each import its own instance, so _orders and the selection state
    /// belong to one screen.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("ConvertibleArbitrageViewModel", typeof(IScreen))]
    public class ConvertibleArbitrageViewModel : ToolPlugin
    {
        #region
        /// <summary>
        /// Assigned the singleton in the constructor; supplies the convertible info (stock key,
        /// in-time flag, last price, convert code) looked up by bond code and exchange type.
        /// </summary>
        public ConvertibleService ConvertibleService { get { return GetValue(() => ConvertibleService); } set { SetValue(() => ConvertibleService, value); } }
        /// <summary>
        /// Resolved in LoadPlugins; the constructor and UpdateGroup use it without a null check, so
        /// it must resolve before they run.
        /// </summary>
        public IQueryPlugin QueryEntrustView { get { return GetValue(() => QueryEntrustView); } set { SetValue(() => QueryEntrustView, value); } }
        /// <summary>
        /// Obtained with an "as" cast, so it can be null; UpdateGroup guards it with "?.".
        /// </summary>
        public IQuotationPanel QuotationPanel { get { return GetValue(() => QuotationPanel); } set { SetValue(() => QuotationPanel, value); } }
        public ObservableCollection<StockChartType> ChartTypes { get { return GetValue(() => ChartTypes); } set { SetValue(() => ChartTypes, value); } }
        /// <summary>
        /// Reset to 0 by LoadGridIndex on every new selection.
        /// </summary>
        public int BondSelectedIndex { get { return GetValue(() => BondSelectedIndex); } set { SetValue(() => BondSelectedIndex, value); } }
        /// <summary>
        /// Reset to 1 by LoadGridIndex on every new selection.
        /// </summary>
        public int StockSelectedIndex { get { return GetValue(() => StockSelectedIndex); } set { SetValue(() => StockSelectedIndex, value); } }
        /// <summary>
        /// Six ptrade shortcuts act only while this is 1, and PaoWeiTuo sets it to 1.
        /// </summary>
        public int CTabSelectedIndex { get { return GetValue(() => CTabSelectedIndex); } set { SetValue(() => CTabSelectedIndex, value); } }
        /// <summary>
        /// Setting this to null or empty runs Clear, so erasing the code box drops the price,
        /// amount, keys and validity flags.
        /// </summary>
        public string Text { get { return GetValue(() => Text); } set { SetValue(() => Text, value, () => { if (string.IsNullOrEmpty(value)) { this.Clear(); } }); } }
        /// <summary>
        /// DoEntrust reads ProdCode from this, which is why Entrust refuses to submit while it is
        /// null.
        /// </summary>
        public QuoteCode SelectedStock { get { return GetValue(() => SelectedStock); } set { SetValue(() => SelectedStock, value); } }
        /// <summary>
        /// Set to the chosen code by UpdateStockInfo and nulled by Clear; the constructor gives a
        /// default.
        /// </summary>
        public QuoteCode BondCodeKey { get { return GetValue(() => BondCodeKey); } set { SetValue(() => BondCodeKey, value); } }
        /// <summary>
        /// Taken from the convertible info in UpdateStockInfo and nulled by Clear; kept unchanged
        /// when no convertible info is found.
        /// </summary>
        public QuoteCode StockCodeKey { get { return GetValue(() => StockCodeKey); } set { SetValue(() => StockCodeKey, value); } }
        public ObservableCollection<ConfigItem> EntrustProps { get { return GetValue(() => EntrustProps); } set { SetValue(() => EntrustProps, value); } }
        /// <summary>
        /// Key of the chosen EntrustProps item. With "0", Entrust requires a nonzero price and
        /// DoEntrust sends EntrustPrice; with any other key DoEntrust sends price 1.
        /// </summary>
        public string EntrustProp { get { return GetValue(() => EntrustProp); } set { SetValue(() => EntrustProp, value); } }
        public double? EntrustPrice { get { return GetValue(() => EntrustPrice); } set { SetValue(() => EntrustPrice, value); } }
        public int? EntrustAmount { get { return GetValue(() => EntrustAmount); } set { SetValue(() => EntrustAmount, value); } }
        public int? EnableAmount { get { return GetValue(() => EnableAmount); } set { SetValue(() => EnableAmount, value); } }

        /// <summary>
        /// Entrust only submits when this, HasStock and IsCodeValid are all true; set from
        /// convertible info, or true when none is found.
        /// </summary>
        public bool IsInTime { get { return GetValue(() => IsInTime); } set { SetValue(() => IsInTime, value); } }
        /// <summary>
        /// True only when ConvertibleService has info for the chosen code, so codes without it can
        /// never be submitted.
        /// </summary>
        public bool HasStock { get { return GetValue(() => HasStock); } set { SetValue(() => HasStock, value); } }
        public bool IsCodeValid { get { return GetValue(() => IsCodeValid); } set { SetValue(() => IsCodeValid, value); } }

        /// <summary>
        /// Read once by Entrust before the request is awaited.
        /// </summary>
        public bool AutConversion { get { return GetValue(() => AutConversion); } set { SetValue(() => AutConversion, value); } }

        /// <summary>
        /// Set by UpdateInterval from TradeHelper; the same applies to the two properties below.
        /// </summary>
        public int EntrustAmountInterval { get { return GetValue(() => EntrustAmountInterval); } set { SetValue(() => EntrustAmountInterval, value); } }
        public double EntrustPriceInterval { get { return GetValue(() => EntrustPriceInterval); } set { SetValue(() => EntrustPriceInterval, value); } }
        /// <summary>
        /// Derived from the price step, then replaced by the snapshot's precision when a code with
        /// a snapshot is given.
        /// </summary>
        public int PricePrecision { get { return GetValue(() => PricePrecision); } set { SetValue(() => PricePrecision, value); } }
        #endregion

        #region

        /// <summary>
        /// Guards _orders and _working, which are touched from UI code and from TaskHelper.Run
        /// tasks.
        /// </summary>
        private readonly object _locker = new object();

        /// <summary>
        /// Maps entrust number to the quantity still waiting to be converted; entries are removed
        /// at zero or on a final status.
        /// </summary>
        private Dictionary<string, int> _orders;

        /// <summary>
        /// Cleared by SaveOrderInfos on close; after that CheckConversion sends no more
        /// conversions.
        /// </summary>
        private bool _working = true;

        /// <summary>
        /// Set from the stock info reply; used by DoEntrust and LoadEntrustProps and emptied by
        /// Clear.
        /// </summary>
        private string _exchangeType;

        /// <summary>
        /// Only shown in the confirm dialog; Clear leaves it unchanged.
        /// </summary>
        private string _name;

        /// <summary>
        /// Product code of the last chosen stock, used for the confirm dialog; Clear leaves it
        /// unchanged.
        /// </summary>
        private string _key;

        /// <summary>
        /// Feeds LoadEntrustProps and UpdateInterval; Clear leaves it unchanged.
        /// </summary>
        private string _stockType;


        /// <summary>
        /// Order matters: LoadPlugins must run before UpdateGroup and the TradeMenuId copy, because
        /// both dereference QueryEntrustView directly. UpdateInterval("A", "SH") sets steps before
        /// any code is chosen.
        /// </summary>
        public ConvertibleArbitrageViewModel()
        {
            _orders = new Dictionary<string, int>();
            BondCodeKey = new QuoteCode("511180", "SH");
            StockCodeKey = new QuoteCode("204001", "SH");
            ConvertibleService = Singleton<ConvertibleService>.Instance;
            this.LoadChartTypes();
            this.LoadGridIndex();
            this.UpdateInterval("A", "SH");
            this.LoadPlugins();
            this.UpdateGroup(147);
            this.TradeMenuId = int.Parse(Constant.TOOL_CONVERTIBLE_ARBITRAGE);
            this.QueryEntrustView.TradeMenuId = this.TradeMenuId;
        }
        #endregion

        #region 
        /// <summary>
        /// Restores today's saved orders first, which may send conversions right away, then builds
        /// the entrust props for the current (possibly empty) stock type and exchange.
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
            this.UseOrderInfos();
            this.LoadEntrustProps();
            FocusedElement = FocusedElement.EntrustCode;
        }

        /// <summary>
        /// Saves before the base close; the save also clears _working, so later entrust updates
        /// trigger no conversions.
        /// </summary>
        public override void OnClosed()
        {
            this.SaveOrderInfos();
            base.OnClosed();
        }

        /// <summary>
        /// Passes the group to the query view and, if present, the quotation panel, so all three
        /// follow the same group.
        /// </summary>
        public override void UpdateGroup(int groupId)
        {
            base.UpdateGroup(groupId);
            QueryEntrustView.UpdateGroup(groupId);
            QuotationPanel?.UpdateGroup(groupId);
        }

        /// <summary>
        /// Returns true only when the shortcut was acted on. The six forwarded keys count only
        /// while tab 1 is selected; PaoKaiZhang counts as handled even when there is no query view.
        /// </summary>
        protected async override Task<bool> HandleShortcut(IShortcut shortcut)
        {
            var handled = false;
            if (null != shortcut && shortcut.Type == "ptrade")
            {
                var key = shortcut.Key;
                if (key == "PaoXuanLan")
                {
                    if (CTabSelectedIndex == 1)
                    {
                        base.ShortcutPublish(shortcut.Key);
                        handled = true;
                    }
                }
                else if (key == "PaoHangXin")
                {
                    if (CTabSelectedIndex == 1)
                    {
                        base.ShortcutPublish(shortcut.Key);
                        handled = true;
                    }
                }
                else if (key == "ShuJuMuLi")
                {
                    if (CTabSelectedIndex == 1)
                    {
                        base.ShortcutPublish(shortcut.Key);
                        handled = true;
                    }
                }
                else if (key == "PaoFuZhu")
                {
                    if (CTabSelectedIndex == 1)
                    {
                        base.ShortcutPublish(shortcut.Key);
                        handled = true;
                    }
                }
                else if (key == "PaoQianWei")
                {
                    if (CTabSelectedIndex == 1)
                    {
                        base.ShortcutPublish(shortcut.Key);
                        handled = true;
                    }
                }
                else if (key == "PaoYouBian")
                {
                    if (CTabSelectedIndex == 1)
                    {
                        base.ShortcutPublish(shortcut.Key);
                        handled = true;
                    }
                }
                else if (key == "PaoQueRen")
                {
                    FocusedElement = FocusedElement.EntrustCode;
                    handled = true;
                }
                else if (key == "PaoWeiTuo")
                {
                    CTabSelectedIndex = 1;
                    handled = true;
                }
                else if (key == "PaoKaiZhang")
                {
                    if (null != QueryEntrustView)
                    {
                        await QueryEntrustView.OnRefresh();
                    }
                    handled = true;
                }
            }
            return handled;
        }

        /// <summary>
        /// Each read builds a new DelegateCommand, and the same holds for the command properties
        /// below.
        /// </summary>
        public ICommand TradeGridPreviewKeyDownCommand
        {
            get { return new DelegateCommand<KeyEventArgs>(this.OnTradeGridPreviewKeyDown); }
        }

        public DelegateCommand StockCodeTextChangedCommand
        {
            get { return new DelegateCommand(this.OnStockCodeTextChanged); }
        }

        public DelegateCommand StockCodeSelectedCommand
        {
            get { return new DelegateCommand(this.OnStockCodeSelected); }
        }

        public DelegateCommand EntrustCommand
        {
            get { return new DelegateCommand(this.Entrust); }
        }

        public ICommand RowDoubleClickCommand
        {
            get { return new DelegateCommand<ConvertibleInfo>(this.OnRowDoubleClick); }
        }

        /// <summary>
        /// Shielded keys are ignored. PaoQianWei and PaoYouBian move focus back or forward, and
        /// PaoQueRen starts Entrust without awaiting it. Plain Enter moves to the next field only
        /// if no shortcut handled the key.
        /// </summary>
        private void OnTradeGridPreviewKeyDown(KeyEventArgs e)
        {
            if (ShortcutHandleHelper.ShouldShield(e))
            {
                return;
            }
            var shortcut = ShortcutService.FindShortcut(e);
            if (null != shortcut && shortcut.Type == "ptrade")
            {
                var key = shortcut.Key;
                switch (key)
                {
                case "PaoQianWei":
                    MoveFocusHelper.MoveFocus(e, FocusNavigationDirection.Previous);
                    e.Handled = true;
                    break;
                case "PaoYouBian":
                    MoveFocusHelper.MoveFocus(e, FocusNavigationDirection.Next);
                    e.Handled = true;
                    break;
                case "PaoQueRen":
                    this.Entrust();
                    e.Handled = true;
                    break;
                }
            }
            var shortcutKey = ShortcutHelper.GetShortcut(e);
            if (!e.Handled && shortcutKey == "Enter")
            {
                MoveFocusHelper.MoveNextFocus(e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Clears the form as soon as the typed code no longer matches the selection; SelectedStock
        /// itself is kept.
        /// </summary>
        private void OnStockCodeTextChanged()
        {
            if (null == SelectedStock || Text != SelectedStock.ProdCode)
            {
                Clear();
            }
        }

        /// <summary>
        /// Async void: errors are shown here, not thrown. Error 101015 only clears the form, other
        /// errors show their text, and either way focus returns to the code box. On success the
        /// code is published to the group, the form is filled and focus moves to the price.
        /// </summary>
        private async void OnStockCodeSelected()
        {
            // Needs SelectedStock to be set; its market code is turned into an exchange type for
            // the query.
            var reply = await this.QueryStockInfo(this.SelectedStock.ProdCode, MarketExchangeTypeHelper.MarketCodeToExchangeType(this.SelectedStock.MarketCode));
            if (reply.HasError)
            {
                if (reply.ErrorNo == 101015)
                {
                    this.Clear();
                }
                else
                {
                    MessageBox.Error(reply.ErrorInfo, "");
                }
                this.FocusedElement = FocusedElement.EntrustCode;
                return;
            }
            this.PublistQuoteCodeMessage(this.SelectedStock);
            this.UpdateStockInfo(reply.Response, this.SelectedStock);
            this.FocusedElement = FocusedElement.EntrustPrice;
        }

        /// <summary>
        /// Checks run in order: code text, selection, then the three flags (if any flag is false,
        /// nothing happens and no message appears). Next come the price (only for prop "0") and a
        /// nonzero amount. After that comes the optional confirm dialog, then the request.
        /// </summary>
        private async void Entrust()
        {
            if (string.IsNullOrEmpty(Text))
            {
                MessageBox.Info("", "");
                this.FocusedElement = FocusedElement.EntrustCode;
            }
            else if (null == this.SelectedStock)
            {
                MessageBox.Info("", "");
                this.FocusedElement = FocusedElement.EntrustCode;
            }
            else if (this.IsCodeValid && this.IsInTime && this.HasStock)
            {
                // A null price counts as 0 here, so an empty price with prop "0" is rejected.
                if (this.EntrustProp == "0" && DoubleHelper.DoubleEquals(this.EntrustPrice ?? 0, 0))
                {
                    MessageBox.Info("", "");
                    this.FocusedElement = FocusedElement.EntrustPrice;
                }
                else
                {
                    if (null == this.EntrustAmount || this.EntrustAmount == 0)
                    {
                        MessageBox.Info("", "");
                        this.FocusedElement = FocusedElement.EntrustAmount;
                    }
                    else
                    {

                        // The dialog appears only when the setting is on; any result other than
                        // true, including null, cancels without sending.
                        if (SettingService.Read<bool>(Constant.IS_ENTRUST_CONFIRM))
                        {
                            var entrustInfo = new TradeConfirmInfo()
                            {
                                EntrustBS = '1',
                                ExchangeType = this._exchangeType,
                                StockCode = this._key,
                                StockName = this._name,
                                EntrustPrice = this.EntrustProp == "0" ? this.EntrustPrice.Value : 0,
                                EntrustAmount = this.EntrustAmount.Value,
                                EntrustProp = this.EntrustProp
                            };
                            var result = this.WindowManager.ShowDialog(new EntrustConfirmViewModel { EntrustInfo = entrustInfo, EntrustAmountContent = "" });
                            if (!(result == true))
                            {
                                return;
                            }
                        }
                        // Captured before the await, so edits made while the request runs don't
                        // change what gets converted.
                        var autConversion = this.AutConversion;
                        var amount = this.EntrustAmount.Value;
                        var reply = await this.DoEntrust();
                        if (reply.HasError)
                        {
                            MessageBox.Error(reply.ErrorInfo, "");
                            this.FocusedElement = FocusedElement.EntrustCode;
                        }
                        else
                        {
                            // Conversion only queues background work, so the success message
                            // appears without waiting for it.
                            if (autConversion)
                            {
                                this.Conversion(reply.Response.EntrustNo, amount);
                            }

                            MessageBox.Success("" + this.GetEntrustNoView(reply.Response.EntrustNo), "");

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Double-clicking a row queries the bond and then selects it the same way a typed code is
        /// selected. A missing BondCodeKey is derived once and stored on the row, so later clicks
        /// reuse it; if it can't be derived, an error is shown and nothing is selected.
        /// </summary>
        private async void OnRowDoubleClick(ConvertibleInfo info)
        {
            if (info != null)
            {
                var reply = await this.QueryStockInfo(info.BondCode, info.ExchangeType);
                if (reply.HasError)
                {
                    MessageBox.Error(reply.ErrorInfo, "");
                    return;
                }
                if (null == info.BondCodeKey)
                {
                    info.BondCodeKey = MarketExchangeTypeHelper.StockInfoToQuoteCode(info.BondCode, info.ExchangeType);
                    if (null == info.BondCodeKey)
                    {
                        MessageBox.Error("" + info.BondCode + "", "");
                        return;
                    }
                }
                this.SelectedStock = info.BondCodeKey;
                // SelectedStock is set first, so Text then equals its ProdCode and
                // OnStockCodeTextChanged, if raised, finds them equal and does not clear.
                Text = SelectedStock.ProdCode;
                this.PublistQuoteCodeMessage(SelectedStock);
                this.UpdateStockInfo(reply.Response, SelectedStock);
            }
        }

        /// <summary>
        /// The quotation panel stays null if the resolved plugin does not implement
        /// IQuotationPanel.
        /// </summary>
        private void LoadPlugins()
        {
            QueryEntrustView = IoC.Get<IQueryPlugin>(Constant.PLUGIN_QUERY_STOCK_ENTRUST);
            QuotationPanel = IoC.Get<IPlugin>("StockMarketViewModel") as IQuotationPanel;
        }

        private void LoadGridIndex()
        {
            BondSelectedIndex = 0;
            StockSelectedIndex = 1;
        }

        /// <summary>
        /// Chart types offered to the view, in this order.
        /// </summary>
        private void LoadChartTypes()
        {
            ChartTypes = new ObservableCollection<StockChartType>
                                            {
                                            StockChartType.Minute,
                                            StockChartType.Day,
                                            StockChartType.Week,
                                            StockChartType.Month,
                                            StockChartType.OneMinute,
                                            StockChartType.FiveMinute,
                                            StockChartType.FiftyMinute,
                                            StockChartType.SixtyMinute,
                                            StockChartType.Year
                                            };
        }

        /// <summary>
        /// Reads the entry keyed by client id and "Conversion". Its Value holds the save date as
        /// yyyy-MM-dd, and only an entry from today with items is used. Dictionary.Add throws if a
        /// number is already tracked. The lock is released before CheckConversion, which takes it
        /// itself, and the items are cleared after loading.
        /// </summary>
        private void UseOrderInfos()
        {
            var item = this.Global.UserConfig.GetItem(string.Format("OrderInfos_{0}_{1}", this.SecuUser.ClientId, "Conversion"));
            if (null != item)
            {
                if (DateTime.Now.ToString("yyyy-MM-dd").Equals(item.Value) && item.Items.Count > 0)
                {
                    foreach (var p in item.Items)
                    {
                        var key = p.Key;
                        var value = Convert.ToInt32(p.Value);
                        lock (_locker)
                        {
                            _orders.Add(key, value);
                        }
                        this.CheckConversion(key);
                    }
                    item.Items.Clear();
                }
            }
        }

        /// <summary>
        /// Stores the reply's name, exchange and stock type, then recomputes steps and props for
        /// them. HasStock and StockCodeKey come from the convertible info when it exists. The price
        /// prefers the convertible's BondLastPrice over the reply's LastPrice, and the amount is
        /// reset to 0, so Entrust asks for one.
        /// </summary>
        private void UpdateStockInfo(InputConfirmResponse response, QuoteCode code)
        {
            BondCodeKey = code;
            _key = code.ProdCode;
            _name = response.StockName;
            _exchangeType = response.ExchangeType;
            _stockType = response.StockType;
            this.UpdateInterval(_stockType, _exchangeType, code);
            var convertibleInfo = ConvertibleService.GetConvertibleInfo(_key, _exchangeType);
            if (null != convertibleInfo)
            {
                HasStock = true;
                StockCodeKey = convertibleInfo.StockCodeKey;
                IsInTime = convertibleInfo.IsInTime;
            }
            else
            {
                IsInTime = true;
                HasStock = false;
            }
            this.LoadGridIndex();
            IsCodeValid = true;
            EntrustPrice = convertibleInfo?.BondLastPrice ?? response.LastPrice;
            EntrustAmount = 0;
            LoadEntrustProps();
        }

        /// <summary>
        /// Items are copied into new ConfigItem objects, so blanking the "0" name doesn't touch the
        /// system config. The first item becomes the selection, so at least one configured item
        /// must match the filter.
        /// </summary>
        private void LoadEntrustProps()
        {
            var isMarketEntrust = TradeHelper.GetIsMarketEntrust(_stockType, _exchangeType, this.SecuUser.NodeType);
            // Limit-price only ("0") unless market orders are allowed; then Shanghai offers "1,2"
            // and others "2,6". The match uses Contains on the filter string, so a single-character
            // key is matched against it as text.
            var filter = !isMarketEntrust ? "0" : (_exchangeType == Bribebex.TradeApi.ExchangeType.Sse ? "1,2" : "2,6");
            var items = this.Global.SystemConfig[""]["EntrustProps"].Items;
            var list = new List<ConfigItem>();
            foreach (var p in items.Where(i => filter.Contains(i.Key)).Select(c => new ConfigItem
            {
                Key = c.Key,
                Name = c.Name
            }))
            {
                if (p.Key == "0")
                {
                    p.Name = "";
                }
                list.Add(p);
            }
            this.EntrustProps = list.GoObservableCollection();
            this.EntrustProp = this.EntrustProps[0].Key;
        }

        /// <summary>
        /// Resets price, amount, flags, exchange and keys, and restores the default steps;
        /// SelectedStock, _key, _name and _stockType are left as they are.
        /// </summary>
        private void Clear()
        {
            this.EntrustPrice = null;
            this.EntrustAmount = null;
            this._exchangeType = string.Empty;
            this.IsCodeValid = false;
            this.IsInTime = false;
            this.HasStock = false;
            BondCodeKey = null;
            StockCodeKey = null;
            this.UpdateInterval("A", "SH");
        }

        /// <summary>
        /// Runs on a background task: records the amount under the lock, then checks at once in
        /// case the entrust is already known and filled. A number already in _orders makes Add
        /// throw inside that task.
        /// </summary>
        private void Conversion(string entrustNo, int amount)
        {
            TaskHelper.Run(() =>
            {
                lock (_locker)
                {
                    _orders.Add(entrustNo, amount);
                }
                this.CheckConversion(entrustNo);
            });
        }

        /// <summary>
        /// Converts only newly filled quantity. _orders holds what is left to convert, and unfilled
        /// = EntrustAmount - BusinessAmount. Example: 100 tracked, 30 filled, unfilled 70, so 100 -
        /// 70 = 30 is converted and 70 remains. Later, with all filled, 70 - 0 = 70 is converted,
        /// the remainder hits 0 and the entry is removed.
        /// </summary>
        private void CheckConversion(string entrustNo)
        {
            lock (_locker)
            {
                if (_orders.ContainsKey(entrustNo))
                {
                    // If the entrust is not yet in the user's entrust data, nothing happens and
                    // the entry waits for a later update.
                    var entrustInfo = this.SecuUser.TradeData.EntrustDictionary.Values
                        .FirstOrDefault(s => s.EntrustNo == entrustNo);
                    if (null != entrustInfo && this._working)
                    {
                        // Status '9', '5' or '6' stops tracking this number with no further
                        // conversion.
                        if ('9' == entrustInfo.EntrustStatus || '5' == entrustInfo.EntrustStatus || '6' == entrustInfo.EntrustStatus)
                        {
                            _orders.Remove(entrustInfo.EntrustNo);
                        }
                        else
                        {
                            // A result of 0 means nothing was filled since the last check, so no
                            // request is sent.
                            var amount = _orders[entrustInfo.EntrustNo] - (entrustInfo.EntrustAmount - entrustInfo.BusinessAmount);
                            if (amount != 0)
                            {
                                // The request runs on its own task, so the await happens outside
                                // the lock; it uses the captured entrustInfo and amount.
                                TaskHelper.Run(async () =>
                                {
                                    var stockCode = entrustInfo.StockCode;
                                    var exchangeType = entrustInfo.ExchangeType;
                                    // For Shanghai ("1") the conversion goes on the convert code from
                                    // the convertible data; if no data is found it falls back to
                                    // the bond code after logging.
                                    if (exchangeType == Bribebex.TradeApi.ExchangeType.Sse)
                                    {
                                        var info = this.ConvertibleService.GetConvertibleInfo(stockCode, exchangeType);
                                        if (null != info)
                                        {
                                            stockCode = info.ConvertCode;
                                        }
                                        else
                                        {
                                            UcfContext.LogError("" + stockCode, "");
                                        }
                                    }
                                    var reply = await this.DoConversionEntrust(stockCode, exchangeType, amount);
                                    if (reply.HasError)
                                    {
                                        UcfContext.LogError(reply.ErrorInfo, "");
                                    }
                                    else
                                    {
                                        UcfContext.LogInfo(
                                            $",{reply.Response.EntrustNo},,{stockCode},{exchangeType},,{amount},,{entrustInfo.EntrustNo}",
                                            "");
                                    }
                                });
                                // The remainder drops when the request is sent, not when the reply
                                // arrives, so the next check starts from the reduced value.
                                _orders[entrustInfo.EntrustNo] -= amount;
                                if (_orders[entrustInfo.EntrustNo] == 0)
                                {
                                    _orders.Remove(entrustInfo.EntrustNo);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tags the code with this screen's GroupId, so only panels in the same group follow the
        /// selection.
        /// </summary>
        protected void PublistQuoteCodeMessage(QuoteCode code)
        {
            var message = new H5QuoteCodeMessage { QuoteCode = code, GroupId = this.GroupId };
            base.EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(message);
        }

        /// <summary>
        /// Reacts only to price events while a valid code is loaded, copying the price and moving
        /// focus to the price box.
        /// </summary>
        protected virtual void HandleStockMarketMessage(StockMarketMessage message)
        {
            if (message.EventType == StockMarketEventType.Price && IsCodeValid)
            {
                EntrustPrice = message.Price;
                FocusedElement = FocusedElement.EntrustPrice;
            }
        }

        /// <summary>
        /// Runs under the lock and stops further conversions first. If nothing is tracked, nothing
        /// is written and any earlier saved entry is left as it is. Otherwise the entry is stamped
        /// with today's date and replaced with every tracked number and remaining amount as
        /// strings.
        /// </summary>
        private void SaveOrderInfos()
        {
            lock (_locker)
            {
                this._working = false;
                if (_orders.Count > 0)
                {
                    var item = this.Global.UserConfig.SetItem(string.Format("OrderInfos_{0}_{1}", this.SecuUser.ClientId, "Conversion"), DateTime.Now.ToString("yyyy-MM-dd"));
                    item.Items.Clear();
                    foreach (var keyValuePair in _orders)
                    {
                        item.Items.Add(new ConfigItem
                        {
                            Key = keyValuePair.Key.ToString(),
                            Value = keyValuePair.Value.ToString()
                        });
                    }
                }
            }
        }

        /// <param name="stockType"></param>
        /// <param name="exchangeType"></param>
        /// <param name="code"></param>
        private void UpdateInterval(string stockType, string exchangeType, QuoteCode code = null)
        {
            // Amount and price steps depend on stock type, exchange type and the user's node type;
            // precision is first derived from the price step.
            EntrustAmountInterval = TradeHelper.GetAmountStep(stockType, exchangeType, this.SecuUser.NodeType);
            EntrustPriceInterval = TradeHelper.GetPriceStep(stockType, exchangeType, this.SecuUser.NodeType);
            PricePrecision = Utility.GetPrecision(EntrustPriceInterval);
            if (null != code)
            {
                // The snapshot's precision wins only when a snapshot with market info exists for
                // the code.
                var snapshot = QuoteHelper.GetSnapshot(code.ProdCode, code.MarketCode, null);
                if (snapshot != null && null != snapshot.MarketInfo)
                {
                    PricePrecision = snapshot.MarketInfo.PricePrecision;
                }
            }
        }

        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        private Task<Reply<InputConfirmResponse>> QueryStockInfo(string stockCode, string exchangeType)
        {
            // Always queries with prop "0", whatever prop is currently chosen, and tags the
            // request with this tool's menu id.
            var input = new InputConfirmRequest(this.SecuUser)
            {
                ExchangeType = exchangeType,
                StockCode = stockCode,
                EntrustProp = "0"
            };
            input.PtEntrustSrc = this.TradeMenuId;
            return CompanyService.Instance.GetCompany(this.SecuUser).GetStockInfo(input);
        }

        /// <summary>
        /// Buy request ('1') for the selected code. Entrust has already made sure EntrustAmount,
        /// and EntrustPrice when the prop is "0", are non-null before .Value is read.
        /// </summary>
        private Task<Reply<EntrustResponse>> DoEntrust()
        {
            var request = new EntrustRequest(this.SecuUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, this.SecuUser),
                ExchangeType = this._exchangeType,
                StockCode = this.SelectedStock.ProdCode,
                EntrustAmount = this.EntrustAmount.Value,
                EntrustPrice = this.EntrustProp == "0" ? this.EntrustPrice.Value : 1,
                EntrustBs = '1',
                EntrustProp = this.EntrustProp,
                PtEntrustSrc = this.TradeMenuId,
                OpStation = this.GetOpStation(this.SecuUser)
            };
            return this.SecuUser.Api.Entrust(request);
        }

        /// <param name="code"></param>
        /// <param name="exchangeType"></param>
        /// <param name="amount"></param>
        private Task<Reply<EntrustResponse>> DoConversionEntrust(string code, string exchangeType, int amount)
        {
            // Conversion request: side '2', prop "8", fixed price 1, using the code and exchange
            // chosen in CheckConversion.
            var request = new EntrustRequest(this.SecuUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, this.SecuUser),
                StockCode = code,
                ExchangeType = exchangeType,
                EntrustAmount = amount,
                EntrustPrice = 1,
                EntrustBs = '2',
                EntrustProp = "8",
                PtEntrustSrc = this.TradeMenuId,
                OpStation = this.GetOpStation(this.SecuUser)
            };
            return this.SecuUser.Api.Entrust(request);
        }

        /// <param name="message"></param>
        private void HandleEntrustUpdateMessage(SecuEntrustUpdateMessage message)
        {
            // Every entrust update triggers a check; numbers not in _orders are ignored there.
            this.CheckConversion(message.EntrustInfo.EntrustNo);
        }
        #endregion
    }

}
