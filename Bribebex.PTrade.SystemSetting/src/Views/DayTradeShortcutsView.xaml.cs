/*
 * Code-behind for a user control that only loads its XAML markup.
 */
using System.Windows.Controls;
using System.Runtime.CompilerServices;
namespace Bribebex.PTrade.SystemSetting.Views
{
	/// <summary>
	/// 日内回转快捷键配置
	/// </summary>
	public partial class DayTradeShortcutsView : UserControl
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DayTradeShortcutsView()
		{
			// Creates the XAML-declared elements for this control.
			this.InitializeComponent();
		}
	}
}
