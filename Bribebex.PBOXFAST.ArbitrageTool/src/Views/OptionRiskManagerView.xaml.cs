/*
 * Code-behind that resolves account requests for a risk view. DataApi.Instance checks the
 * requested account type first; then, if the matching FUTU or OPTION user exists, its FundAccount
 * is wrapped in an Account with a fixed display name and given to the bound ArbitrageTool's
 * QCHelper.
 */
using System.Windows;
using System.Windows.Controls;
using SELLAFEN;
using Bribebex.PBOXFAST.ArbitrageTool.Models;

namespace Bribebex.PBOXFAST.ArbitrageTool.Views
{
    /// <summary>
    /// OptionRiskManagerView.xaml 的交互逻辑
    /// </summary>
    public partial class OptionRiskManagerView : UserControl
    {

        public OptionRiskManagerView()
        {
            InitializeComponent();
        }

        private void qcControl_AccountNeedEvent(object sender, SELLAFEN.AccountNeedEventArgs e)
        {
            var accountType = e.AccountType;
            // The call comes first so that FutuUser and OptionUser are inspected only after the
            // check has run.
            DataApi.Instance.CheckAccount(accountType, true);
            // Only two cases produce an account, FUTU with FutuUser set and OPTION with OptionUser
            // set. Anything else sets nothing.
            if (DataApi.Instance.FutuUser != null && accountType == OptionGroupAccountType.FUTU)
            {
                (this.DataContext as ArbitrageTool.ViewModels.ArbitrageTool).QCHelper.SetAccount(new Account {
                    AccountID = DataApi.Instance.FutuUser.FundAccount,
                    AccountType = accountType,
                    AcountName = "富途证券",
                });
            }
            else if (DataApi.Instance.OptionUser != null && accountType == OptionGroupAccountType.OPTION)
            {
                (this.DataContext as ArbitrageTool.ViewModels.ArbitrageTool).QCHelper.SetAccount(new Account {
                    AccountID = DataApi.Instance.OptionUser.FundAccount,
                    AccountType = accountType,
                    AcountName = "上证股权证",
                });
            }
            // The request counts as handled on every path, even when no account was set.
            e.Handled = true;
        }
    }
}
