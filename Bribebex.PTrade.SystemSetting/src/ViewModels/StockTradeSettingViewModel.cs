/*
 * Backs the stock trading settings page with boolean options that are loaded from and written to
 * SettingService under fixed keys. MEF exports the class as an IConfigPlugin under a contract
 * name. OnOpened refreshes the options through ReadConfig, and SaveConfig writes them back through
 * SaveConfigValue. Both methods cover the same fifteen options with matching keys.
 * IsSupportUpdateFundHold is read once in the constructor and is not written back by this class.
 */
using System.ComponentModel.Composition;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    /// <summary>
    /// NonShared makes the MEF container build a fresh instance for each import, so option values
    /// held here are not shared between imports of this contract.
    /// </summary>
    [Export("StockTradeSettingViewModel", typeof(IConfigPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class StockTradeSettingViewModel : ConfigPlugin
    {
        public StockTradeSettingViewModel()
        {
            // Read once per instance: ReadConfig does not reload this key and SaveConfigValue does
            // not save it, so the value stays as loaded at construction even after OnOpened or
            // SaveConfig.
            IsSupportUpdateFundHold = SettingService.Read<bool>("F4F46F55-90F5-42E7-A4E5-7E8ED4459EBC");
        }

        /// <summary>
        /// 股票买入后是否更新可用资金
        /// </summary>
        public bool IsSupportUpdateFundHold
        {
            // Storage is handled by the inherited GetValue and SetValue, which receive the
            // property as an expression; every option below follows the same pattern.
            get { return GetValue(() => IsSupportUpdateFundHold); }
            set { SetValue(() => IsSupportUpdateFundHold, value); }
        }

        /// <summary>
        /// 清空股票名称
        /// </summary>
        public bool IsClearStockInfo
        {
            get { return GetValue(() => IsClearStockInfo); }
            set { SetValue(() => IsClearStockInfo, value); }
        }

        /// <summary>
        /// 清空证券代码
        /// </summary>
        public bool IsClearStockCode
        {
            get { return GetValue(() => IsClearStockCode); }
            set { SetValue(() => IsClearStockCode, value); }
        }

        /// <summary>
        /// 添加序号1自选
        /// </summary>
        public bool IsAddOptionalStock
        {
            get { return GetValue(() => IsAddOptionalStock); }
            set { SetValue(() => IsAddOptionalStock, value); }
        }

        /// <summary>
        /// 点击持仓可卖出
        /// </summary>
        public bool IsClickPositionToSell
        {
            get { return GetValue(() => IsClickPositionToSell); }
            set { SetValue(() => IsClickPositionToSell, value); }
        }

        /// <summary>
        /// 委托时弹出确认框
        /// </summary>
        public bool IsEntrustConfirm
        {
            get { return GetValue(() => IsEntrustConfirm); }
            set { SetValue(() => IsEntrustConfirm, value); }
        }

        /// <summary>
        /// 委托成功后弹出对话框
        /// </summary>
        public bool IsEntrustSuccess
        {
            get { return GetValue(() => IsEntrustSuccess); }
            set { SetValue(() => IsEntrustSuccess, value); }
        }

        /// <summary>
        /// 撤单时弹出确认框
        /// </summary>
        public bool IsCancelOrderConfirm
        {
            get { return GetValue(() => IsCancelOrderConfirm); }
            set { SetValue(() => IsCancelOrderConfirm, value); }
        }

        /// <summary>
        /// 撤单成功后弹出对话框
        /// </summary>
        public bool IsCancelOrderSuccess
        {
            get { return GetValue(() => IsCancelOrderSuccess); }
            set { SetValue(() => IsCancelOrderSuccess, value); }
        }

        /// <summary>
        /// 成交回报后弹出提示窗口
        /// </summary>
        public bool IsDealReturn
        {
            get { return GetValue(() => IsDealReturn); }
            set { SetValue(() => IsDealReturn, value); }
        }

        /// <summary>
        /// 打开交易标志
        /// </summary>
        public bool IsTradeMarker
        {
            get { return GetValue(() => IsTradeMarker); }
            set { SetValue(() => IsTradeMarker, value); }
        }

        /// <summary>
        /// 弹出新股申购窗口
        /// </summary>
        public bool IsNewStockPopup
        {
            get { return GetValue(() => IsNewStockPopup); }
            set { SetValue(() => IsNewStockPopup, value); }
        }

        /// <summary>
        /// 成交回报后更新账户资金
        /// </summary>
        public bool IsUpdateFundHold
        {
            get { return GetValue(() => IsUpdateFundHold); }
            set { SetValue(() => IsUpdateFundHold, value); }
        }

        /// <summary>
        /// Persisted under Constant.IS_GO_TO_LATEST in both ReadConfig and SaveConfigValue.
        /// </summary>
        public bool IsGoToLatest
        {
            get { return GetValue(() => IsGoToLatest); }
            set { SetValue(() => IsGoToLatest, value); }
        }

        /// <summary>
        /// Persisted under Constant.IS_QUABERIX_QUOTE_KEYBOARD_WIZARD in both ReadConfig and
        /// SaveConfigValue.
        /// </summary>
        public bool IsQuaberixQuoteKeyboardWizard
        {
            get { return GetValue(() => IsQuaberixQuoteKeyboardWizard); }
            set { SetValue(() => IsQuaberixQuoteKeyboardWizard, value); }
        }

        /// <summary>
        /// Persisted under Constant.IS_AUTO_FILL_ENTRUSTAMOUNT in both ReadConfig and
        /// SaveConfigValue.
        /// </summary>
        public bool IsAutoFillEntrustAmount
        {
            get { return GetValue(() => IsAutoFillEntrustAmount); }
            set {SetValue(() => IsAutoFillEntrustAmount, value);}
        }

        /// <summary>
        /// Reloads on every opening, so edits made on the page but never passed through SaveConfig
        /// are replaced by the stored values.
        /// </summary>
        public override void OnOpened()
        {
            ReadConfig();
        }

        /// <summary>
        /// Delegates to SaveConfigValue, which writes the same keys that ReadConfig loads.
        /// </summary>
        public override void SaveConfig()
        {
            SaveConfigValue();
        }

        /// <summary>
        /// Each assignment must use exactly the key of the matching Save in SaveConfigValue, or a
        /// saved value is never read back. The keys mix Constant members and literal strings.
        /// </summary>
        private void ReadConfig()
        {
            IsClearStockInfo = SettingService.Read<bool>(Constant.IS_CLEAR_STOCK_INFO);
            IsClearStockCode = SettingService.Read<bool>(Constant.IS_CLEAR_STOCK_CODE);
            IsAddOptionalStock = SettingService.Read<bool>(Constant.IS_ADD_OPTIONAL_STOCK);

            IsClickPositionToSell = SettingService.Read<bool>(Constant.IS_CLICK_POSITION_TO_SELL);

            IsEntrustConfirm = SettingService.Read<bool>(Constant.IS_ENTRUST_CONFIRM);
            IsEntrustSuccess = SettingService.Read<bool>(Constant.IS_ENTRUST_SUCCESS);

            IsCancelOrderConfirm = SettingService.Read<bool>(Constant.IS_CANCEL_ORDER_CONFIRM);
            IsCancelOrderSuccess = SettingService.Read<bool>(Constant.IS_CANCEL_ORDER_SUCCESS);

            // Literal key, also written literally in SaveConfigValue, so both spellings must
            // change together.
            IsDealReturn = SettingService.Read<bool>("B70F4C39-0FE7-409F-AC9D-65C4D2D29D30");

            IsTradeMarker = SettingService.Read<bool>(Constant.IS_TRADE_MARKER);
            // The literal keys PopupWindow and DefaultConfig/HoldFundCalculateEnabled are repeated
            // in SaveConfigValue. IsUpdateFundHold uses a different key from the one the
            // constructor reads for IsSupportUpdateFundHold, so the two flags are stored
            // separately.
            IsNewStockPopup = SettingService.Read<bool>("PopupWindow");
            IsUpdateFundHold = SettingService.Read<bool>("DefaultConfig/HoldFundCalculateEnabled");

            IsGoToLatest = SettingService.Read<bool>(Constant.IS_GO_TO_LATEST);

            IsQuaberixQuoteKeyboardWizard = SettingService.Read<bool>(Constant.IS_QUABERIX_QUOTE_KEYBOARD_WIZARD);
            IsAutoFillEntrustAmount = SettingService.Read<bool>(Constant.IS_AUTO_FILL_ENTRUSTAMOUNT);
        }

        /// <summary>
        /// Writes each option as Boolean.ToString text, so true is stored as "True" and false as
        /// "False". The grouping matches ReadConfig.
        /// </summary>
        private void SaveConfigValue()
        {
            SettingService.Save(Constant.IS_CLEAR_STOCK_INFO, IsClearStockInfo.ToString());
            SettingService.Save(Constant.IS_CLEAR_STOCK_CODE, IsClearStockCode.ToString());
            SettingService.Save(Constant.IS_ADD_OPTIONAL_STOCK, IsAddOptionalStock.ToString());

            SettingService.Save(Constant.IS_CLICK_POSITION_TO_SELL, IsClickPositionToSell.ToString());

            SettingService.Save(Constant.IS_ENTRUST_CONFIRM, IsEntrustConfirm.ToString());
            SettingService.Save(Constant.IS_ENTRUST_SUCCESS, IsEntrustSuccess.ToString());

            SettingService.Save(Constant.IS_CANCEL_ORDER_CONFIRM, IsCancelOrderConfirm.ToString());
            SettingService.Save(Constant.IS_CANCEL_ORDER_SUCCESS, IsCancelOrderSuccess.ToString());

            SettingService.Save("B70F4C39-0FE7-409F-AC9D-65C4D2D29D30", IsDealReturn.ToString());

            SettingService.Save(Constant.IS_TRADE_MARKER, IsTradeMarker.ToString());
            SettingService.Save("PopupWindow", IsNewStockPopup.ToString());
            SettingService.Save("DefaultConfig/HoldFundCalculateEnabled", IsUpdateFundHold.ToString());

            SettingService.Save(Constant.IS_GO_TO_LATEST, IsGoToLatest.ToString());
            SettingService.Save(Constant.IS_QUABERIX_QUOTE_KEYBOARD_WIZARD, IsQuaberixQuoteKeyboardWizard.ToString());
            // Last of fifteen saves, matching the fifteen reads in ReadConfig. A new option needs
            // a line here and a Read there.
            SettingService.Save(Constant.IS_AUTO_FILL_ENTRUSTAMOUNT, IsAutoFillEntrustAmount.ToString());
        }
    }
}
