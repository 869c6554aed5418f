/*
 * Code-behind for the stock exercise panel control; its constructor only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Views
{
	/// <summary>
	/// StockExercisePanelView.xaml 的交互逻辑
	/// </summary>
	public partial class StockExercisePanelView : UserControl
	{
		public StockExercisePanelView()
		{
			this.InitializeComponent();
		}
	}
}
