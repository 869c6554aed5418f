/*
 * Code-behind whose only work is loading its XAML layout.
 */
namespace Bribebex.PTrade.Option.Views
{
	using System.Windows.Controls;
	
	
	public partial class QueryOptionCombEntrustView : UserControl {
		
		public QueryOptionCombEntrustView() {
			// Named XAML elements exist only after this call returns.
			InitializeComponent();
		}
	}
}
