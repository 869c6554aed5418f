/*
 * Backs a small dialog that asks for a fund account and a group-login flag; Save requires a
 * non-empty FundAccount and then closes with DialogResult true, while Cancel closes with false.
 */
using System.Linq.Expressions;
using System.Windows.Input;
using Bribebex.License;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class MulAccountAddAccountViewModel : Plugin
    {
        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }

        public bool IsLoginWithGroup
        {
            get { return GetValue(() => IsLoginWithGroup); }
            set { SetValue(() => IsLoginWithGroup, value); }
        }

        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() => { DialogResult = false; TryClose(); });
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    //校验
                    if (string.IsNullOrEmpty(FundAccount))
                    {
                        // For a null or empty account, an info message is shown, focus returns to
                        // the field, and the dialog stays open.
                        MessageBox.Info("资金账户不能为空", "提示");
                        Focus(() => FundAccount);
                        return;
                    }
                    // The result is set before TryClose so it is in place when the caller reads
                    // it.
                    DialogResult = true; TryClose();
                });
            }
        }

        public override void OnOpened()
        {
            // A caller may fill FundAccount before opening; when it is already set, focus goes to
            // the MainFundAccountInput element instead of the account field.
            if (string.IsNullOrEmpty(FundAccount))
                Focus(() => FundAccount);
            else
                FocusedElement = FocusedElement.MainFundAccountInput;
        }

    }
}
