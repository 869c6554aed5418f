/*
 * Menu view that hides StrategySet on construction; on deactivation it runs the base handling,
 * then clears pop-ups via AIRobotContext.ClearPopWindow(false).
 */
using System.Windows;
using TORREBEX.WPF.Controls;
using System.Windows.Controls;

namespace Bribebex.PTrade.SmartInvest.Views
{
    public partial class SmartInvestComponentView : TORREBEX.WPF.Controls.HsMenuBase
    {
        public SmartInvestComponentView()
        {
            InitializeComponent();
            StrategySet.Visibility = Visibility.Collapsed;
        }

        protected override void OnMenuDeactived(RoutedEventArgs e)
        {
            base.OnMenuDeactived(e);
            AIRobotContext.ClearPopWindow(false);
        }
    }
}
