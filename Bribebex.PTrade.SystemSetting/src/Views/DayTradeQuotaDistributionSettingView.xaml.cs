/*
 * Code-behind for a WPF user control whose constructor only loads its XAML.
 */
using System.Windows.Controls;
using System.Runtime.CompilerServices;
namespace Bribebex.PTrade.SystemSetting.Views
{
	/// <summary>
	/// DayTradeQuotaDistributionSettingView.xaml 的交互逻辑
	/// </summary>
	public partial class DayTradeQuotaDistributionSettingView : UserControl
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DayTradeQuotaDistributionSettingView()
		{
			// Creates the XAML elements and wires named fields to them.
			this.InitializeComponent();
		}

	}
}
