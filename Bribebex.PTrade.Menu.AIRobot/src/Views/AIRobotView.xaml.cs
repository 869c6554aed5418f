/*
 * Sets up the menu view by hiding buttons according to context settings and terminal config, and
 * binding a new view model that is notified when the view loads.
 */
using TORREBEX.WPF.Controls;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Menu.AIRobot.ViewModels;
using System.Windows.Threading;
using Bribebex.PTrade.SmartInvest;

namespace Bribebex.PTrade.Menu.AIRobot.Views
{
	public partial class AIRobotView : HsMenuBase
	{
		public AIRobotView()
		{
			this.InitializeComponent();
			StrategySet.Visibility = System.Windows.Visibility.Collapsed;
			if (AIRobotContext.IsVisibleStrategyModel == 0 || AIRobotContext.IsVisibleStrategyModel == AIRobotContext.VisibleType.舍弃)
			{
				FunctionButton.Visibility = System.Windows.Visibility.Collapsed;
			}
			else
			{
				// This check runs only when the function button stays visible.
				if (!TradeHelper.GetTerminalConfig(1006))
				{
					HisBackTestButton.Visibility = System.Windows.Visibility.Collapsed;
				}
			}
            var viewModel = new AIRobotViewModels();
			this.DataContext = viewModel;
			// Loaded can fire more than once in WPF, so OnOpened may run repeatedly.
			this.Loaded += (s, e) => viewModel.OnOpened();

        }

        protected override void OnMenuDeactived(System.Windows.RoutedEventArgs e)
		{
			base.OnMenuDeactived(e);
			AIRobotContext.ClearPopWindow(false);
		}
    }
}
