/*
 * Code-behind for a CWindow-derived window; the only code is InitializeComponent in the
 * constructor, which loads the layout and bindings from XAML.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using TORREBEX.WPF.Controls;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
namespace Bribebex.PTrade.Refinancing.Views
{
	/// <summary>
	/// RefReportView.xaml 的交互逻辑
	/// </summary>
	public partial class RefReportView : CWindow
	{
		public RefReportView()
		{
			this.InitializeComponent();
		}
	}
}
