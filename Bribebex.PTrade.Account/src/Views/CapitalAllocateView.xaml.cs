/*
 * Code-behind for a CWindow-derived window whose one step is loading the content declared in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Account.Views
{
	/// <summary>
	/// CapitalAllocateView.xaml 的交互逻辑
	/// </summary>
	public partial class CapitalAllocateView : Bribebex.WPF.Controls.CWindow
    {
		public CapitalAllocateView()
		{
			this.InitializeComponent();
		}
	}
}
