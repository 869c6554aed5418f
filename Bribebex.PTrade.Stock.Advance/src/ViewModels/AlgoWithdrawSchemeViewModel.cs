/*
 * Dialog view model that binds a message and an auto-drop checkbox (plus its visibility), and
 * closes through TryClose with true from OKCommand or false from CancelCommand.
 */
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class AlgoWithdrawSchemeViewModel : Plugin
    {
        public string MessageInfo
        {
            get => GetValue(() => MessageInfo);
            set => SetValue(() => MessageInfo, value);
        }

        public bool AutoDropFlag
        {
            get => GetValue(() => AutoDropFlag);
            set => SetValue(() => AutoDropFlag, value);
        }

        public bool IsShowAutoDrop
        {
            get => GetValue(() => IsShowAutoDrop);
            set => SetValue(() => IsShowAutoDrop, value);
        }

        public AlgoWithdrawSchemeViewModel()
        {
        }

        public ICommand OKCommand
        {
            get
            {
                return new DelegateCommand(OnOK);
            }

        }

        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(OnCancel);
            }

        }

        /// <summary>
        /// The caller reads the true result and AutoDropFlag; this class itself does nothing else
        /// with the flag.
        /// </summary>
        private void OnOK()
        {
            TryClose(true);
        }

        private void OnCancel()
        {
            TryClose(false);
        }
    }
}
