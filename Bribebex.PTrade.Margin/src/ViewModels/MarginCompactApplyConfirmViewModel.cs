/*
 * Confirmation dialog plugin exported through MEF under a string contract name, with a fresh
 * instance per import. Opening it sets the apply days to 180, and the OK command sets the result
 * to true and then closes.
 */
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    [Export("MarginCompactApplyConfirmViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MarginCompactApplyConfirmViewModel : Plugin
    {

        /// <summary>
        /// Stays null unless OnOK runs; no code here ever sets it to false.
        /// </summary>
        public bool? DialogResult { get; set; }

        public int ContractApplyDays
        {
            get { return GetValue(() => ContractApplyDays); }
            set { SetValue(() => ContractApplyDays, value); }
        }

        public override void OnOpened()
        {
            ContractApplyDays = 180;
        }

        public DelegateCommand OKCommand
        {
            // Each read of this property builds a new command bound to OnOK.
            get { return new DelegateCommand(OnOK); }
        }

        public void OnOK()
        {
            DialogResult = true;
            TryClose();
        }
    }
}
