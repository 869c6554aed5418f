/*
 * Code-behind for a UserControl that answers account requests. After DataApi.Instance checks the
 * requested type, the handler passes the matching FutuUser or OptionUser fund account, with a
 * fixed display name, to the QCHelper of the ArbitrageTool bound as DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using SELLAFEN;
using Bribebex.PBOXFAST.ArbitrageTool.ViewModels;
using Bribebex.PBOXFAST.ArbitrageTool.Models;

namespace Bribebex.PBOXFAST.ArbitrageTool.Views
{
    /// <summary>
    /// OptionArbitrageView.xaml 的交互逻辑
    /// </summary>
    public partial class OptionArbitrageView : UserControl
    {
        public OptionArbitrageView()
        {
            InitializeComponent();
        }

        private void qcControl_AccountNeedEvent(object sender, SELLAFEN.AccountNeedEventArgs e)
        {
            var accountType = e.AccountType;
            // This call runs before FutuUser and OptionUser are read, so the checks below see
            // whatever state it leaves on DataApi.Instance.
            DataApi.Instance.CheckAccount(accountType, true);
            // An account is set only for FUTU or OPTION with a non-null matching user. Any other
            // type, or a missing user, leaves QCHelper unchanged.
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
            // Handled is set on every path, including the ones where no account was assigned.
            e.Handled = true;
        }
    }
}
