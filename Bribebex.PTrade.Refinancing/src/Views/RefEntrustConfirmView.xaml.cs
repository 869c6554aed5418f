/*
 * Code-behind for a window derived from CWindow; its constructor only loads the XAML through
 * InitializeComponent, which holds all layout and bindings.
 */
using System.Windows;
using System.Windows.Controls;
using TORREBEX.WPF.Controls;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
namespace Bribebex.PTrade.Refinancing.Views
{
	/// <summary>
	/// RefEntrustConfirmView.xaml 的交互逻辑
	/// </summary>
	public partial class RefEntrustConfirmView : CWindow
	{
		public RefEntrustConfirmView()
		{
			this.InitializeComponent();
		}
	}
}
