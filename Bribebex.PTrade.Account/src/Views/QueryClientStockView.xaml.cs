/*
 * WPF user control code-behind; its constructor only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Account.Views
{
	/// <summary>
	/// 持仓查询
	/// </summary>
	public partial class QueryClientStockView : UserControl {
		public QueryClientStockView()
		{
			InitializeComponent();
		}
	}
}
