/*
 * Dialog view model for one integer setting: it loads AutoWithdrawTime when opened, then on save
 * stores it, marks the dialog accepted and closes.
 */
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// NonShared gives each import its own instance, so edits don't carry between dialogs.
    /// </summary>
    [Export("ETFTrendSettingViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ETFTrendSettingViewModel : Plugin
    {
        /// <summary>
        /// Stays null unless OnSave runs.
        /// </summary>
        public bool? DialogResult { get; set; }
        public int AutoWithdrawTime { get => GetValue(() => AutoWithdrawTime); set => SetValue(() => AutoWithdrawTime, value); }

        public override void OnOpened()
        {
            AutoWithdrawTime = SettingService.Read<int>(nameof(AutoWithdrawTime));
        }

        /// <summary>
        /// Each read of this property creates a new command.
        /// </summary>
        public DelegateCommand SaveCommand => new DelegateCommand(OnSave);
        public void OnSave()
        {
            SettingService.Save(nameof(AutoWithdrawTime), AutoWithdrawTime);
            DialogResult = true;
            TryClose();
        }
    }
}
