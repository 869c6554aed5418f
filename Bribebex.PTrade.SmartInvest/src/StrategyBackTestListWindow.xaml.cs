/*
 * Frame window with no logic beyond its markup; closing it calls AIRobotContext.CloseHisWindow.
 */
using TORREBEX.WPF.Core;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// X2025a 相当于一个框架窗口
    /// </summary>
    public partial class StrategyBackTestListWindow : CWindow
    {
        // 构造函数
        public StrategyBackTestListWindow()
        {
            InitializeComponent();
            Closed += (a, e) =>
            {
                AIRobotContext.CloseHisWindow();
            };
        }
    }
}
