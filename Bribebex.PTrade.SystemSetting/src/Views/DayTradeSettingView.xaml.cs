/*
 * User control whose code-behind only loads its XAML layout.
 */
using System.Windows.Controls;
using System.Runtime.CompilerServices;
namespace Bribebex.PTrade.SystemSetting.Views
{
	/// <summary>
	/// 日内回转配置
	/// </summary>
	public partial class DayTradeSettingView : UserControl
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DayTradeSettingView()
		{
			// Builds the controls defined in the markup.
			this.InitializeComponent();
		}
	}
}
