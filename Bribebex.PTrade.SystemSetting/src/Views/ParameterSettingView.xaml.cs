/*
 * Code-behind for a WPF user control; the constructor only loads its XAML.
 */
using System.Windows.Controls;
using System.Runtime.CompilerServices;
namespace Bribebex.PTrade.SystemSetting.Views
{
	/// <summary>
	/// ParameterSettingView.xaml 的交互逻辑
	/// </summary>
	public partial class ParameterSettingView : UserControl
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ParameterSettingView()
		{
			// Builds the XAML content and connects named fields.
			this.InitializeComponent();
		}
	}
}
