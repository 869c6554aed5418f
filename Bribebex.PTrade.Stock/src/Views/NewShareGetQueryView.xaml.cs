/*
 * WPF user control code-behind whose constructor only loads the layout defined in XAML.
 */
namespace Bribebex.PTrade.Stock.Views
{
	public partial class NewShareGetQueryView : global::System.Windows.Controls.UserControl
	{
		public NewShareGetQueryView()
		{
			this.InitializeComponent();
		}
	}
}
