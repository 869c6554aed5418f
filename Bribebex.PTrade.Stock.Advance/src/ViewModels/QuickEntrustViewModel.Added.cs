using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using TORREBEXEnums = Bribebex.PBOXFAST.Infrastructure.TORREBEXEnums;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
	/// <summary>
	/// Members of the quick order that its pieces call and no piece holds.
	/// </summary>
	public partial class QuickEntrustViewModel
	{
		/// <summary>
		/// 快捷委托的行情模式：EntrustOpearation 与 TriggerEntrustOpearation 按它分派买卖快捷操作。
		/// </summary>
		public TORREBEXEnums.EntrustMode QuickEntrustMode
		{
			get
			{
				return GetValue<TORREBEXEnums.EntrustMode>(() => this.QuickEntrustMode);
			}
			set
			{
				SetValue<TORREBEXEnums.EntrustMode>(() => this.QuickEntrustMode, value);
			}
		}

		/// <summary>
		/// 按快捷键名执行快捷操作：取该名字当前绑定的快捷键，交给面板自己的快捷键处理。
		/// </summary>
		private void QuickOpearation(string shortcutName)
		{
			IShortcut shortcut = ShortcutService.ShortcutRead(shortcutName);
			if (shortcut != null)
			{
				HandleShortcut(shortcut).Wait();
			}
		}

		#region Fields

		/// <summary>The pricing mode the price shortcuts choose (PRICING_SELECT_1, _2 or _AUTO).</summary>
		private string _pricingSelectMode;

		/// <summary>What the last order of each side carried (BuyAdvanceInfos records it before the order).</summary>
		private string _lastEntrustCodeBuy;
		private double? _lastEntrustPriceBuy;
		private int? _lastEntrustAmountBuy;
		private string _lastEntrustCodeSell;
		private double? _lastEntrustPriceSell;
		private int? _lastEntrustAmountSell;

		/// <summary>The order way and station of the menu's cash and credit accounts.</summary>
		private char _entrustWay;
		private string _opStation;
		private char _creditEntrustWay;
		private string _creditOpStation;

		/// <summary>Set by the refresh timer's first tick; its next tick queries the orders.</summary>
		private bool _refreshPending;

		/// <summary>The entrust type of the last order (StartEntrust), which its pushes are matched by.</summary>
		private char _entrustType;

		/// <summary>The quick input's exponent, cleared at each order.</summary>
		private int? _quickInputExponent;

		/// <summary>While the mouse is over a price box, quotes leave that price alone (no view sets them).</summary>
		private bool isMouseOverBuyEntrustPrice;
		private bool isMouseOverSellEntrustPrice;

		/// <summary>The stock types that are new-share subscriptions (tokens: no file gives them).</summary>
		private static readonly string[] IpoStockTypes = { "{QuickEntrust:IpoStockType}" };

		/// <summary>Whether a continued order marks its amount as entered (an own-name setting).</summary>
		private bool _continueEntrustSuccessSound => SettingService.Read<bool>("QuickEntrustContinueEntrustSuccessSound");

		private ThreadSwitcher ThreadSwitcher { get; } = new ThreadSwitcher();

		/// <summary>The cash account's stock account on the focused side's exchange, for a rehearsal confirm.</summary>
		private string StkAccount => SecuUser?.TradeData.StockAccountInfos?.FirstOrDefault(a => a.ExchangeType == (FocusedPanel == FocusedPanel.SellPanel ? ExchangeTypeSell : ExchangeTypeBuy))?.StockAccount;

		/// <summary>The cash account's branch, as the operating organisation of a rehearsal confirm.</summary>
		private string OperateOrgID => SecuUser?.BranchNo.ToString();

		#endregion

		#region Changes of the bound values

		/// <summary>Relating the codes copies the focused side's code to the other side.</summary>
		private void OnStockCodeRelation()
		{
			if (IsStockCodeRelation)
			{
				CodeJumpInfo();
			}
		}

		/// <summary>Another entrust type of a side takes its own order properties and enable amount.</summary>
		private void OnEntrustTypeBuy()
		{
			if (HasQuoteCode('1'))
			{
				RefreshInputBuy();
			}
		}

		private void OnEntrustTypeSell()
		{
			if (HasQuoteCode('2'))
			{
				RefreshInputSell();
			}
		}

		private void OnEntrustPriceBuy()
		{
			UpdateEntrustBalance('1');
		}

		private void OnEntrustAmountBuy()
		{
			UpdateEntrustBalance('1');
		}

		private void OnEntrustPriceSellChanged()
		{
			UpdateEntrustBalance('2');
		}

		private void OnEntrustAmountSellChanged()
		{
			UpdateEntrustBalance('2');
		}

		#endregion

		#region Start-up

		/// <summary>
		/// The messages the quick order handles: settings changes, a position's double click, a
		/// withdrawal, the order pushes of both accounts and a credit login.
		/// </summary>
		private void SubscribeMessages()
		{
			SubscribeMessage<ConfigChangedMessage>(OnConfigChanged);
			SubscribeMessage<PositionDoubleClickMessage>(OnPositionDoubleClick);
			SubscribeMessage<WithdrawSuccessMessage>(OpenPhwdWindowByWithdrawSuccessHandle);
			SubscribeMessage<SecuEntrustUpdateMessage>(OnSecuEntrustUpdate);
			SubscribeMessage<MarginEntrustUpdateMessage>(OnMarginEntrustUpdate);
			SubscribeMessage<UserLoginMessage>(OnUserLogin);
		}

		/// <summary>
		/// With a credit login, the entrust types of both sides take the credit types as well.
		/// </summary>
		private void InitializeCreditEntrust()
		{
			EntrustTypesBuy = InitializeEntrustType('1').GoObservableCollection();
			EntrustTypeBuy = EntrustTypesBuy[0];
			EntrustTypesSell = InitializeEntrustType('2').GoObservableCollection();
			EntrustTypeSell = EntrustTypesSell[0];
		}

		/// <summary>
		/// The quotes come from the quote adapter's pushes (OnClosed takes the handler off), and the
		/// order pushes are worked on their own thread.
		/// </summary>
		private void SubscribeQuote()
		{
			QuaberixContext.QuoteAdapter.OnPublished += OnQuotePublished;
			Task.Factory.StartNew(ProcessEntrustQueue, TaskCreationOptions.LongRunning);
		}

		/// <summary>
		/// The order properties of an exchange and stock type: the limit order of the dictionary and
		/// the property GetEntrustProp gives them.
		/// </summary>
		private List<ConfigItem> GetEntrustProps(string exchangeType, string stockType)
		{
			var keys = new[] { "0", GetEntrustProp(exchangeType, stockType) };
			var props = Global.SystemConfig["Dictionary"]["EntrustProp"].Items
				.Where(i => keys.Contains(i.Key))
				.Select(i => new ConfigItem { Key = i.Key, Name = i.Name }).ToList();
			if (props.Count == 0)
			{
				props.Add(new ConfigItem { Key = "0", Name = "限价" });
			}
			return props;
		}

		#endregion

		#region The sides

		/// <summary>Whether the side's code box shows the code of its quote.</summary>
		private bool HasQuoteCode(char entrustBs)
		{
			var quoteCode = entrustBs == '1' ? QuoteCodeBuy : QuoteCodeSell;
			var stockCode = entrustBs == '1' ? StockCodeBuy : StockCodeSell;
			return quoteCode != null && stockCode == quoteCode.ProdCode;
		}

		/// <summary>A side whose code no longer resolves drops its quote, name, confirm and enable amount.</summary>
		private void ClearQuote(char entrustBs)
		{
			if (entrustBs == '1')
			{
				QuoteCodeBuy = null;
				_buyStockName = null;
				EnableAmountBuy = null;
			}
			else
			{
				QuoteCodeSell = null;
				_sellStockName = null;
				EnableAmountSell = null;
			}
			UpdateEntrustInputConfirm(entrustBs);
		}

		private void SetFocusedPanel(string panel)
		{
			FocusedPanel = panel == "2" || panel == nameof(FocusedPanel.SellPanel) ? FocusedPanel.SellPanel : FocusedPanel.BuyPanel;
		}

		/// <summary>
		/// The order of a side: its code is confirmed (name, type, default price and amount, enable
		/// amount), then the order goes out through StartEntrust's checks.
		/// </summary>
		private void SelectQuoteCodeCore(char entrustBs)
		{
			if (!HasQuoteCode(entrustBs))
			{
				return;
			}
			ValidateInput(entrustBs).Wait();
			StartEntrust(entrustBs).Wait();
		}

		/// <summary>A change of the amount-record size takes the buy side's default amount again.</summary>
		private void UpdateAmountRecords()
		{
			EntrustAmountBuy = GetEntrustAmount('1');
		}

		/// <summary>The side's enable amount, for its confirmed code, order property and price.</summary>
		private async void QueryEnableAmount(char entrustBs)
		{
			if (entrustBs == '1')
			{
				if (HasQuoteCode('1') && _buyConfirmResponse != null)
				{
					await GetBuyEnableAmount(ExchangeTypeBuy, StockCodeBuy, EntrustPriceBuy ?? GetDefaultPrice('1'), EntrustPropBuy.Key, false);
				}
			}
			else if (HasQuoteCode('2') && _sellConfirmResponse != null)
			{
				await GetSellEnableAmount(_sellConfirmResponse, EntrustPriceSell ?? GetDefaultPrice('2'), EntrustPropSell.Key, false);
			}
		}

		/// <summary>
		/// The price of an order with no price in its box, and of a market order (which the counter
		/// prices itself): the last price of the side's quote that the panel holds; 1.0 without one,
		/// as the grab trade panel's GetDefaultFactor.
		/// </summary>
		private double GetDefaultPrice(char entrustBs)
		{
			var quoteCode = entrustBs == '1' ? QuoteCodeBuy : QuoteCodeSell;
			var snap = quoteCode == null ? null : QuoteHelper.GetSnapshot(quoteCode.ProdCode, quoteCode.MarketCode, null);
			return snap != null && snap.Latest > 0 ? (double)snap.Latest : 1d;
		}

		/// <summary>A refused order property (error 101015) takes the side's property list again.</summary>
		private void UpdateEntrustPropStatus(char entrustBs)
		{
			if (entrustBs == '1')
			{
				LoadEntrustPropsBuy();
			}
			else
			{
				LoadEntrustPropsSell();
			}
		}

		/// <summary>The other side, showing the same code, takes the name the confirm gave.</summary>
		private void UpdateEntrustBuyNameSellName(char entrustBs)
		{
			if (StockCodeBuy == StockCodeSell)
			{
				if (entrustBs == '1')
				{
					_sellStockName = _buyStockName;
				}
				else
				{
					_buyStockName = _sellStockName;
				}
			}
		}

		/// <summary>The side's entrust types again, keeping the chosen type where the list still has it.</summary>
		private void UpdateEntrustTypeSource(char entrustBs)
		{
			var types = InitializeEntrustType(entrustBs).GoObservableCollection();
			if (entrustBs == '1')
			{
				var chosen = EntrustTypeBuy;
				EntrustTypesBuy = types;
				EntrustTypeBuy = types.FirstOrDefault(t => chosen != null && t.EntrustType == chosen.EntrustType) ?? types[0];
			}
			else
			{
				var chosen = EntrustTypeSell;
				EntrustTypesSell = types;
				EntrustTypeSell = types.FirstOrDefault(t => chosen != null && t.EntrustType == chosen.EntrustType) ?? types[0];
			}
		}

		/// <summary>The price step and precision of the confirmed stock's exchange.</summary>
		private void InitCurrentExchangTimeBuy()
		{
			UpdateEntrustPriceInterval('1');
			UpdatePricePrecision('1');
		}

		private void InitCurrentExchangTimeSell()
		{
			UpdateEntrustPriceInterval('2');
			UpdatePricePrecision('2');
		}

		/// <summary>Whether the side's order property is one without a fixed price (anything but the limit order).</summary>
		private bool ShowNotFixedPriceEntrustTypeControl(char entrustBs)
		{
			var prop = entrustBs == '1' ? EntrustPropBuy : EntrustPropSell;
			return prop != null && prop.Key != "0";
		}

		/// <summary>The sound items of the order confirm and of the order mode, with the order-success sound.</summary>
		private Func<ConfigItem, bool> GetSoundFilter(string entrustConfirmName, string entrustMode)
		{
			return item => item.Key == entrustConfirmName || item.Key == entrustMode || item.Key == TORREBEXEnums.ConfigItemKey.EntrustSucceedSound;
		}

		/// <summary>The daily price limit of a stock, above or below the previous close: its quote's up and down prices over that close (none above for a code without an up price).</summary>
		private double GetUpLimitRatio(QuoteSnapshot snap)
		{
			return snap.UpPrice == 0 ? double.PositiveInfinity : (double)(snap.UpPrice / snap.PreClose) - 1d;
		}

		private double GetDownLimitRatio(QuoteSnapshot snap)
		{
			return 1d - (double)(snap.DownPrice / snap.PreClose);
		}

		/// <summary>What the sell side may sell.</summary>
		private int GetEnableSellAmount()
		{
			return EnableAmountSell ?? 0;
		}

		/// <summary>
		/// An order at the given amount and price (the confirm's new-share resubmission); a refusal
		/// shows its reason when tips are on.
		/// </summary>
		private async Task Entrust_Submit(bool isTip, char entrustBs, int entrustAmount, double entrustPrice, string entrustProp)
		{
			var reply = await Entrust(entrustBs, entrustPrice, entrustAmount);
			if (reply.HasError)
			{
				if (isTip)
				{
					MessageBox.Error(reply.ErrorInfo, "错误提示");
				}
			}
			else
			{
				OnEntrustSucceed(reply);
			}
		}

		/// <summary>Both sides take their default prices again.</summary>
		private void Reset()
		{
			if (HasQuoteCode('1'))
			{
				EntrustPriceBuy = GetEntrustPrice('1');
			}
			if (HasQuoteCode('2'))
			{
				EntrustPriceSell = GetEntrustPrice('2');
			}
		}

		#endregion

		#region Orders and pushes

		/// <summary>
		/// The day's orders again, then the related side takes the filled amount of the last order.
		/// </summary>
		private async Task QueryEntrustsAsync()
		{
			if (_entrustType != '0' && CreUser != null)
			{
				await CreUser.TradeData.QueryEntrustInfo();
			}
			else
			{
				await SecuUser.TradeData.QueryEntrustInfo();
			}
			IntelligentInfoHandlerByIntel();
		}

		/// <summary>Moving between the panels puts the side's code's step and precision in place.</summary>
		private Task CheckMarketHoursFlag(char entrustBs)
		{
			if (!string.IsNullOrEmpty(entrustBs == '1' ? StockTypeBuy : StockTypeSell))
			{
				if (entrustBs == '1')
				{
					InitCurrentExchangTimeBuy();
				}
				else
				{
					InitCurrentExchangTimeSell();
				}
			}
			return Task.CompletedTask;
		}

		/// <summary>With both sides on one code, the side not in focus takes the focused side's price.</summary>
		private void SyncEntrustPrice()
		{
			if (StockCodeBuy != StockCodeSell)
			{
				return;
			}
			if (FocusedPanel == FocusedPanel.BuyPanel)
			{
				EntrustPriceSell = EntrustPriceBuy;
			}
			else
			{
				EntrustPriceBuy = EntrustPriceSell;
			}
		}

		/// <summary>The checks and the confirm dialog of an order: 001's price-limit, amount-limit and order-confirm settings.</summary>
		private bool IsPriceCheckEnabled()
		{
			return SettingService.Read<bool>(Constant.IS_PRICE_LIMIT);
		}

		private bool IsAmountCheckEnabled()
		{
			return SettingService.Read<bool>(Constant.IS_AMOUNT_LIMIT);
		}

		/// <summary>The side's amount (a buy's as computed, a sell's as typed) against the limit page's amount limit.</summary>
		private bool VerifyEntrustAmount(char entrustBs, int entrustAmount)
		{
			if ((entrustBs == '1' ? entrustAmount : EntrustAmountSell) > SettingService.Read<int>(Constant.AMOUNT_LIMIT))
			{
				Bribebex.WPF.Core.MessageBox.Error("委托数量超过数量限制，请重新输入！", "错误提示");
				this.FocusedElement = entrustBs == '1' ? FocusedElement.EntrustAmountBuy : FocusedElement.EntrustAmountSell;
				return false;
			}
			return true;
		}

		private bool IsConfirmEnabled()
		{
			return SettingService.Read<bool>(Constant.IS_ENTRUST_CONFIRM);
		}

		/// <summary>Whether a successful order is shown in a message (an own-name setting).</summary>
		private bool IsAdvFromShou()
		{
			return SettingService.Read<bool>("QuickEntrustSuccessTip");
		}

		/// <summary>The amount as a share of the holding, and the market order that cancels its rest (own-name settings).</summary>
		private bool EntrustAmountTypeIsPercentHold()
		{
			return SettingService.Read<bool>("QuickEntrustAmountPercentHold");
		}

		private bool IsEntrustMatchTypeIsMarketFullCancelRemain()
		{
			return SettingService.Read<bool>("QuickEntrustMarketFullCancelRemain");
		}

		/// <summary>What the side's order carries, recorded before it goes out.</summary>
		private void BuyAdvanceInfos(char entrustBs)
		{
			if (entrustBs == '1')
			{
				_lastEntrustCodeBuy = StockCodeBuy;
				_lastEntrustPriceBuy = EntrustPriceBuy;
				_lastEntrustAmountBuy = EntrustAmountBuy;
			}
			else
			{
				_lastEntrustCodeSell = StockCodeSell;
				_lastEntrustPriceSell = EntrustPriceSell;
				_lastEntrustAmountSell = EntrustAmountSell;
			}
		}

		/// <summary>After an order: the orders, or the holdings, are queried again.</summary>
		private async void BeginQryOrders(char entrustBs)
		{
			await QueryEntrustsAsync();
		}

		private async void BeginQryPositions(char entrustBs)
		{
			await SecuUser.TradeData.QueryPositionInfo();
			QueryEnableAmount(entrustBs);
		}

		/// <summary>The code of the last order is kept as the last quote code.</summary>
		private void BeginRecordHistory()
		{
			_lastQuoteCode = FocusedPanel == FocusedPanel.SellPanel ? StockCodeSell : StockCodeBuy;
		}

		/// <summary>The side's quote: its code's snapshots are subscribed.</summary>
		private Task QueryQuoteType(char entrustBs)
		{
			SubscribeSnapshot(entrustBs == '1' ? QuoteCodeBuy : QuoteCodeSell);
			return Task.CompletedTask;
		}

		#endregion

		#region Keys and tokens

		/// <summary>
		/// Stand-in for the hidden string table of the quick order: nothing is decoded; Get gives an
		/// opaque token made from the key, the same one each time.
		/// </summary>
		internal static class StringTable
		{
			internal static string Get(int key)
			{
				return "[StringTable:" + key + "]";
			}
		}

		/// <summary>
		/// The settings the quick order reads by number: the price choices and the buy ratio under the
		/// keys the quick-order settings dialog saves them by; the rest own names.
		/// </summary>
		private static class SysSettingKeys
		{
			internal const string Key20 = "QuickEntrustBuyPrice";
			internal const string Key21 = "QuickEntrustSellPrice";
			internal const string Key25 = "EnableBuyRadio";
			internal const string Key109 = "IsAutoEntrustAfterPrice";
			internal const string Key111 = "QuickEntrustCapAtEnableAmount";
		}

		/// <summary>The price choice of the fixed-price check, the buy price the settings dialog saves.</summary>
		private static class SettingItems
		{
			internal const string Handicap = "QuickEntrustBuyPrice";
		}

		/// <summary>The focus switches between the panels, under the shortcut names the settings dialog saves.</summary>
		private static class KeyConstant
		{
			internal const string Buy = "FocusBuyPanel";
			internal const string Sell = "FocusSellPanel";
		}

		/// <summary>The keyboard switches of a withdrawal and of an order (own names; none ships, so they are off).</summary>
		private static class SettingKeys
		{
			internal const string IsDoubleKeyboardSwitch = "QuickEntrustIsDoubleKeyboardSwitch";
			internal const string IsSingleKeyboardSwitch = "QuickEntrustIsSingleKeyboardSwitch";
			internal const string IsSingleStockCustomShortcutKeySwitch = "QuickEntrustIsSingleStockCustomShortcutKeySwitch";
		}

		/// <summary>The refusal of a credit order without a credit login (a token of the hidden texts).</summary>
		private static class CSErr_Lang
		{
			internal static class TrdeEntrust
			{
				internal const string CRDT_Enrust = "{CSErr_Lang.TrdeEntrust:CRDT_Enrust}";
			}
		}

		/// <summary>Order properties without a price (a token: no property matches it).</summary>
		private static class HsucEntrustAndSecuProp
		{
			internal const string NoPriceTYPstring = "{HsucEntrustAndSecuProp:NoPriceTYPstring}";
		}

		/// <summary>Order properties the price checks cover (tokens: no property matches them).</summary>
		private static class SecuProps
		{
			internal static readonly string[] AllTYPSecuProp = { "{SecuProps:AllTYPSecuProp}" };
			internal static readonly string[] AllStockEntrustProps = { "{SecuProps:AllStockEntrustProps}" };
		}

		/// <summary>Stock types the price checks pass over (tokens: no counter type matches them).</summary>
		private static class StockType
		{
			internal const string BarePartnershipFund = "{StockType:BarePartnershipFund}";
			internal const string PriceLimitedFund = "{StockType:PriceLimitedFund}";
			internal const string ExchangeTradingBond = "{StockType:ExchangeTradingBond}";
		}

		/// <summary>The confirm's prompt type of a new-share purchase under its lot (-1: no prompt type the counter sends).</summary>
		private static class EntrustTips
		{
			internal const int IPOStockPurchases = -1;
		}

		/// <summary>The quick order's log lines.</summary>
		private static class Logger
		{
			internal static void Info(string message)
			{
				LogHelper.LogInfo(message, nameof(QuickEntrustViewModel));
			}

			internal static void Error(string message)
			{
				LogHelper.LogError(message, nameof(QuickEntrustViewModel));
			}
		}

		#endregion
	}
}
