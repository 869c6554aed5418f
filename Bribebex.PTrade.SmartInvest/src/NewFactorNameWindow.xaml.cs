/*
 * Dialog that renames a strategy factor: the Save handler validates the trimmed text, writes it
 * into the passed info object, asks the API to store it, and on success sets DialogResult true and
 * publishes a rename message; Close just sets DialogResult false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;
using TORREBEX.WPF.Controls;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// NewFactorNameWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NewFactorNameWindow : CWindow
    {
        StrategyFactorDetailInfo info;
        /// <summary>
        /// Registers as a publisher of FactorReName so that SaveButtonClick can later publish on
        /// that panel.
        /// </summary>
        public NewFactorNameWindow(StrategyFactorDetailInfo info)
        {
            InitializeComponent();
            AIRobotContext.RegisterPublish(SmartInvest.AIRobotPanel.FactorReName);
            this.info = info;
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void SaveButtonClick(object sender, RoutedEventArgs e)
        {
            string newFactorName = TbName.Text.Trim();
            if (newFactorName == "" || newFactorName == null)
            {
                errorInfo.Text = Res.FactorNameEmpty;
                return;
            }

            // Commas are refused, so a name like "a,b" shows FactorNameForbidden and nothing is
            // sent to the API.
            if(newFactorName.IndexOf(',') != -1)
            {
                errorInfo.Text = Res.FactorNameForbidden;
                return;
            }


            // The name is assigned before the service call, and the previous name is put back
            // if the call fails.
            string oldFactorName = info.factor_name;
            info.factor_name = newFactorName;
            AIRobotApiResult result = AIRobotStatic.Api.ModFactorInfo(info);
            // ErrorNo 0 means success; any other value leaves the dialog open and shows the API's
            // error text.
            if (result.ErrorNo == 0)
            {
                this.DialogResult = true;
                // 发布修改因子名称消息
                AIRobotContext.Publish(AIRobotPanel.FactorReName, AIRobotOperation.Add, info);
            }
            else
            {
                info.factor_name = oldFactorName;
                errorInfo.Text = result.ErrorInfo;
            }
        }
    }
}
