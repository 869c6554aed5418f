/*
 * Lets the user build a list of SwerveTradeInfo entries. Each entry holds a base price, a trigger
 * ratio, a callback ratio, a price source, a tick offset and a quantity, and an order is sent when
 * the quoted price turns back after passing the trigger level. Entries move between Status '0',
 * '1' (monitoring) and '2' (order sent). Commands, the one-second timer and OnPublished all change
 * these states and share SwerveTradeInfos under _lockObj. A firing entry goes through
 * ProceedEntrust to the Stock Connect path or to BatchEntrust, and each request id is kept in
 * _entrustInfos so that replies and error callbacks become lines in SwerveTradeMessages.
 */
using DevExpress.Xpf.Editors.Helpers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.Core;
using Newtonsoft.Json;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.License;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("SwerveTradeViewModel", typeof(IPlugin))]
    public partial class SwerveTradeViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Stock name from the last stock-info reply in StockCodeSelectedCommand; AddCommand copies
        /// it into each new entry.
        /// </summary>
        private string _stockName;                                  //股票名称

        /// <summary>
        /// Buy/sell flag for new entries: '1' for buy modes and '2' for sell modes, as GetEntrustBs
        /// assigns them. The EntrustMode setter keeps it in step with the chosen mode.
        /// </summary>
        private char _entrustBs;                                    //委托方向

        /// <summary>
        /// Maps each sent request id to the entry, or split child, it was sent for. Entrust replies
        /// and UFX error callbacks carry only the request id, so this is how they are matched back
        /// to a stock and a mode.
        /// </summary>
        private ConcurrentDictionary<int, SwerveTradeInfo> _entrustInfos;   //委托请求号对应的信息

        /// <summary>
        /// Exchange type from the last stock-info reply. The values "1" and "3" choose the Stock
        /// Connect mode and price lists. BatchEntrust passes this value, not the entry's own
        /// exchange type, to the split helpers.
        /// </summary>
        private string _exchangeType;                               //市场代码

        /// <summary>
        /// A System.Timers.Timer that ticks once a second while IsTimer is on. No
        /// SynchronizingObject is set, so Elapsed runs on a thread-pool thread and OnTimerElapsed
        /// has to take _lockObj.
        /// </summary>
        private Timer _timer;                                       //定时监控

        /// <summary>
        /// Full price-source list: last price, previous close, then five bid and five ask levels.
        /// Each name matches a case in GetPriceByProp.
        /// </summary>
        private readonly List<string> _PriceProps;
        /// <summary>
        /// Shorter price-source list for exchange types "1" and "3", with only the first bid and
        /// ask levels.
        /// </summary>
        private readonly List<string> _hkPriceProps;

        /// <summary>
        /// Serialises access to SwerveTradeInfos between UI commands, the timer thread and quote
        /// callbacks. Adds, the timer loop, the OnPublished filter, saving and the DeleteCommand
        /// replacement all take it.
        /// </summary>
        private object _lockObj;

        #region 属性

        /// <summary>
        /// Stock type from the stock-info reply. It feeds the price-step and amount-step lookups
        /// and the split decision in BatchEntrust, and AddCommand copies it into each entry.
        /// </summary>
        public string StockType
        {
            get { return GetValue<string>(() => StockType); }
            set { SetValue(() => StockType, value); }
        }

        /// <summary>
        /// LoadEntrustModes sets this to false for Stock Connect stocks and back to true for
        /// others.
        /// </summary>
        public bool EnableSpit
        {
            get { return this.GetValue<bool>(() => EnableSpit); }
            set { this.SetValue(() => EnableSpit, value); }
        }
        /// <summary>
        /// Quantity step for the selected stock, from TradeHelper.GetAmountStep.
        /// </summary>
        public int EntrustAmountInterval
        {
            get { return GetValue<int>(() => EntrustAmountInterval); }
            set { SetValue(() => EntrustAmountInterval, value); }
        }
        /// <summary>
        /// Price tick for the selected stock. Each entry's PriceOffset is multiplied by it to shift
        /// the order price. LoadPricePrecision also uses it to derive a precision when the snapshot
        /// has no market info.
        /// </summary>
        public double EntrustPriceInterval
        {
            get { return GetValue<double>(() => EntrustPriceInterval); }
            set { SetValue(() => EntrustPriceInterval, value); }
        }

        /// <summary>
        /// Decimal places for price display, taken from the quote snapshot when one is available.
        /// </summary>
        public int PricePrecision
        {
            get { return GetValue<int>(() => PricePrecision); }
            set { SetValue(() => PricePrecision, value); }
        }


        /// <summary>
        /// 输入证券代码
        /// </summary>
        public string Text
        {
            get { return GetValue<string>(() => Text); }
            // Setting the code box to null or empty clears the base price, ratios, offset and
            // amount through ClearStockInfo. A non-empty value leaves them alone.
            set
            {
                SetValue(() => Text, value, () =>
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        ClearStockInfo();
                    }
                });
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue<bool>(() => IsSelectedAll); }
            set
            {
                // The callback writes the new value to every row's IsChecked, so one toggle
                // selects or clears the whole list. DeleteCommand sets it back to false after
                // rebuilding the list.
                SetValue(() => IsSelectedAll, value, () =>
                {
                    //遍历对每个选项赋值，实现全选取消全选
                    foreach (var item in SwerveTradeInfos)
                    {
                        item.IsChecked = value;
                    }
                });
            }
        }

        /// <summary>
        /// 行情信息列表
        /// </summary>
        public ObservableCollection<SwerveTradeInfo> SwerveTradeInfos
        {
            get { return GetValue<ObservableCollection<SwerveTradeInfo>>(() => SwerveTradeInfos); }
            set { SetValue(() => SwerveTradeInfos, value); }
        }

        /// <summary>
        /// 触发信息
        /// </summary>
        public ObservableCollection<SwerveTradeMessage> SwerveTradeMessages
        {
            get { return GetValue<ObservableCollection<SwerveTradeMessage>>(() => SwerveTradeMessages); }
            set { SetValue(() => SwerveTradeMessages, value); }
        }

        /// <summary>
        /// 当前选择的信息
        /// </summary>			

        public SwerveTradeInfo CurrSwerveInfo
        {
            get { return GetValue<SwerveTradeInfo>(() => CurrSwerveInfo); }
            set { SetValue(() => CurrSwerveInfo, value); }
        }

        /// <summary>
        /// 选择的证券代码
        /// </summary>
        public QuoteCode SelectedStock
        {
            get { return GetValue<QuoteCode>(() => SelectedStock); }
            set { SetValue(() => SelectedStock, value); }
        }

        /// <summary>
        /// 用于回车自动填充数据
        /// </summary>
        public QuoteCode SelectKey
        {
            get { return GetValue<QuoteCode>(() => SelectKey); }
            set { SetValue(() => SelectKey, value); }
        }

        /// <summary>
        /// 基准价
        /// </summary>
        public double? BasePrice
        {
            // Prefilled from QuoteHelper.GetSettingPrice when a stock is selected. AddCommand
            // rejects null or 0.
            get
            {
                return GetValue<double?>(() => BasePrice);
            }
            set
            {
                SetValue<double?>(() => BasePrice, value);
            }
        }

        /// <summary>
        /// 涨跌幅
        /// </summary>
        public double? RiseFallRatio
        {
            // Percentage distance from BasePrice to the trigger price PriceOne: below it for buys,
            // above it for sells. For example, BasePrice 10 with ratio 2 gives 9.8 for a buy and
            // 10.2 for a sell.
            get { return GetValue<double?>(() => RiseFallRatio); }
            set { SetValue(() => RiseFallRatio, value); }
        }


        /// <summary>
        /// 回调比例
        /// </summary>
        public double? CallbackRatio
        {
            // Percentage rebound from the extreme price PriceTwo. BuyCallback and SellCallback use
            // it to set the firing level PriceThree.
            get { return GetValue<double?>(() => CallbackRatio); }
            set { SetValue(() => CallbackRatio, value); }
        }

        /// <summary>
        /// 价格偏移
        /// </summary>
        public int? PriceOffset
        {
            // Number of price ticks added to the source price for buys, or subtracted for sells,
            // when the order price is built.
            get { return GetValue<int?>(() => PriceOffset); }
            set { SetValue(() => PriceOffset, value); }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int? EntrustAmount
        {
            // Total quantity sent when an entry fires. BatchEntrust may split it into several
            // orders.
            get { return GetValue<int?>(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        /// <summary>
        /// 仅当价格第一次触发忽略检查
        /// </summary>
        public bool IsIgnorePriceOne
        {
            // Copied into each new entry. When set, the entry can still fire after the price has
            // moved back past PriceOne, as long as it went past PriceOne once since the last
            // start.
            get
            {
                return GetValue<bool>(() => IsIgnorePriceOne);
            }
            set
            {
                SetValue(() => IsIgnorePriceOne, value);
            }
        }

        /// <summary>
        /// 价格类型
        /// </summary>
        public ObservableCollection<string> PriceProps
        {
            get { return GetValue<ObservableCollection<string>>(() => PriceProps); }
            set { SetValue(() => PriceProps, value); }
        }

        /// <summary>
        /// 选中的价格类型
        /// </summary>
        public string SelectedPriceProp
        {
            // Reset to the first item, the last price, whenever PriceProps is reloaded.
            get { return GetValue<string>(() => SelectedPriceProp); }
            set { SetValue(() => SelectedPriceProp, value); }
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartTime
        {
            // A full DateTime including the date. It is read from and saved to the "SwerveSetting"
            // config section.
            get { return GetValue<DateTime>(() => StartTime); }
            set { SetValue(() => StartTime, value); }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime StopTime
        {
            get { return GetValue<DateTime>(() => StopTime); }
            set { SetValue(() => StopTime, value); }
        }

        /// <summary>
        /// 是否定时
        /// </summary>
        public bool IsTimer
        {
            get
            {
                return GetValue<bool>(() => IsTimer);
            }
            set
            {
                // Turning the timer on or off only starts or stops _timer. Entry states change
                // later, on the ticks handled by OnTimerElapsed.
                SetValue(() => IsTimer, value, () =>
                {
                    if(value)
                    {
                        // Enabling needs StartTime strictly before StopTime. Otherwise the error
                        // is shown and IsTimer is set back to false, and the return skips the log
                        // line below for the rejected value.
                        if (StartTime < StopTime) //开始时间小于结束时间则继续
                        {
                            _timer.Start(); //开启定时
                        }
                        else
                        {
                            MessageBox.Error("开始时间超过结束时间！", "友情提示");
                            IsTimer = false;
                            return;
                        }
                    }
                    else
                    {
                        // Stopping the timer leaves every entry in the state its last tick set.
                        _timer.Stop();  //取消定时
                    }
                    LogHelper.LogInfo($"是否定时任务：{IsTimer}，开始时间：{StartTime}，结束时间：{StopTime}", ALGORITHMS);
                });
            }
        }

        /// <summary>
        /// 集合竞价是否跳过
        /// </summary>
        public bool IsCallAuctionSkip
        {
            get { return GetValue<bool>(() => IsCallAuctionSkip); }
            // When set, OnPublished drops snapshots that QuoteHelper.IsCallAuction reports before
            // checking any entry. This value is persisted in SaveData.
            set { SetValue(() => IsCallAuctionSkip, value, () => { LogHelper.LogInfo($"IsCallAuctionSkip {IsCallAuctionSkip}", ALGORITHMS); }); }
        }

        public SplitTypeEnum SplitType
        {
            get { return GetValue<SplitTypeEnum>(() => SplitType); }
            set { SetValue(() => SplitType, value); }
        }

        public SwerveEntrustMode EntrustMode
        {
            get { return GetValue<SwerveEntrustMode>(() => EntrustMode); }
            // Keeps _entrustBs in step with the chosen mode, so AddCommand stamps the matching
            // buy/sell flag on the entry.
            set { SetValue(() => EntrustMode, value, () => { this._entrustBs = GetEntrustBs(value); }); }
        }

        public bool IsSupportSecuEntrustSplit
        {
            get { return GetValue<bool>(() => IsSupportSecuEntrustSplit); }
            set { SetValue(() => IsSupportSecuEntrustSplit, value); }
        }

        /// <summary>
        /// Read once in the constructor. When false, AddCommand rejects any split type other than
        /// NoSplit for modes declared after SecuSell in SwerveEntrustMode.
        /// </summary>
        public bool IsSupportCrdtEntrustSplit
        {
            get { return GetValue<bool>(() => IsSupportCrdtEntrustSplit); }
            set { SetValue(() => IsSupportCrdtEntrustSplit, value); }
        }

        /// <summary>
        /// 快速委托
        /// </summary>
        public IQueryPlugin QueryStockEntrust
        {
            // Resolved from IoC in the constructor, titled in OnImportsSatisfied and added to
            // Plugins in OnOpened.
            get { return GetValue<IQueryPlugin>(() => QueryStockEntrust); }
            set { SetValue(() => QueryStockEntrust, value); }
        }
        /// <summary>
        /// 快速成交
        /// </summary>
        public IQueryPlugin QueryStockDeal
        {
            get { return GetValue<IQueryPlugin>(() => QueryStockDeal); }
            set { SetValue(() => QueryStockDeal, value); }
        }

        /// <summary>
        /// 查询插件列表
        /// </summary>
        public ObservableCollection<IQueryPlugin> Plugins
        {
            // Holds the two normal-account query plugins after OnOpened. AddCreditPlugins appends
            // two margin query plugins once a credit login is known.
            get { return GetValue<ObservableCollection<IQueryPlugin>>(() => Plugins); }
            set { SetValue(() => Plugins, value); }
        }

        /// <summary>
        /// 选择查询插件
        /// </summary>
        public IQueryPlugin Plugin
        {
            // The plugin that RefreshCommand refreshes; nothing happens when it is null.
            get { return GetValue<IQueryPlugin>(() => Plugin); }
            set { SetValue(() => Plugin, value); }
        }

        /// <summary>
        /// 是否可以开启信用登录
        /// </summary>
        public bool IsCreditLoginEnable
        {
            // False while AutoCreditLogin runs and true again when it finishes.
            get { return GetValue<bool>(() => IsCreditLoginEnable); }
            set { SetValue(() => IsCreditLoginEnable, value); }
        }
        /// <summary>
        /// 是否已经信用登陆
        /// </summary>
        public bool IsCreditLogin
        {
            // Set by the credit UserLoginMessage handler, or by AutoCreditLogin when CreUser
            // already exists.
            get { return GetValue<bool>(() => IsCreditLogin); }
            set { SetValue(() => IsCreditLogin, value); }
        }

        /// <summary>
        /// Applies the ignore rule of IsIgnorePriceOne to every entry at once. BuyCallback and
        /// SellCallback read it on each quote, and SaveData persists it.
        /// </summary>
        public bool IsAllIgnorePriceOne
        {
            get { return GetValue<bool>(() => IsAllIgnorePriceOne); }
            set
            {
                SetValue(() => IsAllIgnorePriceOne, value, () =>
                {
                    LogHelper.LogInfo($"IsAllIgnorePriceOne {IsAllIgnorePriceOne}", ALGORITHMS);
                });
            }
        }

        /// <summary>
        /// Anonymous Name/Value items for the mode selector, filled by LoadEntrustModeList or
        /// LoadEntrustModes.
        /// </summary>
        public List<object> EntrustModeList
        {
            get { return GetValue<List<object>>(() => EntrustModeList); }
            set { SetValue(() => EntrustModeList, value); }
        }

        #endregion

        #region 命令

        public ICommand StockCodeTextChangedCommand
        {
            get
            {
                // Clears the dependent inputs whenever the typed text no longer equals the
                // selected stock's code. Values loaded for one stock are then not kept while
                // another code is typed.
                return new DelegateCommand(() =>
                {
                    if (this.SelectedStock == null || this.Text != this.SelectedStock.ProdCode)
                    {
                        ClearStockInfo();
                    }
                });
            }
        }

        public ICommand StockCodeSelectedCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    if (SelectedStock == null)
                    {
                        return;
                    }

                    // Validates the selected code through GetStockInfo for the normal account. The
                    // request uses the exchange type mapped from the quote market code.
                    var inputConfirmRequest = new InputConfirmRequest(this.SecuUser)
                    {
                        ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(SelectedStock.MarketCode),
                        StockCode = SelectedStock.ProdCode,
                        EntrustProp = EntrustPropConst.Normal,
                        PtEntrustSrc = this.TradeMenuId,
                    };

                    var reply = await CompanyService.Instance.GetCompany(this.SecuUser).GetStockInfo(inputConfirmRequest);
                    if (reply.HasError)
                    {
                        // Error 101015 only clears the dependent inputs and keeps the typed code.
                        // Any other error shows its text and empties the code. Both cases return
                        // focus to the code box.
                        if (reply.ErrorNo == 101015)
                        {
                            ClearStockInfo();
                        }
                        else
                        {
                            MessageBox.Error(reply.ErrorInfo, "友情提示");
                            Text = string.Empty;
                        }
                        FocusedElement = FocusedElement.TextBoxStockCode;
                        return;
                    }

                    // The reply's exchange type and stock type drive all of the mode,
                    // price-source, step and precision loading that follows.
                    _exchangeType = reply.Response.ExchangeType;
                    StockType = reply.Response.StockType;
                    LoadEntrustModes(_exchangeType);
                    LoadPriceProps(_exchangeType);
                    // LoadPriceStep must run before LoadPricePrecision, because that method falls
                    // back to EntrustPriceInterval when no snapshot market info exists.
                    LoadPriceStep(StockType, reply.Response.ExchangeType, this.SecuUser.NodeType);
                    LoadPricePrecision();
                    EntrustAmountInterval = TradeHelper.GetAmountStep(StockType, reply.Response.ExchangeType, this.SecuUser.NodeType, "", ' ');

                    // Prefills the base price from the setting price stored for this code under
                    // "SwerveTrade". When none is stored, the box is cleared rather than left with
                    // the previous stock's value.
                    var settingPrice = QuoteHelper.GetSettingPrice(SelectedStock.ProdCode, SelectedStock.MarketCode, "SwerveTrade");
                    if (settingPrice == null)
                    {
                        BasePrice = null;
                    }
                    else
                    {
                        BasePrice = Convert.ToDouble(settingPrice);
                    }

                    _stockName = reply.Response.StockName;
                    // Set last, after every dependent value has been loaded, from the selected
                    // product and market codes.
                    SelectKey = new QuoteCode(SelectedStock.ProdCode, SelectedStock.MarketCode);
                });
            }
        }

        public ICommand AddCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    QuoteCode quote = new QuoteCode() { ProdCode = "000001", MarketCode = "0" };
                    QuoteHelper.GetUnderlyingCode(new List<QuoteCode> { quote });

                    // Checks run in order and stop at the first failure, focusing the offending
                    // box. Zero is rejected for base price, ratio and amount, but callback ratio
                    // and price offset may be zero.
                    if (string.IsNullOrEmpty(Text))
                    {
                        MessageBox.Info("证券代码不能为空！", "友情提示");
                        FocusedElement = FocusedElement.TextBoxStockCode;
                        return;
                    }
                    if (SelectedStock == null)
                    {
                        MessageBox.Info("请选择证券代码！", "友情提示");
                        FocusedElement = FocusedElement.TextBoxStockCode;
                        return;
                    }
                    if (BasePrice == null || BasePrice == 0)
                    {
                        MessageBox.Info("基准价格不能为空！", "友情提示");
                        FocusedElement = FocusedElement.TextBoxBasePrice;
                        return;
                    }
                    if (RiseFallRatio == null || RiseFallRatio == 0)
                    {
                        MessageBox.Info("涨跌幅不能为空或0！", "友情提示");
                        FocusedElement = FocusedElement.TextBoxRiseFall;
                        return;
                    }
                    if (CallbackRatio == null)
                    {
                        MessageBox.Info("回调比例不能为空！", "友情提示");
                        FocusedElement = FocusedElement.TextBoxCallback;
                        return;
                    }
                    if (PriceOffset == null)
                    {
                        MessageBox.Info("价格偏移数不能为空！", "友情提示");
                        FocusedElement = FocusedElement.TextBoxPriceOffset;
                        return;
                    }
                    if (EntrustAmount == null || EntrustAmount == 0)
                    {
                        MessageBox.Info("委托数量不能为空或0！", "友情提示");
                        FocusedElement = FocusedElement.TextBoxStockNum;
                        return;
                    }
                    // Rejects a finance buy whose flag is sell, or a short sell whose flag is buy,
                    // before any entry is built.
                    if (this.EntrustMode == SwerveEntrustMode.FinanceBuy && this._entrustBs == '2')
                    {
                        MessageBox.Info("融资类型证券买入为买单！", "友情提示");
                        return;
                    }
                    else if (this.EntrustMode == SwerveEntrustMode.SecuritySell && this._entrustBs == '1')
                    {
                        MessageBox.Info("融券类型证券卖出为卖单！", "友情提示");
                        return;
                    }

                    // The check depends on the declaration order of SwerveEntrustMode: every mode
                    // after SecuSell counts as an account type that needs
                    // IsSupportCrdtEntrustSplit.
                    if (!this.IsSupportCrdtEntrustSplit && this.SplitType != SplitTypeEnum.NoSplit && this.EntrustMode > SwerveEntrustMode.SecuSell)
                    {
                        MessageBox.Info("信用账户不支持委托拆分", "友情提示");
                        return;
                    }

                    // PriceOne is BasePrice moved by RiseFallRatio percent, rounded to 2 decimals.
                    // A buy with base 10 and ratio 2 gives 10*98/100 = 9.8; a sell gives 10.2. The
                    // new entry starts in Status '0'.
                    var info = new SwerveTradeInfo
                    {
                        IsChecked = false,
                        StockCode = SelectedStock.ProdCode,
                        StockName = _stockName,
                        BasePrice = (double)BasePrice,
                        RiseFallRatio = (double)RiseFallRatio,
                        CallbackRatio = (double)CallbackRatio,
                        PriceProp = SelectedPriceProp,
                        ExchangeType = _exchangeType,
                        PriceOffset = PriceOffset.Value,
                        EntrustAmount = EntrustAmount.Value,
                        MarketCode = SelectedStock.MarketCode,
                        IsIgnorePriceOne = IsIgnorePriceOne,
                        EntrustBs = this._entrustBs,
                        PriceOne = this._entrustBs != '1' ?
                        Math.Round((double)BasePrice * (100.0 + (double)RiseFallRatio) / 100.0, 2)
                        : Math.Round((double)BasePrice * (100.0 - (double)RiseFallRatio) / 100.0, 2),
                        InitDate = DateTime.Now.ToString("yyyyMMdd"),
                        Status = '0',
                        SplitType = this.SplitType,
                        EntrustMode = this.EntrustMode,
                        StockType = this.StockType
                    };

                    // modedel is the same object as info, so the forced NoSplit and the PriceTwo
                    // value also appear in the logged JSON.
                    var modedel = info;
                    // Stock Connect entries are stored as NoSplit. ProceedEntrust sends them
                    // through HKEntrust without splitting in any case.
                    if (modedel.ExchangeType == "1"
                        || modedel.ExchangeType == "3")
                    {
                        modedel.SplitType = SplitTypeEnum.NoSplit;
                    }

                    // PriceTwo starts at PriceOne as the extreme seen so far. BuyCallback and
                    // SellCallback move it as the price runs further.
                    modedel.PriceTwo = modedel.PriceOne;

                    // The add takes the lock because OnPublished and the timer read the same
                    // collection from other threads.
                    lock (_lockObj)
                    {
                        SwerveTradeInfos.Add(modedel);
                    }

                    LogHelper.LogInfo($"新增 {JsonConvert.SerializeObject(info)}", ALGORITHMS);

                    //订阅行情
                    QuoteHelper.SubscribeSnapshot(SelectedStock, this);
                });
            }
        }

        public ICommand AlterCommand
        {
            get
            {
                // Editing needs exactly one checked row, and not one that is currently monitoring.
                return new DelegateCommand(() =>
                {
                    var selectSwerveInfos = SwerveTradeInfos.Where(s => s.IsChecked == true).ToList();
                    if (selectSwerveInfos.Count != 1)
                    {
                        MessageBox.Info("请选择且只能选择一行", "友情提示");
                        return;
                    }
                    if (selectSwerveInfos[0].Status == '1')
                    {
                        MessageBox.Info("信息正在监控中，请先停止后再进行修改！", "友情提示");
                        return;
                    }
                    AlterInfo(selectSwerveInfos[0]);
                });
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Rows in '0' or '2' can be deleted. Any checked row in '1' blocks the whole
                    // delete.
                    var selectSwerveInfos = SwerveTradeInfos.Where(s => s.IsChecked == true).ToList();
                    if (selectSwerveInfos.Count == 0)
                    {
                        MessageBox.Info("请选择证券代码！", "友情提示");
                        return;
                    }
                    if (selectSwerveInfos.Any(info => info.Status == '1'))
                    {
                        MessageBox.Info("证券信息监控中，请停止监控后再试！", "友情提示");
                        return;
                    }
                    if (MessageBox.Confirm("是否确定删除证券信息？", "友情提示") == MessageBoxResult.Yes)
                    {
                        // Logs the id of every row about to go before the list is rebuilt.
                        SwerveTradeInfos.ForEach(s =>
                        {
                            if (s.IsChecked)
                            {
                                LogHelper.LogInfo($"删除 证券信息 {s.InfoId} ", ALGORITHMS);
                            }
                        });

                        // Builds a new collection of the unchecked rows and swaps it in under the
                        // lock instead of removing items. Readers that take the same lock see
                        // either the whole old list or the whole new one.
                        var tmpInfoList = SwerveTradeInfos.Where(s => !s.IsChecked).ToList();
                        lock (_lockObj)
                        {
                            SwerveTradeInfos = new ObservableCollection<SwerveTradeInfo>(tmpInfoList);
                        }

                        IsSelectedAll = false;
                    }
                });
            }
        }

        public ICommand StopCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Manual stop is refused while the timer is enabled, so manual and timed
                    // control never act on the list at once.
                    if (_timer.Enabled)
                    {
                        MessageBox.Info("当前正处于定时器监控证券信息中，请停止定时器后再停止监控？", "友情提示");
                        LogHelper.LogInfo("当前是定时开启监控信息，如需停止监控请关闭定时开关再点击停止！", ALGORITHMS);
                        return;
                    }
                    // Checked rows already in '2' are skipped and keep that state. The timer only
                    // ever moves rows from '0' to '1'.
                    foreach (var info in SwerveTradeInfos.Where(s => s.IsChecked && s.Status != '2'))
                    {
                        info.Status = '0';
                        LogHelper.LogInfo($"停止 证券信息 {info.InfoId} ", ALGORITHMS);
                    }
                });
            }
        }

        public ICommand StartCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Manual start is refused while the timer runs, for the same reason as in
                    // StopCommand.
                    if (_timer.Enabled)
                    {
                        MessageBox.Info("当前正处于定时器监控证券信息中，请关闭定时器后再试！", "友情提示");
                        LogHelper.LogInfo("当前是定时开启监控信息，如需手动开启监控请关闭定时开关再点击停止，否则会与定时开启监控冲突！", ALGORITHMS);
                        return;
                    }
                    var modeResult = MessageBoxResult.Yes;
                    // A row in '2' has already sent an order once, so restarting it first asks for
                    // confirmation.
                    if (SwerveTradeInfos.Any(e => e.IsChecked && e.Status == '2'))
                    {
                        modeResult = MessageBox.Confirm(
                            "检查到所要监控的证券中含卖出子项，近期如单边下跌或一直没有反弹，系统会在回测第一个价位的监控委托后停止交易！如继续请按确定", "友情提示");
                    }
                    if (modeResult == MessageBoxResult.Yes || modeResult == MessageBoxResult.OK)
                    {
                        // Each checked row not already monitoring is reset: PriceTwo goes back to
                        // PriceOne, CanIgnoreFlag is cleared so the ignore rule needs a fresh
                        // crossing of PriceOne, and today's date is stamped. Credit rows are
                        // skipped with a message while CreUser is null.
                        foreach (var info in SwerveTradeInfos.Where(e => e.IsChecked && e.Status != '1'))
                        {
                            if (IsCredit(info.EntrustMode) && CreUser == null)
                            {
                                MessageBox.Show($"[{info.StockCode}] {info.StockName}为信用证券，请先登录信用账户!");
                                continue;
                            }

                            info.PriceTwo = info.PriceOne;
                            info.CanIgnoreFlag = false;
                            info.InitDate = DateTime.Now.ToString("yyyyMMdd");

                            info.Status = '1';
                            LogHelper.LogInfo($"开启 证券信息 {info.InfoId} ", ALGORITHMS);
                        }
                    }
                });
            }
        }

        public ICommand DoubleClickCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Works on the focused grid row rather than the checked rows, with the same
                    // monitoring guard as AlterCommand.
                    if (CurrSwerveInfo == null) return;

                    if (CurrSwerveInfo.Status == '1')
                    {
                        MessageBox.Info("信息正在监控中，请先停止后再进行修改！", "友情提示");
                    }
                    else
                    {
                        if (CurrSwerveInfo != null) AlterInfo(CurrSwerveInfo);
                    }
                });
            }
        }

        public ICommand ExportCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Writes the message list, time and text, to a CSV named with the current
                    // timestamp.
                    var dt = new DataTable();
                    dt.Columns.Add("初始时间", typeof(string));
                    dt.Columns.Add("消息", typeof(string));

                    foreach (var swerveTradeMessage in SwerveTradeMessages)
                    {
                        dt.Rows.Add(swerveTradeMessage.InitTime, swerveTradeMessage.Message);
                    }
                    string filename = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + "_消息.csv";

                    // When the export fails and no exception is reported, nothing is shown.
                    if (FileHelper.ExportCSVFile(dt, filename, out Exception ex))
                    {
                        MessageBox.Success($"导出成功！");
                    }
                    else if (ex != null)
                    {
                        MessageBox.Error($"导出失败{ex.Message}");
                    }
                });
            }
        }

        public ICommand SplitSettingCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // The menu message is published before ShowDialog. ShowDialog blocks until the
                    // settings window closes, so the window opens already pointed at this tool's
                    // menu.
                    var view = IoC.Get<IScreen>(Constant.PLUGIN_SYSTEM_SETTING);
                    var settingArgs = new SettingMenuSelectMessage
                    {
                        IsParentMenu = false,
                        SelectMeunName = Constant.SWERVETRADE_TOOL_MENU
                    };
                    this.EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(settingArgs);
                    this.WindowManager.ShowDialog(view);
                });
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    // Refreshes only the selected query plugin and awaits it.
                    if (this.Plugin != null)
                    {
                        await this.Plugin.OnRefresh();
                    }
                });
            }
        }

        /// <summary>
        /// Produces the CSV template that BatchAddCommand reads back.
        /// </summary>
        public ICommand ExprotTempCommand { get { return new DelegateCommand(OnExportTemp); } }

        public ICommand BatchAddCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog
                    {
                        Filter = "files (*.csv)|*.csv"
                    };
                    var result = fileDialog.ShowDialog();

                    if (result == true)
                    {
                        try
                        {
                            // FileShare.ReadWrite lets the file be read while another program
                            // still holds it open for writing.
                            using (var stream = new FileStream(fileDialog.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            using (var streamReader = new StreamReader(stream, Encoding.Default))
                            using (var csv = new CsvHelper.CsvReader(streamReader, CultureInfo.InvariantCulture))
                            {
                                // SwerveTradeImportMap maps the template columns to
                                // SwerveTradeInfo properties.
                                csv.Configuration.RegisterClassMap<SwerveTradeImportMap>();

                                // The first Read and ReadHeader consume the header row, so the
                                // loop sees only data rows.
                                csv.Read();
                                csv.ReadHeader();
                                while (csv.Read())
                                {
                                    var model = csv.GetRecord<SwerveTradeInfo>();
                                    // Restores leading zeros lost by spreadsheet editing. For
                                    // example, "1" becomes "00001" for exchange types "1" and "3",
                                    // and "000001" otherwise.
                                    if (model.ExchangeType == "1" || model.ExchangeType == "3")
                                    {
                                        model.StockCode = model.StockCode.PadLeft(5, '0');
                                    }
                                    else
                                    {
                                        model.StockCode = model.StockCode.PadLeft(6, '0');
                                    }

                                    model.MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(model.ExchangeType);

                                    model.InitDate = DateTime.Now.ToString("yyyyMMdd");
                                    model.Status = '0';

                                    // Derives the buy/sell flag and PriceOne exactly as AddCommand
                                    // and AlterInfo do. Imported rows start in '0' with PriceTwo
                                    // equal to PriceOne.
                                    model.EntrustBs = GetEntrustBs(model.EntrustMode);

                                    model.PriceOne = model.EntrustBs == '1' ?
                                        Math.Round(model.BasePrice * (100.0 - model.RiseFallRatio) / 100.0, 2)
                                        : Math.Round(model.BasePrice * (100.0 + model.RiseFallRatio) / 100.0, 2);
                                    model.PriceTwo = model.PriceOne;

                                    model.StockName = MarketExchangeTypeHelper.GetStockName(model.StockCode, model.ExchangeType);

                                    // The name lookup runs on the full padded code. Only
                                    // afterwards is the code cut to its first 6 characters.
                                    if (model.StockCode.Length > 6)
                                    {
                                        model.StockCode = model.StockCode.Substring(0, 6);
                                    }

                                    // Each row is added and subscribed as soon as it is read. An
                                    // exception stops the import, but rows already added stay in
                                    // the list.
                                    lock (_lockObj)
                                    {
                                        SwerveTradeInfos.Add(model);
                                    }

                                    QuoteHelper.SubscribeSnapshot(model.StockCode, model.MarketCode, this);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Logs the exception and shows a notification with its message.
                            LogHelper.LogException(ex);
                            Notification.Error($"文件存在问题，请检查！错误信息:{ex.Message}");
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 信用登录
        /// </summary>
        public ICommand CreditLoginCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    // With stored credentials the login is sent directly. Success is handled by
                    // the UserLoginMessage subscription in RegisterMessages, so only failure is
                    // reported here.
                    if (this.TryGetTradeAuth(out var user, out var password, out var fundTerminalMode))
                    {
                        PushMessageNotice("正在尝试信用登录...");
                        var reply = await LoginHelper.CreditLogin(user, password, false, true, fundTerminalMode);
                        if (reply.HasError)
                            PushMessageNotice($"信用登录失败，请重试: {reply.ErrorInfo}");
                    }
                    else
                    {
                        // Without stored credentials, opens the configured login view set to
                        // credit mode as a modal dialog.
                        var login = IoC.Get<IBoot>(SettingService.Read<string>("LoginView"));
                        login.IsFirst = false;
                        login.SetOption(UserType.Credit);
                        this.WindowManager.ShowDialog(login);
                    }
                });
            }
        }

        #endregion

        #region IPartImportsSatisfiedNotification接口实现
        public SwerveTradeViewModel() : base()
        {
            // Order matters below. _timer must exist and StartTime/StopTime must be loaded before
            // IsTimer is restored, because the IsTimer setter validates the times and starts or
            // stops the timer.
            _timer = new Timer();

            this._PriceProps = new List<string> {"现价", "昨收", "买一价", "买二价", "买三价", "买四价", "买五价", "卖一价", "卖二价", "卖三价", "卖四价", "卖五价"};
            _hkPriceProps = new List<string> { "现价", "昨收", "买一价", "卖一价" };
            _lockObj = new object();

            this.Plugins = new ObservableCollection<IQueryPlugin>();
            SwerveTradeInfos = new ObservableCollection<SwerveTradeInfo>();
            _entrustInfos = new ConcurrentDictionary<int, SwerveTradeInfo>();

            SwerveTradeMessages = new ObservableCollection<SwerveTradeMessage>();
            QueryStockEntrust = Bribebex.WPF.Core.IoC.Get<IQueryPlugin>("QueryStockEntrustViewModel");
            QueryStockDeal = Bribebex.WPF.Core.IoC.Get<IQueryPlugin>("QueryStockDealViewModel");

            this.SplitType = SplitTypeEnum.NoSplit;           
            this.EnableSpit = true;
            // The EntrustMode setter calls GetEntrustBs, and SecuBuy yields '1'. The assignment at
            // the end of the constructor sets the same value.
            this.EntrustMode = SwerveEntrustMode.SecuBuy;
            // Both split-support flags come from terminal configuration and are read only here.
            this.IsSupportSecuEntrustSplit = TradeHelper.GetTerminalConfig(1002);
            this.IsSupportCrdtEntrustSplit = TradeHelper.GetTerminalConfig(1003);

            PriceProps = new ObservableCollection<string>(this._PriceProps);
            SelectedPriceProp = PriceProps[0];
            // With no saved value, the window defaults to today 00:00:00 to 09:20:00.
            StartTime = Convert.ToDateTime(ConfigHelper.Read<string>("SwerveSetting", "StartTime", DateTime.Now.ToString("yyyy-MM-dd 00:00:00")));
            StopTime = Convert.ToDateTime(ConfigHelper.Read<string>("SwerveSetting", "StopTime", DateTime.Now.ToString("yyyy-MM-dd 09:20:00")));

            _timer.Interval = 1 * 1000;
            // Elapsed is attached before IsTimer is restored, so a timer started from config
            // already has its handler.
            _timer.Elapsed += OnTimerElapsed;

            // A saved true value starts the timer right away. If the saved times are out of order,
            // the error dialog appears during construction.
            IsTimer = ConfigHelper.Read<bool>("SwerveSetting", "IsTimer", false);
            IsCallAuctionSkip = ConfigHelper.Read<bool>("SwerveSetting", "IsCallAuctionSkip", false);
            IsAllIgnorePriceOne = ConfigHelper.Read<bool>("SwerveSetting", "IsAllIgnorePriceOne", false);
            // Loading uses SecuUser.FundAccount as the key, so SecuUser must be available when the
            // constructor runs.
            this.LoadSwerveTradeData();
            TradeMenuId = int.Parse(Constant.TOOL_SWERVE_TRADE);
            this._entrustBs = '1';
        }

        public void OnImportsSatisfied()
        {
            // Runs after MEF imports are satisfied and gives the two query plugins their tab
            // titles.
            this.QueryStockEntrust.Title = "快速委托";
            this.QueryStockDeal.Title = "快速成交";
        }

        #endregion

        #region 覆盖父窗口方法
        public override async void OnOpened()
        {
            // OnOpened is async void: base opening, plugin setup and message binding finish before
            // AutoCreditLogin starts waiting for account logins.
            base.OnOpened();
            this.Plugins.Add(this.QueryStockEntrust);
            this.Plugins.Add(this.QueryStockDeal);

            this.BindMessages();
            this.LoadEntrustModeList();
            // Skips the automatic credit login when the user has no credit right.
            if (!Global.HasCreditRight) return;
            await this.AutoCreditLogin();
        }

        public override void OnClosed()
        {
            // Detaches the quote handler, then moves monitoring rows back to '0'. Rows in '2' keep
            // that state.
            this.UnSubscribe();
            foreach (var info in this.SwerveTradeInfos)
            {
                if (info.Status == '1')
                {
                    info.Status = '0';
                }
            }
            base.OnClosed();
        }

        protected override void SaveData(bool isTimeSave = false)
        {
            // Persists the timer and skip flags, the time window in a fixed format that the
            // constructor parses back, and the entry list.
            base.SaveData(isTimeSave);
            ConfigHelper.Save("SwerveSetting", "IsTimer", value: IsTimer);
            ConfigHelper.Save("SwerveSetting", "IsCallAuctionSkip", value: this.IsCallAuctionSkip);
            ConfigHelper.Save("SwerveSetting", "IsAllIgnorePriceOne", value: this.IsAllIgnorePriceOne);
            ConfigHelper.Save("SwerveSetting", "StartTime", StartTime.ToString("yyyy-MM-dd HH:mm:ss"));
            ConfigHelper.Save("SwerveSetting", "StopTime", StopTime.ToString("yyyy-MM-dd HH:mm:ss"));
            SaveSwerveTradeData();
        }
        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // The filter lets only credit-user logins through. The plugin add is marshalled to the
            // UI thread because it changes the bound Plugins collection.
            this.SubscribeMessage<UserLoginMessage>(msg =>
            {
                this.IsCreditLogin = true;
                PushMessageNotice("信用登录成功");
                Execute.OnUIThread(() =>
                {
                    this.AddCreditPlugins();
                });
            }, msg => msg.UserType == UserType.Credit);
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 绑定消息
        /// </summary>
        private void BindMessages()
        {
            // Subscribes to entrust replies and the UFX error callback first, then to quote
            // pushes.
            this.SubscribeEntrustMessages();

            EntrustErrorMsgHandle();
            
            QuoteSubscribe();
        }

        /// <summary>
        /// 行情推送
        /// </summary>
        public void QuoteSubscribe()
        {
            // OnPublished receives every snapshot the adapter publishes. Per-stock subscriptions
            // are made with QuoteHelper.SubscribeSnapshot, and OnPublished filters by code itself.
            QuaberixContext.QuoteAdapter.OnPublished += OnPublished;
        }

        public void UnSubscribe()
        {
            // Removes only the quote handler; the entrust message and error subscriptions are left
            // as they are.
            QuaberixContext.QuoteAdapter.OnPublished -= OnPublished;
        }

        /// <summary>
        /// 订阅委托回报消息
        /// </summary>
        private void SubscribeEntrustMessages()
        {
            // Normal-account and margin-account replies arrive as separate message types and are
            // routed to separate handlers.
            this.SubscribeMessage<SecuEntrustUpdateMessage>(this.OnSecuEntrustUpdate);
            this.SubscribeMessage<MarginEntrustUpdateMessage>(this.OnMarginEntrustUpdate);
        }

        /// <summary>
        /// 委托错误消息处理
        /// </summary>
        public void EntrustErrorMsgHandle()
        {
            // The handler ignores errors whose request id is not in _entrustInfos.
            UfxCallback.OnErrorResponse += UfxCallback_OnErrorResponse;
        }


        /// <summary>
        /// 加载证券价格精度
        /// </summary>
        private void LoadPricePrecision()
        {
            // Does nothing without a selected stock. Otherwise prefers the snapshot's market
            // precision and falls back to the digits of EntrustPriceInterval.
            if(this.SelectedStock == null)
            {
                return;
            }

            var snapshot = QuoteHelper.GetSnapshot(this.SelectedStock.ProdCode, this.SelectedStock.MarketCode);
            if (snapshot != null && snapshot.MarketInfo != null)
            {
                this.PricePrecision = snapshot.MarketInfo.PricePrecision;
            }
            else
            {
                this.PricePrecision = Utility.GetPrecision(EntrustPriceInterval);
            }
        }

        /// <summary>
        /// 证券是否是融资融券
        /// </summary>
        /// <param name="mode">融资模式</param>
        /// <returns></returns>
        private bool IsCredit(SwerveEntrustMode mode)
        {
            // The four credit modes need CreUser before StartCommand or the timer will move a row
            // to '1'. Normal and Stock Connect modes and any unlisted value count as non-credit.
            switch (mode)
            {
                case SwerveEntrustMode.SecuBuy:
                case SwerveEntrustMode.SecuSell:
                case SwerveEntrustMode.HKBuy:
                case SwerveEntrustMode.HKSell:
                    return false;
                case SwerveEntrustMode.FinanceBuy:
                case SwerveEntrustMode.SecuritySell:
                case SwerveEntrustMode.CollBuy:
                case SwerveEntrustMode.CollSell:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 获取买卖标志
        /// </summary>
        /// <param name="mode">委托模式</param>
        /// <returns></returns>
        private char GetEntrustBs(SwerveEntrustMode mode)
        {
            // Starts from the current _entrustBs, so a mode not listed below returns the flag
            // already held.
            var entrustBs = this._entrustBs;
            switch (mode)
            {
                case SwerveEntrustMode.SecuBuy:
                case SwerveEntrustMode.CollBuy:
                case SwerveEntrustMode.FinanceBuy:
                case SwerveEntrustMode.HKBuy:
                    entrustBs = '1';
                        break;
                case SwerveEntrustMode.SecuSell:
                case SwerveEntrustMode.CollSell:
                case SwerveEntrustMode.SecuritySell:
                case SwerveEntrustMode.HKSell:
                    entrustBs = '2';
                    break;
            }
            return entrustBs;
        }

        /// <summary>
        /// 修改证券信息
        /// </summary>
        /// <param name="info">证券信息</param>
        private void AlterInfo(SwerveTradeInfo info)
        {
            // Opens the edit dialog prefilled from the row. The stock, market and exchange type
            // are shown but never written back.
            var swerveAlter = new SwerveAlterViewModel(info.ExchangeType)
            {
                ExchangeType = info.ExchangeType,
                BasePrice = info.BasePrice,
                RiseFallRatio = info.RiseFallRatio,
                CallbackRatio = info.CallbackRatio,
                SelectedPriceProp = info.PriceProp,
                PriceOffset = info.PriceOffset,
                EntrustAmount = info.EntrustAmount,
                SelectedStock = new QuoteCode(info.StockCode, info.MarketCode),
                SplitType = info.SplitType,
                EntrustMode = info.EntrustMode,
                StockType = info.StockType,
                IsIgnorePriceOne = info.IsIgnorePriceOne
            };
            this.WindowManager.ShowDialog(swerveAlter);

            // On OK, copies the edited values back and recomputes the flag and PriceOne with the
            // same formula as AddCommand. PriceTwo is reset so tracking starts over. The row is
            // logged before and after the change.
            if (swerveAlter.DialogResult == true)
            {
                LogHelper.LogInfo($"修改 {Newtonsoft.Json.JsonConvert.SerializeObject(info)}", ALGORITHMS);
                info.BasePrice = swerveAlter.BasePrice.Value;
                info.RiseFallRatio = swerveAlter.RiseFallRatio.Value;
                info.CallbackRatio = swerveAlter.CallbackRatio.Value;
                info.PriceProp = swerveAlter.SelectedPriceProp;
                info.PriceOffset = swerveAlter.PriceOffset.Value;
                info.EntrustAmount = swerveAlter.EntrustAmount.Value;
                info.EntrustMode = swerveAlter.EntrustMode;
                info.EntrustBs = this.GetEntrustBs(swerveAlter.EntrustMode);
                info.SplitType = swerveAlter.SplitType;
                info.PriceOne = info.EntrustBs == '1' ?
                    Math.Round(info.BasePrice * (100.0 - info.RiseFallRatio) / 100.0, 2)
                    : Math.Round(info.BasePrice * (100.0 + info.RiseFallRatio) / 100.0, 2);
                info.PriceTwo = info.PriceOne;
                info.IsIgnorePriceOne = swerveAlter.IsIgnorePriceOne;

                LogHelper.LogInfo($"修改 修改参数 {Newtonsoft.Json.JsonConvert.SerializeObject(info)}", ALGORITHMS);
            }
        }
        /// <summary>
        /// 计时器触发 按时间开启或停止监控
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            //已到结束时间 停止监控
            if ((DateTime.Now - StopTime).TotalMilliseconds >= 0)
            {
                // From StopTime onward, every tick moves every monitoring row to '0', including
                // rows the user did not check.
                lock (_lockObj)
                {
                    foreach (var info in SwerveTradeInfos)
                    {
                        if (info.Status == '1')
                        {
                            info.Status = '0';
                        }
                    }
                }
            }

            //已到开始时间 开始监控
            if ((DateTime.Now - StartTime).TotalMilliseconds >= 0)
            {
                // Only inside the window [StartTime, StopTime) are rows in '0' started, checked or
                // not. Credit rows without CreUser are logged and skipped on every tick. For
                // example, with 09:15 and 09:20, a 09:16 tick starts idle rows and a 09:20 tick
                // stops them.
                if ((DateTime.Now - StopTime).TotalMilliseconds < 0)    //未到结束时间
                {
                    lock (_lockObj)
                    {
                        foreach (var info in SwerveTradeInfos)
                        {
                            if (info.Status == '0')
                            {
                                //信用请求且没有登陆则不委托
                                if (IsCredit(info.EntrustMode) && CreUser == null)
                                {
                                    LogTool.LogInfo(string.Format("{0} [{1}] {2}为信用证券，请先登录信用账户!", info.InfoId, info.StockCode, info.StockName), null);
                                    continue;
                                }

                                // Each start gets the same reset as in StartCommand: PriceTwo back
                                // to PriceOne, CanIgnoreFlag cleared and today's date stamped.
                                info.PriceTwo = info.PriceOne;
                                info.CanIgnoreFlag = false;
                                info.InitDate = DateTime.Now.ToString("yyyyMMdd");
                        
                                info.Status = '1';
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// 行情推送
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="snapshot"></param>
        private void OnPublished(object sender, QuoteSnapshot snapshot)
        {
            if (IsCallAuctionSkip)
            {
                // When skipping is on, call-auction snapshots are logged and dropped before any
                // entry is looked at.
                if (QuoteHelper.IsCallAuction(snapshot))
                {
                    LogHelper.LogInfo($"集合竞价: {snapshot.ProdCode}", ALGORITHM);
                    return;
                }
            }


            List<SwerveTradeInfo> informations;
            lock (_lockObj)
            {
                // Copies the matching rows under the lock and works on the copy, so order sending
                // does not hold the lock. Rows are matched by StockCode alone, not by market code.
                informations = this.SwerveTradeInfos.Where(e => e.Status == '1' && e.StockCode == snapshot.ProdCode).ToList();
            }

            foreach (var inf in informations)
            {
                if (inf.EntrustBs == '1')
                {
                    // A firing row is sent and the list is saved at once. ProceedEntrust sets
                    // Status '2', so the row no longer matches later snapshots.
                    if (BuyCallback(snapshot, inf))
                    {
                        ProceedEntrust(inf, snapshot);
                        SaveSwerveTradeData();
                    }
                }
                else if (inf.EntrustBs == '2')
                {
                    if (SellCallback(snapshot, inf))
                    {
                        ProceedEntrust(inf, snapshot);
                        SaveSwerveTradeData();
                    }
                }
            }
        }

        /// <summary>
        /// 买入委托回调
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="inf"></param>
        private bool BuyCallback(QuoteSnapshot snapshot, SwerveTradeInfo inf)
        {
            // Trace with PriceOne 9.8 and CallbackRatio 2. A last price of 9.5 sets PriceTwo = 9.5
            // and PriceThree = round(9.5*1.02) = 9.69, and nothing fires. A later 9.7 is below
            // PriceOne and PriceTwo, above 9.69, so the order fires.
            var lastPrice = (double)snapshot.LastPrice;
            if (DoubleHelper.DoubleLessThan(lastPrice, inf.PriceOne))
            {
                if (DoubleHelper.DoubleLessThan(lastPrice, inf.PriceTwo))
                {
                    inf.PriceTwo = lastPrice;
                    inf.PriceThree = Math.Round(inf.PriceTwo * (100 + inf.CallbackRatio) / 100.0, 2);
                    inf.CanIgnoreFlag = true;
                    return false;
                }
                else
                {
                    // When PriceTwo*(1+CallbackRatio%) is not below PriceOne, no price in this
                    // branch can be above PriceThree while staying below PriceOne. Such an entry
                    // can then fire only through the ignore rule below.
                    inf.PriceThree = Math.Round(inf.PriceTwo * (100 + inf.CallbackRatio) / 100.0, 2);
                    inf.CanIgnoreFlag = true;
                    if (DoubleHelper.DoubleGreaterThan(lastPrice, inf.PriceThree))
                        return true;
                }
            }
            else
            {
                // At or above PriceOne, the order fires only under the ignore rule, once
                // CanIgnoreFlag has been set by an earlier dip below PriceOne and the price is
                // above PriceThree.
                if (IsAllIgnorePriceOne || inf.IsIgnorePriceOne)
                {
                    if (inf.CanIgnoreFlag && DoubleHelper.DoubleGreaterThan(lastPrice, inf.PriceThree))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 卖出委托回调
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="inf"></param>
        private bool SellCallback(QuoteSnapshot snapshot, SwerveTradeInfo inf)
        {
            // Mirror of BuyCallback. With PriceOne 10.2 and CallbackRatio 2, a last price of 10.5
            // sets PriceTwo = 10.5 and PriceThree = round(10.5*0.98) = 10.29. A later 10.25 is
            // above PriceOne, not above 10.5, and below 10.29, so the order fires.
            var lastPrice = (double)snapshot.LastPrice;
            if (DoubleHelper.DoubleGreaterThan(lastPrice, inf.PriceOne))
            {
                if (DoubleHelper.DoubleGreaterThan(lastPrice, inf.PriceTwo))
                {
                    inf.PriceTwo = lastPrice;
                    inf.PriceThree = Math.Round(inf.PriceTwo * (100 - inf.CallbackRatio) / 100.0, 2);
                    inf.CanIgnoreFlag = true;
                    return false;
                }
                else
                {
                    inf.PriceThree = Math.Round(inf.PriceTwo * (100 - inf.CallbackRatio) / 100.0, 2);
                    inf.CanIgnoreFlag = true;
                    if (DoubleHelper.DoubleLessThan(lastPrice, inf.PriceThree))
                        return true;
                }
            }
            else
            {
                // At or below PriceOne, the order fires only under the ignore rule, after an
                // earlier rise past PriceOne, and only when the price is below PriceThree.
                if (IsAllIgnorePriceOne || inf.IsIgnorePriceOne)
                {
                    if (inf.CanIgnoreFlag && DoubleHelper.DoubleLessThan(lastPrice, inf.PriceThree))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 普通账户委托返回
        /// </summary>
        /// <param name="message"></param>
        private void OnSecuEntrustUpdate(SecuEntrustUpdateMessage message)
        {          
            // Unwraps the normal-account reply and passes the entrust record on.
            HandleSecuEntrustReply(message.EntrustInfo);
        }

        /// <summary>
        /// 信用账户委托返回
        /// </summary>
        /// <param name="message"></param>
        private void OnMarginEntrustUpdate(MarginEntrustUpdateMessage message)
        {            
            // Unwraps the margin-account reply and passes the entrust record on.
            this.HandleMarginEntrustReply(message.EntrustInfo);
        }

        /// <summary>
        /// 普通账户委托返回
        /// </summary>
        /// <param name="response"></param>
        private void HandleSecuEntrustReply(EntrustQryResponse response)
        {
            // Replies whose request id was not sent by this tool find no entry and are ignored.
            SwerveTradeInfo entrustInfo;
            _entrustInfos.TryGetValue(response.RequestId, out entrustInfo);
            if (entrustInfo != null)
            {
                // The status display name comes from the "EntrustStatus" system dictionary, keyed
                // by the status value as a string. The message shows the entry's PriceThree as the
                // trigger price.
                var status =
                    Global.SystemConfig.GetItem("EntrustStatus")
                        [response.EntrustStatus.ToString()].Name.ToString();
                string msg = string.Format("股票：{0}[{1}]，\r\n委托方式：{2}，触发价格：{3}，委托价格：{4}，委托数量："
                    + "{5}，\r\n委托状态：{6}，成交数量：{7}，委托号末四位：{8}",
                    response.StockCode, response.StockName, entrustInfo.EntrustMode.EnumToDesc(), entrustInfo.PriceThree,
                    response.EntrustPrice, response.EntrustAmount, status, response.BusinessAmount, GetEntrustNoView(response.EntrustNo));

                PushMessageNotice(msg);
            }
        }

        /// <summary>
        /// 信用账户委托返回
        /// </summary>
        /// <param name="response"></param>
        private void HandleMarginEntrustReply(MarginEntrustQryResponse response)
        {
            SwerveTradeInfo entrustInfo;
            // Same matching and message as the normal-account handler, for margin replies.
            _entrustInfos.TryGetValue(response.RequestId, out entrustInfo);
            if (entrustInfo != null)
            {
                var status =
                    Global.SystemConfig.GetItem("EntrustStatus")
                        [response.EntrustStatus.ToString()].Name.ToString();
                string msg = string.Format("股票：{0}[{1}]，\r\n委托方式：{2}，触发价格：{3}，委托价格：{4}，委托数量："
                    + "{5}，\r\n委托状态：{6}，成交数量：{7}，委托号末四位：{8}",
                    response.StockCode, response.StockName, entrustInfo.EntrustMode.EnumToDesc(), entrustInfo.PriceThree,
                    response.EntrustPrice, response.EntrustAmount, status, response.BusinessAmount, GetEntrustNoView(response.EntrustNo));

                PushMessageNotice(msg);
            }
        }

        /// <summary>
        /// 委托错误消息
        /// </summary>
        /// <param name="errorNo">错误号</param>
        /// <param name="errorInfo">错误信息</param>
        /// <param name="subType"></param>
        /// <param name="requestId">请求号</param>
        private void UfxCallback_OnErrorResponse(int errorNo, string errorInfo, int subType, int requestId)
        {
            // Builds the message from the stored entry, because the callback itself carries only
            // numbers and text.
            SwerveTradeInfo entrustInfo;
            _entrustInfos.TryGetValue(requestId, out entrustInfo);
            if (entrustInfo != null)
            {
                string msg = string.Format("股票：{0}[{1}]，委托方式：{2}，委托错误号：{3}，错误信息：{4}",
                    entrustInfo.StockCode, entrustInfo.StockName, entrustInfo.EntrustMode.EnumToDesc(), errorNo, errorInfo);
                PushMessageNotice(msg);
            }
        }

        /// <summary>
        /// 按价格类型取行情价格
        /// </summary>
        /// <param name="snapshot">行情快照</param>
        /// <param name="priceProp">价格类型</param>
        /// <returns></returns>
        private decimal GetPriceByProp(QuoteSnapshot snapshot, string priceProp)
        {
            // Bid and ask names read fixed depth indexes 0 to 4 of the snapshot arrays. Any
            // unknown name falls back to the last price.
            switch (priceProp)
            {
                case "现价": return snapshot.LastPrice;
                case "昨收": return snapshot.PreClose;
                case "买一价": return snapshot.BidInfos[0].Price;
                case "买二价": return snapshot.BidInfos[1].Price;
                case "买三价": return snapshot.BidInfos[2].Price;
                case "买四价": return snapshot.BidInfos[3].Price;
                case "买五价": return snapshot.BidInfos[4].Price;
                case "卖一价": return snapshot.OfferInfos[0].Price;
                case "卖二价": return snapshot.OfferInfos[1].Price;
                case "卖三价": return snapshot.OfferInfos[2].Price;
                case "卖四价": return snapshot.OfferInfos[3].Price;
                case "卖五价": return snapshot.OfferInfos[4].Price;
                default: return snapshot.LastPrice;
            }
        }

        /// <summary>
        /// 清除证券代码带出信息
        /// </summary>
        private void ClearStockInfo()
        {
            // Clears the five user inputs that depend on the stock. The code, price sources and
            // mode list are left as they are.
            this.BasePrice = null;
            this.RiseFallRatio = null;
            this.CallbackRatio = null;
            this.PriceOffset = null;
            this.EntrustAmount = null;

        }

        /// <summary>
        /// 加载价格步长
        /// </summary>
        private void LoadPriceStep(string stockType, string exchangeType, NodeType nodeType)
        {
            this.EntrustPriceInterval = TradeHelper.GetPriceStep(stockType, exchangeType, nodeType);
        }

        private void LoadEntrustModes(string exchangeType)
        {
            // Stock Connect stocks get only plain buy and sell modes, start at HKBuy and have
            // splitting disabled. Other stocks get the normal or credit list and start at SecuBuy.
            if (exchangeType == "1" || exchangeType == "3")
            {
                this.EntrustModeList = new List<object> {
                    new { Name = "买入", Value = SwerveEntrustMode.HKBuy },
                    new { Name = "卖出", Value = SwerveEntrustMode.HKSell }
                };
                this.EntrustMode = SwerveEntrustMode.HKBuy;
                this.EnableSpit = false;
            }
            else
            {
                this.LoadEntrustModeList();
                this.EntrustMode = SwerveEntrustMode.SecuBuy;
                this.EnableSpit = true;
            }
        }

        private void LoadPriceProps(string exchangeType)
        {
            // Chooses the price-source list by exchange type and always selects its first item.
            if (exchangeType == "1" ||
                exchangeType == "3")
            {
                this.PriceProps = new ObservableCollection<string>(this._hkPriceProps);
                this.SelectedPriceProp = this.PriceProps[0];
            }
            else
            {
                this.PriceProps = new ObservableCollection<string>(this._PriceProps);
                this.SelectedPriceProp = this.PriceProps[0];
            }
        }

        /// <summary>
        /// 委托批量自动拆分信息
        /// </summary>
        /// <param name="_swerveTradeInfo"></param>
        /// <param name="snapshot"></param>
        private void BatchEntrust(SwerveTradeInfo _swerveTradeInfo, QuoteSnapshot snapshot)
        {
            // Order price is the chosen source price shifted by PriceOffset ticks. For example, a
            // source price of 9.70 with offset 3 and tick 0.01 gives 9.73 for a buy and 9.67 for a
            // sell.
            var entrustPrice = _swerveTradeInfo.EntrustBs == '1' ?
                (double)this.GetPriceByProp(snapshot, _swerveTradeInfo.PriceProp) + _swerveTradeInfo.PriceOffset * EntrustPriceInterval :
                (double)this.GetPriceByProp(snapshot, _swerveTradeInfo.PriceProp) - _swerveTradeInfo.PriceOffset * EntrustPriceInterval;
            var node = this.SecuUser.NodeType;
            // Non-Stock Connect rows reach this method, and any mode other than SecuBuy or
            // SecuSell takes the credit user's node type, which requires CreUser to be non-null.
            if (_swerveTradeInfo.EntrustMode != SwerveEntrustMode.SecuBuy
                && _swerveTradeInfo.EntrustMode != SwerveEntrustMode.SecuSell)
            {
                node = this.CreUser.NodeType;
            }
            // Even with NoSplit chosen, TradeHelper.IsAutoSplit can require splitting for this
            // amount, stock type and node.
            var autoSplit = TradeHelper.IsAutoSplit(_swerveTradeInfo.SplitType, SplitModeEnum.SecuSplit, this.StockType, _exchangeType, EntrustPropConst.Normal, _swerveTradeInfo.EntrustAmount.Value, node);

            // Single order: the row itself is registered under a fresh request id and moved to '2'
            // before the order is sent.
            if (_swerveTradeInfo.SplitType == SplitTypeEnum.NoSplit && autoSplit == false)
            {
                _swerveTradeInfo.EntrustPrice = entrustPrice;
                _swerveTradeInfo.RequestId = RequestId.New();
                _entrustInfos.TryAdd(_swerveTradeInfo.RequestId, _swerveTradeInfo);
                _swerveTradeInfo.Status = '2';

                this.SendEntrust(_swerveTradeInfo, _swerveTradeInfo.RequestId);
            }
            else
            {
                // Each split amount becomes a child entry with the parent's InfoId and its own
                // request id. Children live only in _entrustInfos and never join SwerveTradeInfos,
                // while the parent moves to '2'.
                var amountList = TradeHelper.GetSplitAmountList(_swerveTradeInfo.SplitType, SplitModeEnum.SecuSplit, this.StockType, _exchangeType, EntrustPropConst.Normal, _swerveTradeInfo.EntrustAmount.Value, false, node);
                for (int i = 0; i < amountList.Count; i++)
                {
                    var entrustInfo = new SwerveTradeInfo(_swerveTradeInfo.InfoId)
                    {
                        ExchangeType = _swerveTradeInfo.ExchangeType,
                        StockCode = _swerveTradeInfo.StockCode,
                        StockName = _swerveTradeInfo.StockName,
                        EntrustBs = _swerveTradeInfo.EntrustBs,
                        EntrustMode = _swerveTradeInfo.EntrustMode,
                        EntrustPrice = entrustPrice,
                        PriceThree = _swerveTradeInfo.PriceThree,
                        EntrustAmount = amountList[i],
                        RequestId = RequestId.New()
                    };

                    _entrustInfos.TryAdd(entrustInfo.RequestId, entrustInfo);
                    _swerveTradeInfo.Status = '2';

                    this.SendEntrust(entrustInfo, entrustInfo.RequestId);

                }
            }
        }

        /// <summary>
        /// 委托回调触发
        /// </summary>
        /// <param name="_swerveTradeInfo"></param>
        /// <param name="snapshot"></param>
        private void ProceedEntrust(SwerveTradeInfo _swerveTradeInfo, QuoteSnapshot snapshot)
        {
            if (_swerveTradeInfo.ExchangeType == "1" || _swerveTradeInfo.ExchangeType == "3")//1沪港通，3深港通
            {
                this.HKEntrust(_swerveTradeInfo, snapshot);
                return;//港股通不支持拆单
            }

            // All other exchange types go through BatchEntrust, which may split the order.
            this.BatchEntrust(_swerveTradeInfo, snapshot);
        }

        /// <summary>
        /// 委托请求（港股通）
        /// </summary>
        /// <param name="_swerveTradeInfo"></param>
        /// <param name="snapshot"></param>
        private void HKEntrust(SwerveTradeInfo _swerveTradeInfo, QuoteSnapshot snapshot)
        {
            // Same price rule as BatchEntrust. The row is registered and moved to '2' before the
            // request is sent.
            var entrustPrice = _swerveTradeInfo.EntrustBs == '1' ? (double)this.GetPriceByProp(snapshot, _swerveTradeInfo.PriceProp) + _swerveTradeInfo.PriceOffset * EntrustPriceInterval : (double)this.GetPriceByProp(snapshot, _swerveTradeInfo.PriceProp) - _swerveTradeInfo.PriceOffset * EntrustPriceInterval;
            _swerveTradeInfo.EntrustPrice = entrustPrice;
            _swerveTradeInfo.RequestId = RequestId.New();
            _entrustInfos.TryAdd(_swerveTradeInfo.RequestId, _swerveTradeInfo);
            _swerveTradeInfo.Status = '2';

            var request = new EntrustRequest(this.SecuUser)
            {
                ExchangeType = _swerveTradeInfo.ExchangeType,
                StockCode = _swerveTradeInfo.StockCode,
                EntrustPrice = entrustPrice,
                EntrustAmount = _swerveTradeInfo.EntrustAmount.Value,
                EntrustBs = _swerveTradeInfo.EntrustBs,
                EntrustProp = EntrustPropConst.Normal,
                MaxPriceLevels = 0,
                PtEntrustSrc = this.TradeMenuId,
            };
            // Stock Connect orders always go through the normal account's HKEntrustAsync, whatever
            // the row's mode.
            this.SecuUser.Api.HKEntrustAsync(request, _swerveTradeInfo.RequestId);
        }

        /// <summary>
        /// 添加提示信息
        /// </summary>
        /// <param name="message"></param>
        private void PushMessageNotice(string message)
        {
            // Time-stamps the text. Callers include reply and error callbacks and the login flows,
            // so the add is marshalled to the UI thread that owns the bound collection.
            var swerveTradeMessage = new SwerveTradeMessage()
            {
                InitTime = DateTime.Now.ToString("yyyyMMdd HH:mm:ss"),
                Message = message
            };
            Execute.OnUIThread(() => { this.SwerveTradeMessages.Add(swerveTradeMessage); });
        }

        /// <summary>
        /// 自动信用登录
        /// </summary>
        /// <returns></returns>
        private async Task AutoCreditLogin()
        {
            // The login button stays disabled for the whole routine. An existing CreUser only sets
            // the flags and adds the credit plugins.
            this.IsCreditLoginEnable = false;
            if (this.CreUser != null)
            {
                this.IsCreditLogin = true;
                this.AddCreditPlugins();
            }
            else
            {
                if (!MultiAccountService.Instance.IsMulAccountAutoLogined)
                {
                    PushMessageNotice("正在等待所有账户登录");
                    // Polls once a second until multi-account auto login is done; there is no
                    // limit on how long it waits.
                    while (true)
                    {
                        await Task.Delay(1000);
                        if (MultiAccountService.Instance.IsMulAccountAutoLogined)
                            break;
                    }
                }

                if (this.TryGetTradeAuth(out var user, out var password, out var fundTerminalMode))
                {
                    // CreUser is checked again because a login may have completed during the wait.
                    if (this.CreUser == null)
                    {
                        var reply = await LoginHelper.CreditLogin(user, password, false, true, fundTerminalMode);
                        if (reply.HasError)
                            PushMessageNotice($"信用登录失败，请重试: {reply.ErrorInfo}");
                    }
                }
                else
                {
                    PushMessageNotice("无法获取账号信息，请退出后重新登录!");
                }
            }
            this.IsCreditLoginEnable = true;
        }

        /// <summary>
        /// 获取信用账户信息
        /// </summary>
        /// <param name="user"></param>
        /// <param name="password"></param>
        /// <param name="fundTerminalMode"></param>
        /// <returns></returns>
        private bool TryGetTradeAuth(out string user, out string password, out int fundTerminalMode)
        {
            // The out values are set to empty or zero first, so every false return leaves them in
            // that state.
            user = string.Empty;
            password = string.Empty;
            fundTerminalMode = 0;

            // Looks up the stored credit relogin record for this normal fund account. A missing
            // record, account or encrypted password returns false.
            var userConfig = Global.UserConfig.GetItem(string.Format(DictionaryKeys.AUTO_RELOGIN_CREDIT_KEY, DictionaryKeys.AUTO_RELOGIN_CREDIT_COLUMN, this.SecuUser.FundAccount));

            if (userConfig == null)
            {
                return false;
            }

            user = userConfig.GetAttribute(DictionaryKeys.AUTO_RELOGIN_CREDIT_ACCOUNT);
            if (string.IsNullOrEmpty(user))
            {
                return false;
            }

            var pwdEncrypt = userConfig.GetAttribute(DictionaryKeys.AUTO_RELOGIN_CREDIT_PWD);
            if (string.IsNullOrEmpty(pwdEncrypt))
            {
                return false;
            }
            // 云端统一模式下，资金属性表示资金终端模式
            if (UfxCallback.IsCloudUnityMode)
            {
                var item = Global.UserConfig.GetItem(Constant.DEFAULT_CRDT_CLOUDNODE);
                if (!string.IsNullOrEmpty(item?.Value))
                {
                    int.TryParse(item.Value, out fundTerminalMode);
                }
            }

            // Decrypts the stored password with LicenseHelper before returning true.
            password = Bribebex.License.LicenseHelper.Decrypt(pwdEncrypt);

            return true;
        }

        /// <summary>
        /// 信用可用帐号
        /// </summary>
        /// <returns></returns>
        private void LoadEntrustModeList()
        {
            // Users with credit right get the two normal modes plus four credit modes; others get
            // only the two normal modes.
            var hasCredit = Global.HasCreditRight;
            if (hasCredit)
            {
                this.EntrustModeList = new List<object> {
                    new { Name = "证券买入", Value = SwerveEntrustMode.SecuBuy },
                    new { Name = "证券卖出", Value = SwerveEntrustMode.SecuSell },
                    new { Name = "担保品买入", Value = SwerveEntrustMode.CollBuy },
                    new { Name = "担保品卖出", Value = SwerveEntrustMode.CollSell },
                    new { Name = "融资买入", Value = SwerveEntrustMode.FinanceBuy },
                    new { Name = "融券卖出", Value = SwerveEntrustMode.SecuritySell }
                };
            }
            else
            {
                this.EntrustModeList = new List<object> {
                    new { Name = "证券买入", Value = SwerveEntrustMode.SecuBuy },
                    new { Name = "证券卖出", Value = SwerveEntrustMode.SecuSell }
                };
            }
        }

        /// <summary>
        /// 查询证券信息
        /// </summary>
        /// <param name="stockCode">证券代码</param>
        /// <param name="exchangeType">市场代码</param>
        /// <returns></returns>
        private async Task<Reply<InputConfirmResponse>> QueryStockInfo(string stockCode, string exchangeType)
        {
            // Same stock-info request that StockCodeSelectedCommand builds inline, for a given
            // code and exchange type.
            var inputConfirmRequest = new InputConfirmRequest(this.SecuUser)
            {
                ExchangeType = exchangeType,
                StockCode = stockCode,
                EntrustProp = EntrustPropConst.Normal,
                PtEntrustSrc = this.TradeMenuId,
            };

            var inputConfirmRes =
                await CompanyService.Instance.GetCompany(this.SecuUser).GetStockInfo(inputConfirmRequest);

            return inputConfirmRes;
        }

        private async Task<Reply<EnableBuyQryResponse>> QueryEnableBuy()
        {
            // Needs SelectedStock to be non-null. The buy price is BasePrice, or 0 when it is
            // empty.
            var request = new EnableBuyQryRequest(this.SecuUser)
            {
                StockCode = this.SelectedStock.ProdCode,
                ExchangeType = this._exchangeType,
                EntrustPrice = this.BasePrice ?? 0,
                EntrustProp = EntrustPropConst.Normal,
                EntrustBs = '1',
                PtEntrustSrc = this.TradeMenuId
            };
            return await this.SecuUser.Api.QueryEnableBuy(request);
        }

        /// <summary>
        /// 查询担保品最大可买/可卖
        /// </summary>
        /// <param name="entrustType">委托类型</param>
        /// <returns>担保品最大可买/可卖</returns>
        protected async Task<Reply<EnableBuyQryResponse>> QueryMaxEntrustAmount(char entrustType)
        {
            // Needs CreUser and SelectedStock to be non-null. It uses the current _entrustBs and
            // the caller's entrustType.
            var request = new SecuMaxBuyQryRequest(this.CreUser)
            {
                ExchangeType = this._exchangeType,
                StockCode = this.SelectedStock.ProdCode,
                EntrustPrice = this.BasePrice ?? 0,
                EntrustBs = this._entrustBs,
                EntrustProp = EntrustPropConst.Normal,
                EntrustType = entrustType,
                AssetProp = this.CreUser.AssetProp,
                CashGroupProp = '1', //现金组属性
                PtEntrustSrc = this.TradeMenuId
            };

            return await this.CreUser.Api.QuerySecuMaxBuy(request);
        }

        /// <summary>
        /// 委托请求
        /// </summary>
        /// <param name="info">委托信息</param>
        /// <param name="requestId">请求号</param>
        private int SendEntrust(SwerveTradeInfo info, int requestId)
        {
            // SecuBuy and SecuSell go through the normal account. Every other mode reaching here
            // goes through the credit account.
            if (info.EntrustMode == SwerveEntrustMode.SecuBuy || info.EntrustMode == SwerveEntrustMode.SecuSell)//普通证券委托
            {
                var request = new EntrustRequest(this.SecuUser)
                {
                    OpEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, this.SecuUser),
                    ExchangeType = info.ExchangeType,
                    StockCode = info.StockCode,
                    StockName = info.StockName,
                    EntrustAmount = info.EntrustAmount.Value,
                    EntrustPrice = info.EntrustPrice,
                    EntrustBs = info.EntrustBs,
                    EntrustProp = EntrustPropConst.Normal,
                    PtEntrustSrc = this.TradeMenuId,
                    OpStation = this.GetOpStation(this.SecuUser)
                };
                return this.SecuUser.Api.EntrustAsync(request, requestId);
            }

            //信用账户委托
            char entrustType;
            // The margin entrust type is chosen by mode: one value for collateral buy and sell,
            // one for finance buy, and a third for every other mode.
            if (info.EntrustMode == SwerveEntrustMode.CollBuy || info.EntrustMode == SwerveEntrustMode.CollSell)
            {
                entrustType = '9';
            }
            else if (info.EntrustMode == SwerveEntrustMode.FinanceBuy)
            {
                entrustType = '6';
            }
            else
            {
                entrustType = '7';
            }
            var marginRequest = new MarginEntrustRequest(this.CreUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, this.CreUser),
                ExchangeType = info.ExchangeType,
                StockCode = info.StockCode,
                EntrustAmount = info.EntrustAmount.Value,
                EntrustPrice = (double)info.EntrustPrice,
                EntrustBs = info.EntrustBs,
                EntrustProp = EntrustPropConst.Normal,
                EntrustType = entrustType,
                AssetProp = this.CreUser.AssetProp,
                PtEntrustSrc = this.TradeMenuId,
                OpStation = this.GetOpStation(this.CreUser)
            };

            return this.CreUser.Api.MarginEntrustAsync(marginRequest, requestId);
        }

        /// <summary>
        /// 加载信用账户查询插件
        /// </summary>
        private void AddCreditPlugins()
        {
            // The margin plugins are resolved as IPlugin and cast to IQueryPlugin, titled like the
            // normal ones, and appended after them.
            var quickOrderView = (IQueryPlugin)Bribebex.WPF.Core.IoC.Get<IPlugin>("QueryMarginEntrustViewModel");
            quickOrderView.Title = "快速委托";
            this.Plugins.Add(quickOrderView);
            var quickDealView = (IQueryPlugin)Bribebex.WPF.Core.IoC.Get<IPlugin>("QueryMarginDealViewModel");
            quickDealView.Title = "快速成交";
            this.Plugins.Add(quickDealView);
        }
        #endregion

        #region 预警管理
        /// <summary>
        /// 加载智能交易
        /// </summary>
        public void LoadSwerveTradeData()
        {
            // Loads the list saved under this fund account and subscribes every stock's quotes.
            // Rows saved as monitoring go back to '0', so nothing resumes monitoring by itself,
            // while rows in '2' keep that state.
            var info = DataHelper.LoadUserToolJsonData<ObservableCollection<SwerveTradeInfo>>($"{this.SecuUser.FundAccount}");
            if (info != null)
            {

                this.SwerveTradeInfos = info;
                lock (_lockObj)
                {
                    foreach (var swerveTradeInfo in this.SwerveTradeInfos)
                    {
                        QuoteHelper.SubscribeSnapshot(swerveTradeInfo.StockCode, swerveTradeInfo.MarketCode, this);
                        if (swerveTradeInfo.Status == '1')
                        {
                            swerveTradeInfo.Status = '0';
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 保存智能交易
        /// </summary>
        public void SaveSwerveTradeData()
        {
            // Saving under the lock keeps the list from changing while it is serialised, since
            // this is called from quote callbacks as well as SaveData.
            var key = $"{this.SecuUser.FundAccount}";
            lock (_lockObj)
            {

                DataHelper.SaveUserToolJsonData(key, this.SwerveTradeInfos);

            }
        }
        #endregion

        public void OnExportTemp()
        {
            // Builds the import template's column headers. The price-source header lists the
            // source choices with codes, and the last column matches IsIgnorePriceOne.
            var dt = new DataTable();
            dt.Columns.Add("0(1,2)", typeof(string));
            dt.Columns.Add("证券代码", typeof(string));
            dt.Columns.Add("股东账号", typeof(string));
            dt.Columns.Add("交易密码", typeof(string));
            dt.Columns.Add("定位基准价", typeof(double));
            dt.Columns.Add("定位下落比例（%）", typeof(double));
            dt.Columns.Add("回调比例（%）", typeof(double));
            dt.Columns.Add("发送价位下漂数", typeof(int));
            dt.Columns.Add("发送委托数量", typeof(int));
            dt.Columns.Add("价格基准(现价(0)，昨收(1)，买一(2)，买二(3)，买三(4), 买四(5) 买五(6)，卖一(7)，卖二(8)，卖三(9)，卖四(24)，卖五(25)) ", typeof(string));
            dt.Columns.Add("仅当价格第一次触发忽略检查", typeof(bool));

            // The two sample rows differ only in the last column, showing the ignore option off
            // and on.
            dt.Rows.Add("1", "000001", "", "123465", 10.0, 2.0, 2.0, 3, 100, "现价", false);
            dt.Rows.Add("1", "000001", "", "123465", 10.0, 2.0, 2.0, 3, 100, "现价", true);

            Exception ex;
            // Exports with two extra flags passed to FileHelper.ExportCSVFile, which differ from
            // the message export's defaults.
            if (FileHelper.ExportCSVFile(dt, "批量导入模版.csv", out ex, false, true))
            {
                Notification.Success("导出成功");
            }
            else if (ex != null)
            {
                Notification.Error($"导出错误{ex.Message}");
            }
        }
    }
}
