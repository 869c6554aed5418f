/*
 * WPF user control code-behind; constructing it just builds the XAML-declared visual tree.
 */
namespace Bribebex.PTrade.Stock.Views
{
	public partial class NewShareShellView : global::System.Windows.Controls.UserControl
	{
		public NewShareShellView()
		{
			this.InitializeComponent();
		}
	}
}
