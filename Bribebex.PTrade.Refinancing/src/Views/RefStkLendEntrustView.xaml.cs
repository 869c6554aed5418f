/*
 * Code-behind for a XAML-defined UserControl; the constructor only calls InitializeComponent,
 * leaving all layout and bindings to the markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
namespace Bribebex.PTrade.Refinancing.Views
{
	/// <summary>
	/// RefStkLendEntrustView.xaml 的交互逻辑
	/// </summary>
	public partial class RefStkLendEntrustView : UserControl
	{
		public RefStkLendEntrustView()
		{
			this.InitializeComponent();
		}
	}
}
