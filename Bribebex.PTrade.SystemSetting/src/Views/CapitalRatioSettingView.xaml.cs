/*
 * User control code-behind that does nothing except build its XAML-defined content.
 */
using System.Windows.Controls;
using System.Runtime.CompilerServices;
namespace Bribebex.PTrade.SystemSetting.Views
{
	/// <summary>
	/// CapitalRatioSettingView.xaml 的交互逻辑
	/// </summary>
	public partial class CapitalRatioSettingView : UserControl
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CapitalRatioSettingView()
		{
			// Fields for named XAML elements are set by this call.
			this.InitializeComponent();
		}
	}
}
