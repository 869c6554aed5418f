/*
 * Window code-behind, deriving from CWindow, that only loads its XAML layout.
 */
using Bribebex.WPF.Controls;
using System.Runtime.CompilerServices;
namespace Bribebex.PTrade.SystemSetting.Views
{
	/// <summary>
	/// 新增交易商信息窗口
	/// </summary>
	public partial class AddAgencyInfoView : CWindow
	{

		/// <summary>
		/// 构造函数
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public AddAgencyInfoView()
		{
			// Builds the XAML-declared content of the window.
			this.InitializeComponent();
		}
	
	}
}
