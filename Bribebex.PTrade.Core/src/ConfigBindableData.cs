/*
 * Holds bindable copies of the value-step shortcut keys and the day-trade settings, and keeps them
 * current. The constructor reads every value from the shortcut and setting services, then
 * subscribes to configuration-change messages. Each message re-reads only the value whose config
 * name matches, so bindings see changes without the object being rebuilt. The handler runs on a
 * background thread, so property changes made there are raised off the UI thread.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public class ConfigBindableData : BindableBase
    {
        public string ValueUpKey
        {
            get { return GetValue(() => ValueUpKey); }
            set { SetValue(() => ValueUpKey, value); }
        }
        public string ValueDownKey
        {
            get { return GetValue(() => ValueDownKey); }
            set { SetValue(() => ValueDownKey, value); }
        }

        public double PriceIntervalMultiple
        {
            get { return GetValue(() => PriceIntervalMultiple); }
            set { SetValue(() => PriceIntervalMultiple, value); }
        }

        public double AmountIntervalMultiple
        {
            get { return GetValue(() => AmountIntervalMultiple); }
            set { SetValue(() => AmountIntervalMultiple, value); }
        }

        public bool DayTradeEnbaleCredit
        {
            get { return GetValue(() => DayTradeEnbaleCredit); }
            set { SetValue(() => DayTradeEnbaleCredit, value); }
        }

        public CreditBuyType DayTradeCreditBuyType
        {
            get { return GetValue(() => DayTradeCreditBuyType); }
            set { SetValue(() => DayTradeCreditBuyType, value); }
        }
        public CreditSellType DayTradeCreditSellType
        {
            get { return GetValue(() => DayTradeCreditSellType); }
            set { SetValue(() => DayTradeCreditSellType, value); }
        }

        public bool DayTradeFinanceBuyFirst
        {
            get { return GetValue(() => DayTradeFinanceBuyFirst); }
            set { SetValue(() => DayTradeFinanceBuyFirst, value); }
        }

        public ConfigBindableData()
        {
            // If a shortcut entry is missing, the null-conditional access yields null instead of
            // throwing, so either key may be null.
            ValueUpKey = ShortcutService.ShortcutRead("ValueUp")?.Value;
            ValueDownKey = ShortcutService.ShortcutRead("ValueDown")?.Value;

            PriceIntervalMultiple = SettingService.Read<double>("SystemSetting/PriceStepLength");
            // The step length is read as an int and widened to double, so this multiple holds a
            // whole number even though the property type allows fractions.
            AmountIntervalMultiple = SettingService.Read<int>("SystemSetting/AmountStepLength");
            ((Global)IoC.Get<IGlobal>()).UserConfig.SetItem("SystemSetting/DayTradeEnableCredit", false);
            DayTradeEnbaleCredit = SettingService.Read<bool>("SystemSetting/DayTradeEnableCredit");
            DayTradeCreditBuyType = SettingService.Read<CreditBuyType>("SystemSetting/DayTradeCreditBuyType");
            DayTradeCreditSellType = SettingService.Read<CreditSellType>("SystemSetting/DayTradeCreditSellType");
            DayTradeFinanceBuyFirst = SettingService.Read<bool>("SystemSetting/DayTradeFinanceBuyFirst");

            // Subscribing comes last, so no change message can reach the handler before every
            // property has its first value.
            Subcribe();
        }

        void Subcribe()
        {
            // ThreadOption.BackgroundThread runs the handler on a pool thread rather than on the
            // publisher's thread.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ConfigChangedMessage>>().Subscribe(msg => { HandleConfigChanged(msg); }, null, ThreadOption.BackgroundThread);
        }

        /// <summary>
        /// Dispatches on the changed config name. The shortcut-group name refreshes both keys, each
        /// setting name refreshes only its own property, and any other name is ignored.
        /// </summary>
        void HandleConfigChanged(ConfigChangedMessage msg)
        {
            if (msg.ConfigName == "TradeShortcuts")
            {
                ValueUpKey = ShortcutService.ShortcutRead("ValueUp")?.Value;
                ValueDownKey = ShortcutService.ShortcutRead("ValueDown")?.Value;
            }
            else if (msg.ConfigName == "SystemSetting/PriceStepLength")
            {
                PriceIntervalMultiple = SettingService.Read<double>("SystemSetting/PriceStepLength");
            }
            else if (msg.ConfigName == "SystemSetting/AmountStepLength")
            {
                // This is read as int, as in the constructor, so both paths give the same
                // whole-number value.
                AmountIntervalMultiple = SettingService.Read<int>("SystemSetting/AmountStepLength");
            }
            else if (msg.ConfigName == "SystemSetting/DayTradeEnableCredit")
            {
                DayTradeEnbaleCredit = SettingService.Read<bool>("SystemSetting/DayTradeEnableCredit");
            }
            else if (msg.ConfigName == "SystemSetting/DayTradeCreditBuyType")
            {
                DayTradeCreditBuyType = SettingService.Read<CreditBuyType>("SystemSetting/DayTradeCreditBuyType");
            }

            else if (msg.ConfigName == "SystemSetting/DayTradeCreditSellType")
            {
                DayTradeCreditSellType = SettingService.Read<CreditSellType>("SystemSetting/DayTradeCreditSellType");
            }

            else if (msg.ConfigName == "SystemSetting/DayTradeFinanceBuyFirst")
            {
                DayTradeFinanceBuyFirst = SettingService.Read<bool>("SystemSetting/DayTradeFinanceBuyFirst");
            }
        }
    }
}
