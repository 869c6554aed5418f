/*
 * Code-behind for a XAML-defined UserControl whose constructor only calls InitializeComponent; all
 * content and bindings come from the markup.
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
	/// RefApplySloView.xaml 的交互逻辑
	/// </summary>
	public partial class RefApplySloView : UserControl
	{
		public RefApplySloView()
		{
			this.InitializeComponent();
		}
	}
}
