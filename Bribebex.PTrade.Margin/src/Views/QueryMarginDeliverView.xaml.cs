/*
 * Provides a WPF user control that MEF exports as a UserControl under a string contract name, and
 * gives each instance its own new view model as data context.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.ComponentModel.Composition;
using Bribebex.Core;
using Bribebex.TradeApi;
using QUABERIX.Common.Models;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using QUABERIX.Adapter.Quote;
using DevExpress.Xpf.Grid;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Margin.ViewModels;


namespace Bribebex.PTrade.Margin.Views
{
	/// <summary>
	/// QueryMarginDeliverView.xaml 的交互逻辑
	/// </summary>
	[Export("PTrade.Stock.QueryMarginDeliverView", typeof(UserControl))]
	public partial class QueryMarginDeliverView : UserControl
	{
		public QueryMarginDeliverView()
		{
			// Set before InitializeComponent so the XAML bindings already find the view model when
			// they are created.
			this.DataContext = new QueryMarginDeliverViewModel();
			InitializeComponent();
		}
	}
}
