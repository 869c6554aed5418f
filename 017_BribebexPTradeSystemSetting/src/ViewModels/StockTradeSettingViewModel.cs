using System.ComponentModel.Composition;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    /// <summary>
    /// Exported under a contract name as IConfigPlugin; NonShared gives each import its own
    /// instance, so unsaved edits on one settings window never leak into another.
    /// </summary>
    [Export("StockTradeSettingViewModel", typeof(IConfigPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class StockTradeSettingViewModel : ConfigPlugin
    {
        public StockTradeSettingViewModel()
        {
            // Read once in the constructor and never in ReadConfig or SaveConfigValue, so this
            // option is neither refreshed when the page reopens nor written back on save.
            IsSupportUpdateFundHold = SettingService.Read<bool>("F4F46F55-90F5-42E7-A4E5-7E8ED4459EBC");
        }

        /// <summary>
        /// 股票买入后是否更新可用资金
        /// </summary>
        public bool IsSupportUpdateFundHold
        {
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
        /// Loaded and saved with the other options under its own key; no other use of it is shown
        /// here.
        /// </summary>
        public bool IsGoToLatest
        {
            get { return GetValue(() => IsGoToLatest); }
            set { SetValue(() => IsGoToLatest, value); }
        }

        public bool IsQuaberixQuoteKeyboardWizard
        {
            get { return GetValue(() => IsQuaberixQuoteKeyboardWizard); }
            set { SetValue(() => IsQuaberixQuoteKeyboardWizard, value); }
        }

        public bool IsAutoFillEntrustAmount
        {
            get { return GetValue(() => IsAutoFillEntrustAmount); }
            set {SetValue(() => IsAutoFillEntrustAmount, value);}
        }

        /// <summary>
        /// Reloads every option except IsSupportUpdateFundHold from SettingService on each open,
        /// discarding edits that were never saved.
        /// </summary>
        public override void OnOpened()
        {
            ReadConfig();
        }

        public override void SaveConfig()
        {
            SaveConfigValue();
        }

        /// <summary>
        /// Each key here must match the key used for the same property in SaveConfigValue, or a
        /// saved value will not come back on the next open.
        /// </summary>
        private void ReadConfig()
        {
            IsClearStockInfo = SettingService.Read<bool>("51A95C6B-41DE-4B46-B295-BFFE004F4C20");
            IsClearStockCode = SettingService.Read<bool>("1119D363-BE85-4A32-9483-6D60EF9BB408");
            IsAddOptionalStock = SettingService.Read<bool>("5E6B1C1A-C073-42F6-94EE-E4DF4D1965BE");

            IsClickPositionToSell = SettingService.Read<bool>("7EA5530A-5B4F-4877-8DFE-F7445E274A71");

            IsEntrustConfirm = SettingService.Read<bool>("84E6D327-8B65-4566-9A7F-E5DB15E9F235");
            IsEntrustSuccess = SettingService.Read<bool>("8FA1168E-A057-4C4F-8AFE-0EAD8AAC710C");

            IsCancelOrderConfirm = SettingService.Read<bool>("E64F8F46-7D19-4DD6-801C-894A76F5F965");
            IsCancelOrderSuccess = SettingService.Read<bool>("148333D2-3F46-4740-B54A-17C04BF6F804");

            IsDealReturn = SettingService.Read<bool>("B70F4C39-0FE7-409F-AC9D-65C4D2D29D30");

            IsTradeMarker = SettingService.Read<bool>("A4C7ABC9-E95B-4F40-B3B8-0B455AC0807A");
            IsNewStockPopup = SettingService.Read<bool>("3533F558-56FB-4CF2-919D-1FA7E0D145C3");
            // Separate key and property from IsSupportUpdateFundHold, though both concern updating
            // funds; keep the two apart when editing.
            IsUpdateFundHold = SettingService.Read<bool>("CAF0A60B-94F1-4D95-8F72-1EFA8A837267");

            IsGoToLatest = SettingService.Read<bool>("56B2899E-F805-422F-B3E5-F3ECDE1553CF");

            IsQuaberixQuoteKeyboardWizard = SettingService.Read<bool>("E71AF95D-F581-416C-8E4E-25663865514C");
            // This key is lower-case while the others are upper-case; reads and saves must use the
            // same spelling, so copy it exactly.
            IsAutoFillEntrustAmount = SettingService.Read<bool>("0b4b127a-7e29-4067-8643-52803119cf18");
        }

        /// <summary>
        /// Writes each flag through bool.ToString(), giving "True" or "False"; Read&lt;bool&gt; in
        /// ReadConfig has to parse that same text back. Keys must stay in step with ReadConfig.
        /// </summary>
        private void SaveConfigValue()
        {
            SettingService.Save("51A95C6B-41DE-4B46-B295-BFFE004F4C20", IsClearStockInfo.ToString());
            SettingService.Save("1119D363-BE85-4A32-9483-6D60EF9BB408", IsClearStockCode.ToString());
            SettingService.Save("5E6B1C1A-C073-42F6-94EE-E4DF4D1965BE", IsAddOptionalStock.ToString());

            SettingService.Save("7EA5530A-5B4F-4877-8DFE-F7445E274A71", IsClickPositionToSell.ToString());

            SettingService.Save("84E6D327-8B65-4566-9A7F-E5DB15E9F235", IsEntrustConfirm.ToString());
            SettingService.Save("8FA1168E-A057-4C4F-8AFE-0EAD8AAC710C", IsEntrustSuccess.ToString());

            SettingService.Save("E64F8F46-7D19-4DD6-801C-894A76F5F965", IsCancelOrderConfirm.ToString());
            SettingService.Save("148333D2-3F46-4740-B54A-17C04BF6F804", IsCancelOrderSuccess.ToString());

            SettingService.Save("B70F4C39-0FE7-409F-AC9D-65C4D2D29D30", IsDealReturn.ToString());

            SettingService.Save("A4C7ABC9-E95B-4F40-B3B8-0B455AC0807A", IsTradeMarker.ToString());
            SettingService.Save("3533F558-56FB-4CF2-919D-1FA7E0D145C3", IsNewStockPopup.ToString());
            SettingService.Save("CAF0A60B-94F1-4D95-8F72-1EFA8A837267", IsUpdateFundHold.ToString());

            SettingService.Save("56B2899E-F805-422F-B3E5-F3ECDE1553CF", IsGoToLatest.ToString());
            SettingService.Save("E71AF95D-F581-416C-8E4E-25663865514C", IsQuaberixQuoteKeyboardWizard.ToString());
            SettingService.Save("0b4b127a-7e29-4067-8643-52803119cf18", IsAutoFillEntrustAmount.ToString());
        }
    }
}
