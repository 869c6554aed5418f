/*
 * Code-behind for a XAML-defined UserControl; the constructor only loads its markup, so layout and
 * bindings live in the XAML.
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
	/// RefApplySloEntrustView.xaml 的交互逻辑
	/// </summary>
	public partial class RefApplySloEntrustView : UserControl
	{
		public RefApplySloEntrustView()
		{
			this.InitializeComponent();
		}
	}
}
