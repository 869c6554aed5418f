/*
 * WPF control code-behind with no logic beyond construction.
 */
namespace Bribebex.PTrade.Option.Views
{
	using System.Windows.Controls;
	
	
	public partial class QueryOptionCombEntrustFlowView : UserControl {
		
		public QueryOptionCombEntrustFlowView() {
			// Builds the visual tree declared in the XAML.
			InitializeComponent();
		}
	}
}
