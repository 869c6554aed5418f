/*
 * Code-behind for a WPF user control; its only logic builds the XAML-declared content when
 * constructed.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.ViewModels;

namespace Bribebex.PTrade.Stock.Views
{
	/// <summary>
	/// RSIStockPositionView.xaml 的交互逻辑
	/// </summary>
	public partial class RSIStockPositionView : UserControl
	{
		public RSIStockPositionView()
		{
			// Creates the elements declared in the paired XAML; named elements stay null until
			// this runs.
			InitializeComponent();
		}
	}
}
