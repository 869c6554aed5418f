/*
 * Code-behind for a user control; all content comes from its XAML.
 */
using System.Windows.Controls;
using System.Runtime.CompilerServices;
namespace Bribebex.PTrade.SystemSetting.Views
{
	/// <summary>
	/// 篮子导入快捷键配置
	/// </summary>
	public partial class BasketImportShortcutsView : UserControl
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BasketImportShortcutsView()
		{
			// Loads the XAML content before the control is shown.
			this.InitializeComponent();
		}
	}
}
