/*
 * Shows and saves the day-trade keyboard shortcuts as a MEF-exported configuration plugin.
 * OnOpened loads five shortcuts from ShortcutService into bindable properties. SaveConfig then
 * asks ShortcutService to save the shortcuts of the day-trade type.
 */
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    /// <summary>
    /// NonShared creation gives each import its own instance, so loaded shortcut values are not
    /// shared between imports.
    /// </summary>
    [Export("DayTradeShortcutsViewModel", typeof (IConfigPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DayTradeShortcutsViewModel : ConfigPlugin
    {
        #region Properties

        /// <summary>
        ///     买卖快捷键
        /// </summary>
        public IShortcut SwitchBuySellShortcut
        {
            get { return GetValue(() => SwitchBuySellShortcut); }
            set { SetValue(() => SwitchBuySellShortcut, value); }
        }

        /// <summary>
        /// 切换视角快捷键
        /// </summary>
        public IShortcut SwitchTradeViewShortcut
        {
            get { return GetValue(() => SwitchTradeViewShortcut); }
            set { SetValue(() => SwitchTradeViewShortcut, value); }
        }

        /// <summary>
        /// 撤单,展开日内交易明细快捷键
        /// </summary>
        public IShortcut ExpandShortcut
        {
            get { return GetValue(() => ExpandShortcut); }
            set { SetValue(() => ExpandShortcut, value); }
        }

        /// <summary>
        ///     委托买入
        /// </summary>
        public IShortcut EntrustBuyShortcut
        {
            get { return GetValue(() => EntrustBuyShortcut); }
            set { SetValue(() => EntrustBuyShortcut, value); }
        }

        /// <summary>
        ///     委托卖出
        /// </summary>
        public IShortcut EntrustSellShortcut
        {
            get { return GetValue(() => EntrustSellShortcut); }
            set { SetValue(() => EntrustSellShortcut, value); }
        }

        #endregion

        #region Override Methods

        public override void OnOpened()
        {
            ViewDidLoad();
        }

        public override void SaveConfig()
        {
            ViewDidUnLoad();
        }

        #endregion Override Methods

        #region Private Methods
        private void ViewDidLoad()
        {
            // Four keys are literal strings equal to the property names, while the
            // switch-trade-view shortcut uses a Constant key; each key has to match what
            // ShortcutService stores under.
            SwitchBuySellShortcut = ShortcutService.ShortcutRead("SwitchBuySellShortcut");
            SwitchTradeViewShortcut = ShortcutService.ShortcutRead(Constant.SHORTCUT_DT_SWITCH_TRADE_VIEW);
            ExpandShortcut = ShortcutService.ShortcutRead("ExpandShortcut");
            EntrustBuyShortcut = ShortcutService.ShortcutRead("EntrustBuyShortcut");
            EntrustSellShortcut = ShortcutService.ShortcutRead("EntrustSellShortcut");
        }


        private void ViewDidUnLoad()
        {
            // The save is keyed only by SHORTCUT_TYPE_DAY_TRADE, with null as the second argument.
            // None of the five properties is passed, so what gets written is decided inside
            // ShortcutService.
            ShortcutService.ShortcutsSave(Constant.SHORTCUT_TYPE_DAY_TRADE, null);
        }

        #endregion Private Methods
         public DayTradeShortcutsViewModel()
        {
        }
    }
}
