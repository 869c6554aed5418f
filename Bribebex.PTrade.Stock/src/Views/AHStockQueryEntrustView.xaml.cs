/*
 * Code-behind for a WPF user control, with its layout defined in XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
	public partial class AHStockQueryEntrustView : UserControl
	{
		public AHStockQueryEntrustView()
		{
            // Loads the XAML markup that builds this control's visual tree.
            InitializeComponent();
		}
	}
}
