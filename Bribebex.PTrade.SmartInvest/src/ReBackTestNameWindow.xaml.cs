/*
 * Prompts for a new name for a backtest, checks it locally and asks the server to rename it
 * through ModStrategyName. The accepted name is left in StrategyNewName for the caller to read
 * after the dialog returns true.
 */
namespace Bribebex.PTrade.SmartInvest
{
    using TORREBEX.WPF.Controls;
    using System;
    using System.Windows;
    using Bribebex.WPF.Controls;

    public partial class ReBackTestNameWindow : CWindow
    {
        public string StrategyNewName { get; private set; }

        private string BackTestId;

        public ReBackTestNameWindow(string backtestId, string oldName)
        {
            InitializeComponent();
            this.OldName.Text = oldName;
            this.BackTestId = backtestId;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            var name = this.NewName.Text.Trim();
            if (name == "" || name == null)
            {
                errorInfo.Text = "名称不能为空！";
                return;
            }

            // Commas are refused before any server call. Errors show inline and the dialog stays
            // open.
            if (name.IndexOf(',') != -1)
            {
                errorInfo.Text = "名称不能包含逗号字符！";
                return;
            }

            // A nonzero ErrorNo keeps the dialog open and shows the server's own message.
            var res = AIRobotStatic.Api.ModStrategyName(this.BackTestId, name);
            if (res.ErrorNo == 0)
            {
                this.DialogResult = true;
                this.StrategyNewName = name;
            }
            else
            {
                errorInfo.Text = res.ErrorInfo;
            }
        }
    }
}
