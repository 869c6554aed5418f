/*
 * Backs the dialog that adds or edits a market warning for one security. Each metric has an on/off
 * switch, a threshold and a triggered flag: last price (above and below), average price, change
 * percent, total amount, total balance and turnover ratio. The constructor picks add or edit mode,
 * and OnOpened then calls SetInfo, which either zeroes every field or copies the stored
 * MarketWarnInfo and refreshes live quote values through OnQuoteCodeSelected and SetDigits. While
 * the user edits, changing a threshold clears its triggered flag through
 * MenualModifyGotoResetAllTerigger, except while SetInfo runs, which the isSettingWarnInfo flag
 * marks. OnSave copies the settings into a new MarketWarnInfo and sets DialogResult to true before
 * closing, and OnCancel sets it to false, so the opener reads both once the dialog has closed.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Input;
using TORREBEX.WPF.Controls;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;

namespace Bribebex.PBOXFAST.MarketDetail.ViewModels
{
    /// <summary>
    /// Exported as IPlugin under a string contract name; the NonShared creation policy gives every
    /// import its own instance, so separate dialogs do not share field values.
    /// </summary>
    [Export("MarketWarnSettingViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MarketWarnSettingViewModel : Plugin
    {
        /// <summary>
        /// In edit mode this holds the warning passed to the constructor; after a successful OnSave
        /// it holds the newly built result; in add mode it stays null until save.
        /// </summary>
        private MarketWarnInfo marketWarnSettingInfo;
        /// <summary>
        /// true-保存，false-取消
        /// </summary>
        private bool? dialogResult;
        /// <summary>
        /// Read by the opener after TryClose: true only after OnSave finishes, false after
        /// OnCancel, and null if neither of them ran.
        /// </summary>
        public bool? DialogResult
        {
            get { return dialogResult; }
            set { dialogResult = value; }
        }

        #region 请求参数
        /// <summary>
        /// Input for SetInfo in edit mode and output after saving; OnSave replaces the object
        /// rather than updating the one passed in.
        /// </summary>
        public MarketWarnInfo MarketWarnSettingInfo
        {
            get { return marketWarnSettingInfo; }
            set { marketWarnSettingInfo = value; }
        }
        #endregion

        #region ----- 公共属性 -----
        /// <summary>
        ///true-增加，false-修改
        /// </summary>
        public bool IsAddWarn
        {
            // Fixed by the constructor; it selects the branch in SetInfo, gates the code-change
            // reset in OnStockCodeChanged, and turns on the code and duplicate checks in OnSave.
            get { return GetValue(() => IsAddWarn); }
            set { SetValue(() => IsAddWarn, value); }
        }

        /// <summary>
        /// 品种代码
        /// </summary>
        public QuoteCode QuoteCode
        {
            get { return GetValue(() => QuoteCode); }
            set { SetValue(() => QuoteCode, value); }
        }
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// 交易所
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }
        
        #endregion

        #region ----- 竞价行情预警值产品属性 -----

        #region ----- 最新价预警值产品属性 -----
        /// <summary>
        /// 最新价预警值开关
        /// </summary>
        public bool IsEnableLastPriceWarnValue
        {
            get { return GetValue(() => IsEnableLastPriceWarnValue); }
            set { SetValue(() => IsEnableLastPriceWarnValue, value); }
        }

        /// <summary>
        /// 最新价预警值
        /// </summary>
        public decimal LastPriceWarnValue
        {
            get { return GetValue(() => LastPriceWarnValue); }
            // The third argument hands SetValue a change callback that clears this metric's
            // triggered flag, so a threshold the user changes starts untriggered; the other
            // threshold setters follow the same pattern with their own keys.
            set { SetValue(() => LastPriceWarnValue, value, OnLastPriceWarnValueChanged); }
        }
        /// <summary>
        /// 是否已经触发最新预警值
        /// </summary> 
        public bool IsLastPriceWarnValueTriggered
        {
            // Besides loading it from the stored warning in SetInfo, this view model only ever
            // sets this flag to false: through the reset button, by editing the threshold, or in
            // the add-mode reset.
            get { return GetValue(() => IsLastPriceWarnValueTriggered); }
            set { SetValue(() => IsLastPriceWarnValueTriggered, value); }
        }

        /// <summary>
        /// 最新价小于预警值开关
        /// </summary>
        public bool IsEnableLastPriceLessWarnValue
        {
            get { return GetValue(() => IsEnableLastPriceLessWarnValue); }
            set { SetValue(() => IsEnableLastPriceLessWarnValue, value); }
        }
        /// <summary>
        /// 最新价小于预警值
        /// </summary>
        public decimal LastPriceLessWarnValue
        {
            get { return GetValue(() => LastPriceLessWarnValue); }
            set { SetValue(() => LastPriceLessWarnValue, value, OnLastPriceLessWarnValueChanged); }
        }
        /// <summary>
        /// 最新价小于预警值是否已经触发
        /// </summary>
        public bool IsLastPriceLessWarnValueTriggered
        {
            get { return GetValue(() => IsLastPriceLessWarnValueTriggered); }
            set { SetValue(() => IsLastPriceLessWarnValueTriggered, value); }
        }
        /// <summary>
        /// 最新价
        /// </summary>
        public decimal LastPrice
        {
            get { return GetValue(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        }
        /// <summary>
        /// 昨收价
        /// </summary>
        public decimal PreClose
        {
            get { return GetValue(() => PreClose); }
            set { SetValue(() => PreClose, value); }
        }
        #endregion

        #region ----- 均价预警值产品属性 -----

        /// <summary>
        /// 均价预警值开关
        /// </summary>
        public bool IsEnableWAvgPriceWarnValue
        {
            get { return GetValue(() => IsEnableWAvgPriceWarnValue); }
            set { SetValue(() => IsEnableWAvgPriceWarnValue, value); }
        }

        /// <summary>
        /// 均价预警值
        /// </summary>
        public decimal WAvgPriceWarnValue
        {
            get { return GetValue(() => WAvgPriceWarnValue); }
            set { SetValue(() => WAvgPriceWarnValue, value, OnWAvgPriceWarnValueChanged); }
        }

        /// <summary>
        /// 均价
        /// </summary>
        public decimal WAvgPrice
        {
            get { return GetValue(() => WAvgPrice); }
            set { SetValue(() => WAvgPrice, value); }
        }

        /// <summary>
        /// 均价预警值是否已经触发
        /// </summary>
        public bool IsWAvgPriceWarnValueTriggered
        {
            get { return GetValue(() => IsWAvgPriceWarnValueTriggered); }
            set { SetValue(() => IsWAvgPriceWarnValueTriggered, value); }
        }
        #endregion

        #region ----- 涨跌幅预警值产品属性 -----

        /// <summary>
        /// 涨跌幅预警值开关
        /// </summary>
        public bool IsEnableChangePctWarnValue
        {
            get { return GetValue(() => IsEnableChangePctWarnValue); }
            set { SetValue(() => IsEnableChangePctWarnValue, value); }
        }

        /// <summary>
        /// 涨跌幅预警值
        /// </summary>
        public decimal ChangePctWarnValue
        {
            get { return GetValue(() => ChangePctWarnValue); }
            set { SetValue(() => ChangePctWarnValue, value, OnChangePctWarnValueChanged); }
        }

        /// <summary>
        /// 涨跌幅
        /// </summary>
        public decimal ChangePct
        {
            get { return GetValue(() => ChangePct); }
            set { SetValue(() => ChangePct, value); }
        }
        /// <summary>
        /// 涨跌幅预警值是否已经触发
        /// </summary>
        public bool IsChangePctWarnValueTriggered
        {
            get { return GetValue(() => IsChangePctWarnValueTriggered); }
            set { SetValue(() => IsChangePctWarnValueTriggered, value); }
        }
        #endregion

        #region ----- 总金额预警值产品属性 -----

        /// <summary>
        /// 总金额预警值开关
        /// </summary>
        public bool IsEnableTotalAmountWarnValue
        {
            get { return GetValue(() => IsEnableTotalAmountWarnValue); }
            set { SetValue(() => IsEnableTotalAmountWarnValue, value); }
        }

        /// <summary>
        /// 总金额预警值
        /// </summary>
        public decimal TotalAmountWarnValue
        {
            get { return GetValue(() => TotalAmountWarnValue); }
            set { SetValue(() => TotalAmountWarnValue, value, OnTotalAmountWarnValueChanged); }
        }

        /// <summary>
        /// 总金额预警值是否已经触发
        /// </summary>
        public bool IsTotalAmountWarnValueTriggered
        {
            get { return GetValue(() => IsTotalAmountWarnValueTriggered); }
            set { SetValue(() => IsTotalAmountWarnValueTriggered, value); }
        }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalAmount
        {
            get { return GetValue(() => TotalAmount); }
            set { SetValue(() => TotalAmount, value); }
        }
        #endregion

        #region ----- 总股本预警值产品属性 -----

        /// <summary>
        /// 总股本预警值开关
        /// </summary>
        public bool IsEnableTotalBalanceWarnValue
        {
            get { return GetValue(() => IsEnableTotalBalanceWarnValue); }
            set { SetValue(() => IsEnableTotalBalanceWarnValue, value); }
        }

        /// <summary>
        /// 总股本预警值
        /// </summary>
        public decimal TotalBalanceWarnValue
        {
            get { return GetValue(() => TotalBalanceWarnValue); }
            set { SetValue(() => TotalBalanceWarnValue, value, OnTotalBalanceWarnValueChanged); }
        }

        /// <summary>
        /// 总股本预警值是否已经触发
        /// </summary>
        public bool IsTotalBalanceWarnValueTriggered
        {
            get { return GetValue(() => IsTotalBalanceWarnValueTriggered); }
            set { SetValue(() => IsTotalBalanceWarnValueTriggered, value); }
        }
        /// <summary>
        /// 总股本
        /// </summary>
        public decimal TotalBalance
        {
            // Filled by OnQuoteCodeSelected with the snapshot's TotalBalance divided by 10000, so
            // a snapshot value of 25,000,000 is held here as 2500.
            get { return GetValue(() => TotalBalance); }
            set { SetValue(() => TotalBalance, value); }
        }
        #endregion

        #region ----- 换手率预警值产品属性 -----

        /// <summary>
        /// 换手率预警值开关
        /// </summary>
        public bool IsEnableTurnoverRatioWarnValue
        {
            get { return GetValue(() => IsEnableTurnoverRatioWarnValue); }
            set { SetValue(() => IsEnableTurnoverRatioWarnValue, value); }
        }

        /// <summary>
        /// 换手率预警值
        /// </summary>
        public decimal TurnoverRatioWarnValue
        {
            get { return GetValue(() => TurnoverRatioWarnValue); }
            set { SetValue(() => TurnoverRatioWarnValue, value, OnTurnoverRatioWarnValueChanged); }
        }

        /// <summary>
        /// 换手率预警值是否已经触发
        /// </summary>
        public bool IsTurnoverRatioWarnValueTriggered
        {
            get { return GetValue(() => IsTurnoverRatioWarnValueTriggered); }
            set { SetValue(() => IsTurnoverRatioWarnValueTriggered, value); }
        }
        /// <summary>
        /// 换手率
        /// </summary>
        public decimal TurnoverRatio
        {
            get { return GetValue(() => TurnoverRatio); }
            set { SetValue(() => TurnoverRatio, value); }
        }
        #endregion
        #endregion
        /// <summary>
        /// 委托价格间隔
        /// </summary>
        public double EntrustPriceInterval
        {
            // Derived in SetDigits as 1 divided by 10 to the power PricePrecision; it is reset to
            // 0.01 before a security is chosen.
            get { return GetValue(() => EntrustPriceInterval); }
            set { SetValue(() => EntrustPriceInterval, value); }
        }
        /// <summary>
        /// 价格精度
        /// </summary>
        public int PricePrecision
        {
            // Taken from the snapshot's market info, or 2 when that is missing; reset to 0 in
            // OnOpened and when the typed code changes.
            get { return GetValue(() => PricePrecision); }
            set { SetValue(() => PricePrecision, value); }
        }

        public MarketWarnSettingViewModel(bool isAddWarn, MarketWarnInfo marketWarnInfo = null)
        {
            // IsAddWarn must be set here, before OnOpened, because SetInfo branches on it.
            IsAddWarn = isAddWarn;
            // In add mode any passed-in info is dropped so the form starts empty; in edit mode the
            // info must be non-null, because SetInfo reads its members directly.
            if (!IsAddWarn)
            {
                this.MarketWarnSettingInfo = marketWarnInfo;
            }
        }

        public override void OnOpened()
        {
            // Defaults come first; in edit mode SetInfo reaches SetDigits through
            // OnQuoteCodeSelected and overwrites both with the security's own values.
            PricePrecision = 0;
            EntrustPriceInterval = 0.01;
            SetInfo(IsAddWarn); 
        }

        /// <summary>
        /// Returns true when the shortcut was consumed. Left and Right arrows move focus between
        /// inputs; any other key goes to the base handler first, and only if it declines and the
        /// key value is Space does ProcessShortcut toggle a checkbox.
        /// </summary>
        protected override async System.Threading.Tasks.Task<bool> HandleShortcut(IShortcut shortcut)
        {
            if (shortcut.Key == Key.Right.ToString())
            {
                MoveFocusHelper.MoveNextFocus(shortcut.Source);
                return true;
            }
            else if (shortcut.Key == Key.Left.ToString())
            {
                MoveFocusHelper.MovePrevFocus(shortcut.Source);
                return true;
            }
            else
            {
                var result = await base.HandleShortcut(shortcut);
                // The arrow tests read shortcut.Key while this test reads shortcut.Value; the
                // Space fallback reports the shortcut as handled even when the source matches none
                // of the known checkboxes.
                if (!result && shortcut.Value == Key.Space.ToString())
                {
                    ProcessShortcut(shortcut);
                    return true;
                }
                return result;
            }
        }

        /// <summary>
        /// Each command getter builds a new DelegateCommand on every read instead of caching one.
        /// </summary>
        public ICommand QuoteCodeSelectedCommand
        {
            get { return new DelegateCommand(OnQuoteCodeSelected); }
        }
        /// <summary>
        /// 通过代码手动输入的的改变事件
        /// </summary>
        public ICommand StockCodeChangedCommand
        {
            get { return new DelegateCommand(OnStockCodeChanged); }
        }
        /// <summary>
        /// 预警触发后点击按钮后设置各预警值触发按钮为false
        /// </summary>
        public ICommand TriggeredCommand
        {
            // The string parameter is the button name that selects which triggered flag to clear;
            // OnTriggeredCommand lists the accepted names.
            get { return new DelegateCommand<string>(OnTriggeredCommand); }
        }
        public DelegateCommand CancelCommand
        {
            get { return new DelegateCommand(OnCancel); }
        }

        public DelegateCommand SaveCommand
        {
            get { return new DelegateCommand(OnSave); }
        }

        /// <summary>
        /// 选择证券后替换界面显示的证券
        /// </summary>
        private void OnQuoteCodeSelected()
        {
            // QuoteCode must already be set, since both codes are read from it without a null
            // check.
            var snapshot = QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode);

            // With no snapshot the error is shown and every displayed value, including name and
            // exchange, keeps whatever it held before.
            if (snapshot == null)
            {
                MessageBox.Error("该证券还未上市，请订阅后再试!", "新增竞价行情预警");
                return;
            }

            StockName = snapshot.Name;
            ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCode.MarketCode);
            // SetDigits runs before the prices are assigned and looks the snapshot up a second
            // time to read the market's precision.
            SetDigits();
            LastPrice = snapshot.LastPrice;
            PreClose = snapshot.PreClose;
            WAvgPrice = snapshot.WAvgPrice;
            ChangePct = snapshot.ChangePct;
            TotalAmount = snapshot.TotalAmount;
            // Scaled for display: a snapshot TotalBalance of 25,000,000 becomes 2500 here.
            TotalBalance = snapshot.TotalBalance / 10000;
            TurnoverRatio = snapshot.TurnoverRatio;
        }
        /// <summary>
        /// 输入代码时查询证券名称数据
        /// </summary>
        private void OnStockCodeChanged()
        {
            // Only add mode reacts to typed codes; in edit mode the fields loaded by SetInfo are
            // never cleared here.
            if (!IsAddWarn) return;
            // When the typed code differs from the selected QuoteCode, or none is selected yet,
            // all switches, thresholds and live values return to their defaults, so the previous
            // security's numbers are not carried over to the new code. Writing each threshold to 0
            // also goes through its change callback, which may clear the matching triggered flag.
            // StockName and ExchangeType are not touched here.
            if (!IsSameStockCodedStockCode(StockCode))
            {
                PricePrecision = 0;
                EntrustPriceInterval = 0.01;
                IsEnableLastPriceWarnValue = false;
                LastPriceWarnValue = 0;
                IsEnableLastPriceLessWarnValue = false;
                LastPriceLessWarnValue = 0;
                LastPrice = 0;
                PreClose = 0;
                IsEnableWAvgPriceWarnValue = false;
                WAvgPriceWarnValue = 0;
                WAvgPrice = 0;
                IsEnableChangePctWarnValue = false;
                ChangePctWarnValue = 0;
                ChangePct = 0;
                IsEnableTotalAmountWarnValue = false;
                TotalAmountWarnValue = 0;
                TotalAmount = 0;
                IsEnableTotalBalanceWarnValue = false;
                TotalBalanceWarnValue = 0;
                TotalBalance = 0;
                IsEnableTurnoverRatioWarnValue = false;
                TurnoverRatioWarnValue = 0;
                TurnoverRatio = 0;
            }
        }
        /// <summary>
        /// 重置各预警值触发按钮
        /// </summary>
        /// <param name="sourceStr"></param>
        private void OnTriggeredCommand(string sourceStr)
        {
            // Names come from the view as button names; a name matching no case changes nothing.
            // Unlike MenualModifyGotoResetAllTerigger, this clears the flag unconditionally, even
            // while SetInfo is running.
            switch (sourceStr)
            {
                case "BtnLastPriceTriggered"://最新价预警触发按钮
                    IsLastPriceWarnValueTriggered = false;
                    break;
                case "BtnLastPriceLessTriggered"://最新价小于预警触发按钮
                    IsLastPriceLessWarnValueTriggered = false;
                    break;
                case "BtnWAvgPriceTriggered"://均价预警触发按钮
                    IsWAvgPriceWarnValueTriggered = false;
                    break;
                case "BtnChangePctTriggered"://涨跌幅预警触发按钮
                    IsChangePctWarnValueTriggered = false;
                    break;
                case "BtnTotalAmountTriggered"://总金额预警触发按钮
                    IsTotalAmountWarnValueTriggered = false;
                    break;
                case "BtnTotalBalanceTriggered"://总成交量预警触发按钮
                    IsTotalBalanceWarnValueTriggered = false;
                    break;
                case "BtnTurnoverRatioTriggered"://换手率预警触发按钮
                    IsTurnoverRatioWarnValueTriggered = false;
                    break;
            }
        }
        /// <summary>
        /// 取消
        /// </summary>
        public void OnCancel()
        {
            // DialogResult is written before TryClose so the value is in place when the opener
            // reads it after the dialog closes.
            DialogResult = false;
            TryClose();
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void OnSave()
        {
            // A new warning needs both a resolved QuoteCode and a typed StockCode; edit mode skips
            // this check and takes the code loaded from the stored warning.
            if (IsAddWarn)
            {
                if (this.QuoteCode == null || string.IsNullOrEmpty(this.StockCode))
                {
                    MessageBox.Error("请输入证券代码!", "新增竞价行情预警");
                    return;
                }
            }
            // Dictionary key built from code, underscore and exchange type; for example StockCode
            // 600000 with ExchangeType X gives 600000_X.
            string tempcode = string.Format("{0}_{1}", StockCode, ExchangeType);
            if (IsAddWarn)
            {
                // Only the add path looks for an existing entry. Any answer other than Yes returns
                // with the dialog still open and nothing changed.
                if (SecuUser.TradeData.MarketWarnDictionary.ContainsKey(tempcode))
                {
                    if (MessageBox.Confirm("该证券预警信息已存在，是否覆盖?", "行情预警") != MessageBoxResult.Yes)
                        return;
                }
            }

            // A new object replaces the one passed to the constructor, so the caller must read
            // MarketWarnSettingInfo after the dialog closes rather than expect its own reference
            // to be updated. Only identity fields and warning settings are copied; live quote
            // values such as LastPrice stay in the view model.
            MarketWarnSettingInfo = new MarketWarnInfo();
            MarketWarnSettingInfo.QuoteCode = QuoteCode;
            MarketWarnSettingInfo.StockName = StockName;
            MarketWarnSettingInfo.ExchangeType = ExchangeType;
            MarketWarnSettingInfo.StockCode = StockCode;

            #region 预警初始化
            MarketWarnSettingInfo.IsEnableLastPriceWarnValue = IsEnableLastPriceWarnValue;
            // Triggered flags are saved as currently shown, so a flag cleared by editing its
            // threshold or by its reset button is stored cleared.
            MarketWarnSettingInfo.IsLastPriceWarnValueTriggered = IsLastPriceWarnValueTriggered;
            MarketWarnSettingInfo.LastPriceWarnValue = LastPriceWarnValue;
            MarketWarnSettingInfo.IsEnableLastPriceLessWarnValue = IsEnableLastPriceLessWarnValue;
            MarketWarnSettingInfo.IsLastPriceLessWarnValueTriggered = IsLastPriceLessWarnValueTriggered;
            MarketWarnSettingInfo.LastPriceLessWarnValue = LastPriceLessWarnValue;

            MarketWarnSettingInfo.IsEnableWAvgPriceWarnValue = IsEnableWAvgPriceWarnValue;
            MarketWarnSettingInfo.IsWAvgPriceWarnValueTriggered = IsWAvgPriceWarnValueTriggered;
            MarketWarnSettingInfo.WAvgPriceWarnValue = WAvgPriceWarnValue;

            MarketWarnSettingInfo.IsEnableChangePctWarnValue = IsEnableChangePctWarnValue;
            MarketWarnSettingInfo.IsChangePctWarnValueTriggered = IsChangePctWarnValueTriggered;
            MarketWarnSettingInfo.ChangePctWarnValue = ChangePctWarnValue;

            MarketWarnSettingInfo.IsEnableTotalAmountWarnValue = IsEnableTotalAmountWarnValue;
            MarketWarnSettingInfo.IsTotalAmountWarnValueTriggered = IsTotalAmountWarnValueTriggered;
            MarketWarnSettingInfo.TotalAmountWarnValue = TotalAmountWarnValue;

            MarketWarnSettingInfo.IsEnableTotalBalanceWarnValue = IsEnableTotalBalanceWarnValue;
            MarketWarnSettingInfo.IsTotalBalanceWarnValueTriggered = IsTotalBalanceWarnValueTriggered;
            MarketWarnSettingInfo.TotalBalanceWarnValue = TotalBalanceWarnValue;

            MarketWarnSettingInfo.IsEnableTurnoverRatioWarnValue = IsEnableTurnoverRatioWarnValue;
            MarketWarnSettingInfo.IsTurnoverRatioWarnValueTriggered = IsTurnoverRatioWarnValueTriggered;
            MarketWarnSettingInfo.TurnoverRatioWarnValue = TurnoverRatioWarnValue;
            #endregion

            // Set only after every field has been copied, so a true result always comes with a
            // fully built MarketWarnInfo.
            DialogResult = true;
            TryClose();
        }
        /// <summary>
        /// 状态复位
        /// </summary>
        /// <param name="pathStr"></param>
        private void MenualModifyGotoResetAllTerigger(string pathStr)
        {
            // Returns early while SetInfo loads or resets fields, so writing a stored threshold
            // does not wipe the triggered flag loaded just before it.
            if (isSettingWarnInfo)
                return;
            // Each case clears only the flag tied to the given name and writes only when that flag
            // is set, which avoids a redundant property change; an unknown name does nothing.
            switch (pathStr)
            {
                case "BtnLastPriceTriggered"://最新价预警
                    if (IsLastPriceWarnValueTriggered)
                        IsLastPriceWarnValueTriggered = false;
                    break;
                case "BtnLastPriceLessTriggered"://最新价小于预警
                    if (IsLastPriceLessWarnValueTriggered)
                        IsLastPriceLessWarnValueTriggered = false;
                    break;
                case "BtnWAvgPriceTriggered"://均价预警
                    if (IsWAvgPriceWarnValueTriggered)
                        IsWAvgPriceWarnValueTriggered = false;
                    break;
                case "BtnChangePctTriggered"://涨跌幅预警
                    if (IsChangePctWarnValueTriggered)
                        IsChangePctWarnValueTriggered = false;
                    break;
                case "BtnTotalAmountTriggered"://总金额预警
                    if (IsTotalAmountWarnValueTriggered)
                        IsTotalAmountWarnValueTriggered = false;
                    break;
                case "BtnTotalBalanceTriggered"://总成交量预警
                    if (IsTotalBalanceWarnValueTriggered)
                        IsTotalBalanceWarnValueTriggered = false;
                    break;
                case "BtnTurnoverRatioTriggered"://换手率预警
                    if (IsTurnoverRatioWarnValueTriggered)
                        IsTurnoverRatioWarnValueTriggered = false;
                    break;
            }
        }

        /// <summary>
        /// 判断是否修改了股票代码
        /// </summary>
        /// <param name="newStockCode"></param>
        /// <returns></returns>
        private bool IsSameStockCodedStockCode(string newStockCode)
        {
            // No selection yet counts as a different code, so the first code typed in add mode
            // always triggers the reset.
            if (QuoteCode == null)
                return false;
            // Plain case-sensitive string comparison against ProdCode; any code that is not
            // exactly ProdCode, including a partly typed one, counts as changed.
            if (QuoteCode.ProdCode != newStockCode)
                return false;
            return true;
        }

        /// <summary>
        /// Raised only for the span of SetInfo and read by MenualModifyGotoResetAllTerigger to
        /// suppress the threshold change callbacks.
        /// </summary>
        private bool isSettingWarnInfo = false;
        /// <summary>
        /// true-增加，false 0所有预警初始化  1查看修改预警；
        /// </summary>
        /// <param name="isAdd"></param>
        private void SetInfo(bool isAdd)
        {
            // Raised before any property write, so every threshold callback fired below is
            // suppressed, and lowered again at the end of the method.
            isSettingWarnInfo = true;
            if (isAdd)
            {
                // Add mode: every switch, triggered flag, threshold and live value goes to false
                // or 0; QuoteCode, StockCode, name and exchange are left as they are.
                IsEnableLastPriceWarnValue = false;
                IsLastPriceWarnValueTriggered = false;
                LastPriceWarnValue = 0;
                IsEnableLastPriceLessWarnValue = false;
                IsLastPriceLessWarnValueTriggered = false;
                LastPriceLessWarnValue = 0;
                LastPrice = 0;
                PreClose = 0;
                IsEnableWAvgPriceWarnValue = false;
                IsWAvgPriceWarnValueTriggered = false;
                WAvgPriceWarnValue = 0;
                WAvgPrice = 0;
                IsEnableChangePctWarnValue = false;
                IsChangePctWarnValueTriggered = false;
                ChangePctWarnValue = 0;
                ChangePct = 0;
                IsEnableTotalAmountWarnValue = false;
                IsTotalAmountWarnValueTriggered = false;
                TotalAmountWarnValue = 0;
                TotalAmount = 0;
                IsEnableTotalBalanceWarnValue = false;
                IsTotalBalanceWarnValueTriggered = false;
                TotalBalanceWarnValue = 0;
                TotalBalance = 0;
                IsEnableTurnoverRatioWarnValue = false;
                IsTurnoverRatioWarnValueTriggered = false;
                TurnoverRatioWarnValue = 0;
                TurnoverRatio = 0;
            }
            else
            {
                // Edit mode copies identity and settings from the stored warning, writing each
                // triggered flag before its threshold; the isSettingWarnInfo guard keeps the
                // threshold write from clearing that flag. Name and exchange are not copied but
                // refilled from the live snapshot below.
                QuoteCode = MarketWarnSettingInfo.QuoteCode;
                StockCode = MarketWarnSettingInfo.StockCode;


                IsEnableLastPriceWarnValue = MarketWarnSettingInfo.IsEnableLastPriceWarnValue;
                IsLastPriceWarnValueTriggered = MarketWarnSettingInfo.IsLastPriceWarnValueTriggered;
                LastPriceWarnValue = MarketWarnSettingInfo.LastPriceWarnValue;
                IsEnableLastPriceLessWarnValue = MarketWarnSettingInfo.IsEnableLastPriceLessWarnValue;
                IsLastPriceLessWarnValueTriggered = MarketWarnSettingInfo.IsLastPriceLessWarnValueTriggered;
                LastPriceLessWarnValue = MarketWarnSettingInfo.LastPriceLessWarnValue;

                IsEnableWAvgPriceWarnValue = MarketWarnSettingInfo.IsEnableWAvgPriceWarnValue;
                IsWAvgPriceWarnValueTriggered = MarketWarnSettingInfo.IsWAvgPriceWarnValueTriggered;
                WAvgPriceWarnValue = MarketWarnSettingInfo.WAvgPriceWarnValue;


                IsEnableChangePctWarnValue = MarketWarnSettingInfo.IsEnableChangePctWarnValue;
                IsChangePctWarnValueTriggered = MarketWarnSettingInfo.IsChangePctWarnValueTriggered;
                ChangePctWarnValue = MarketWarnSettingInfo.ChangePctWarnValue;

                IsEnableTotalAmountWarnValue = MarketWarnSettingInfo.IsEnableTotalAmountWarnValue;
                IsTotalAmountWarnValueTriggered = MarketWarnSettingInfo.IsTotalAmountWarnValueTriggered;
                TotalAmountWarnValue = MarketWarnSettingInfo.TotalAmountWarnValue;

                IsEnableTotalBalanceWarnValue = MarketWarnSettingInfo.IsEnableTotalBalanceWarnValue;
                IsTotalBalanceWarnValueTriggered = MarketWarnSettingInfo.IsTotalBalanceWarnValueTriggered;
                TotalBalanceWarnValue = MarketWarnSettingInfo.TotalBalanceWarnValue;


                IsEnableTurnoverRatioWarnValue = MarketWarnSettingInfo.IsEnableTurnoverRatioWarnValue;
                IsTurnoverRatioWarnValueTriggered = MarketWarnSettingInfo.IsTurnoverRatioWarnValueTriggered;
                TurnoverRatioWarnValue = MarketWarnSettingInfo.TurnoverRatioWarnValue;

                // Refreshes name, exchange, precision and live quote values; if no snapshot exists
                // the error dialog appears and those values stay at their previous state.
                OnQuoteCodeSelected();
            }
            isSettingWarnInfo = false;
        }
        /// <summary>
        /// 修改价格精度和委托价格间隔
        /// </summary>
        private void SetDigits()
        {
            // Looks the snapshot up again by QuoteCode; a missing snapshot or missing market info
            // falls back to 2 decimals.
            var snapshot = QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode);
            if (snapshot != null && snapshot.MarketInfo != null)
            {
                PricePrecision = snapshot.MarketInfo.PricePrecision;
            }
            else
            {
                PricePrecision = 2;
            }
            // Computes 10 to the power PricePrecision by repeated multiplication: precision 3
            // gives 1000 and an interval of 0.001, while precision 0 leaves 1 and an interval of
            // 1.
            double num = 1;
            for (int i = 0; i < PricePrecision; i++)
            {
                num *= 10;
            }
            EntrustPriceInterval = 1 / num;
        }

        /// <summary>
        /// 处理快捷键
        /// </summary>
        /// <param name="shortcut"></param>
        private void ProcessShortcut(IShortcut shortcut)
        {
            // Only checkbox sources are handled. Names are compared exactly, including the
            // lower-case spelling in the last-price-less key, and a name matching none leaves all
            // switches unchanged.
            if (shortcut.Source is HsCheckBox)
            {
                string name = (shortcut.Source as HsCheckBox).Name;

                if (name == "HsCkbLastPriceFastKey")
                {
                    // Flips the switch; each block below does the same for its own metric, and at
                    // most one name can match.
                    IsEnableLastPriceWarnValue = IsEnableLastPriceWarnValue ? false : true;
                }

                if (name== "HsCkbLastPricelessFastKey")
                {
                    IsEnableLastPriceLessWarnValue = IsEnableLastPriceLessWarnValue ? false : true;
                }

                if (name == "HsCkbWAvgPriceFastKey")
                {
                    IsEnableWAvgPriceWarnValue = IsEnableWAvgPriceWarnValue ? false : true;
                }

                if (name == "HsCkbChangePctFastKey")
                {
                    IsEnableChangePctWarnValue = IsEnableChangePctWarnValue ? false : true;
                }

                if (name == "HsCkbTotalAmountFastKey")
                {
                    IsEnableTotalAmountWarnValue = IsEnableTotalAmountWarnValue ? false : true;
                }

                if (name == "HsCkbTotalBalanceFastKey")
                {
                    IsEnableTotalBalanceWarnValue = IsEnableTotalBalanceWarnValue ? false : true;
                }

                if (name == "HsCkbTurnoverRatioFastKey")
                {
                    IsEnableTurnoverRatioWarnValue = IsEnableTurnoverRatioWarnValue ? false : true;
                }
            }
        }

        /// <summary>
        /// Each change callback passes the key that MenualModifyGotoResetAllTerigger maps to this
        /// metric's triggered flag; the keys are the same button names that OnTriggeredCommand
        /// accepts from the view.
        /// </summary>
        private void OnLastPriceWarnValueChanged()
        {
            MenualModifyGotoResetAllTerigger("BtnLastPriceTriggered");
        }

        private void OnLastPriceLessWarnValueChanged()
        {
            MenualModifyGotoResetAllTerigger("BtnLastPriceLessTriggered");
        }

        private void OnWAvgPriceWarnValueChanged()
        {
            MenualModifyGotoResetAllTerigger("BtnWAvgPriceTriggered");
        }

        private void OnChangePctWarnValueChanged()
        {
            MenualModifyGotoResetAllTerigger("BtnChangePctTriggered");
        }

        private void OnTotalAmountWarnValueChanged()
        {
            MenualModifyGotoResetAllTerigger("BtnTotalAmountTriggered");
        }

        private void OnTotalBalanceWarnValueChanged()
        {
            MenualModifyGotoResetAllTerigger("BtnTotalBalanceTriggered");
        }

        private void OnTurnoverRatioWarnValueChanged()
        {
            MenualModifyGotoResetAllTerigger("BtnTurnoverRatioTriggered");
        }
    }
}
