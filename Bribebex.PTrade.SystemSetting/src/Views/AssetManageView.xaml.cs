/*
 * WPF user control whose constructor only loads the markup in its XAML file.
 */
using System.Windows.Controls;
using System.Runtime.CompilerServices;
namespace Bribebex.PTrade.SystemSetting.Views
{
	/// <summary>
	/// 资产管理
	/// </summary>
	public partial class AssetManageView : UserControl
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public AssetManageView()
		{
			// Runs the XAML loader for this control.
			this.InitializeComponent();
		}
	}
}
