/*
 * WPF user control code-behind; its constructor only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Account.Views
{
	/// <summary>
	/// 资金查询
	/// </summary>
	public partial class QueryClientCapitalView : UserControl {
		public QueryClientCapitalView()
		{
			InitializeComponent();
		}
	}
}
