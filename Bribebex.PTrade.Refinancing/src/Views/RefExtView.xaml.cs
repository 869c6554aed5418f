/*
 * Code-behind for a CWindow-based window; the constructor does nothing but load the XAML, so its
 * behaviour is defined entirely in markup.
 */
using System.Windows;
using System.Windows.Controls;
using TORREBEX.WPF.Controls;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
namespace Bribebex.PTrade.Refinancing.Views
{
	/// <summary>
	/// RefExtView.xaml 的交互逻辑
	/// </summary>
	public partial class RefExtView : CWindow
	{
		public RefExtView()
		{
			this.InitializeComponent();
		}
	}
}
