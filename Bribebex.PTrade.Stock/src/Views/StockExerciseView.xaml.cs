/*
 * Code-behind for the stock exercise view control; its constructor only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Views
{
	/// <summary>
	/// StockExerciseView.xaml 的交互逻辑
	/// </summary>
	public partial class StockExerciseView : UserControl
	{
		public StockExerciseView()
		{
			this.InitializeComponent();
		}
	}
}
