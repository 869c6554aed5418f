/*
 * Supplies trading accounts on request. For the requested type, it asks DataApi.Instance to check
 * the account, then builds a SELLAFEN.Account from the matching user's FundAccount and hands it to
 * QCHelper on the DataContext's ArbitrageTool. The logic matches the other option views but uses
 * fully qualified type names.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.PBOXFAST.ArbitrageTool.Models;

namespace Bribebex.PBOXFAST.ArbitrageTool.Views
{
    /// <summary>
    /// OptionGroupTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class OptionGroupTradeView : UserControl
    {
        public OptionGroupTradeView()
        {
            InitializeComponent();
        }

        private void qcControl_AccountNeedEvent(object sender, SELLAFEN.AccountNeedEventArgs e)
        {
            var accountType = e.AccountType;
            // The user properties are read only after this check, so the branches below reflect
            // the state it produces.
            DataApi.Instance.CheckAccount(accountType, true);
            // FUTU requests use FutuUser and OPTION requests use OptionUser. A null user or an
            // unmatched type falls through without setting an account.
            if (DataApi.Instance.FutuUser != null && accountType == SELLAFEN.OptionGroupAccountType.FUTU)
            {
                (this.DataContext as Bribebex.PBOXFAST.ArbitrageTool.ViewModels.ArbitrageTool).QCHelper.SetAccount(new SELLAFEN.Account {
                    AccountID = DataApi.Instance.FutuUser.FundAccount,
                    AccountType = accountType,
                    AcountName = "富途证券",
                });
            }
            else if (DataApi.Instance.OptionUser != null && accountType == SELLAFEN.OptionGroupAccountType.OPTION)
            {
                (this.DataContext as Bribebex.PBOXFAST.ArbitrageTool.ViewModels.ArbitrageTool).QCHelper.SetAccount(new SELLAFEN.Account {
                    AccountID = DataApi.Instance.OptionUser.FundAccount,
                    AccountType = accountType,
                    AcountName = "上证股权证",
                });
            }
            // The event is marked handled whether or not an account was supplied.
            e.Handled = true;
        }
    }
}
