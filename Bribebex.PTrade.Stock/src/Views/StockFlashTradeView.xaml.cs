/*
 * Code-behind for the flash trade window, which derives from CWindow; its constructor only loads
 * its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Views
{
	/// <summary>
	/// StockFlashTradeView.xaml 的交互逻辑
	/// </summary>
	public partial class StockFlashTradeView : CWindow
	{
		public StockFlashTradeView()
		{
			this.InitializeComponent();
		}
	}
}
