/*
 * Code-behind for a XAML UserControl whose constructor only loads its markup; its content and
 * bindings are declared in XAML.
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
	/// RefStkLendView.xaml 的交互逻辑
	/// </summary>
	public partial class RefStkLendView : UserControl
	{
		public RefStkLendView()
		{
			this.InitializeComponent();
		}
	}
}
