/*
 * Renames a strategy factor. The dialog shows the current factor name and checks the new one. It
 * then sends the whole modified info object to the server with ModFactorInfo and, on success,
 * publishes a FactorReName change carrying that object. The constructor registers FactorReName
 * with AIRobotContext, and OK_Click later publishes on it.
 */
namespace Bribebex.PTrade.SmartInvest
{
    using System;
    using System.Windows;
    using Bribebex.WPF.Controls;

    public partial class ReFactorNameWindow : CWindow
    {
        public string StrategyNewName { get; private set; }

        private StrategyFactorDetailInfo info;

        public ReFactorNameWindow(StrategyFactorDetailInfo info)
        {
            InitializeComponent();

            AIRobotContext.RegisterPublish(AIRobotPanel.FactorReName);

            this.info = info;
            this.TbName.Text = this.info.factor_name;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Empty names and names containing a comma are refused with an inline message, and the
            // dialog stays open.
            var name = this.NewName.Text.Trim();
            if (name == "" || name == null)
            {
                errorInfo.Text = "名称不能为空！";
                return;
            }

            if (name.IndexOf(',') != -1)
            {
                errorInfo.Text = "名称不能包含逗号字符！";
                return;
            }

            // The name is written into the caller's info object before the server call and
            // restored if the server rejects it.
            var oldName = this.info.factor_name;
            this.info.factor_name = name;
            var res = AIRobotStatic.Api.ModFactorInfo(this.info);
            if (res.ErrorNo == 0)
            {
                this.DialogResult = true;
                this.StrategyNewName = name;

                // Subscribers receive the same info instance the caller passed in, now holding the
                // new name.
                AIRobotContext.Publish(AIRobotPanel.FactorReName, AIRobotOperation.Change, this.info);
            }
            else
            {
                this.info.factor_name = oldName;
                errorInfo.Text = res.ErrorInfo;
            }
        }
    }
}
