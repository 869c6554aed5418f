/*
 * Code-behind for a CWindow-based window; the constructor only loads the XAML markup.
 */
using Bribebex.WPF.Controls;
using System.Runtime.CompilerServices;
namespace Bribebex.PTrade.SystemSetting.Views
{
	/// <summary>
	/// 添加录入员窗口
	/// </summary>
	public partial class AddTraderInfoView : CWindow
	{
        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AddTraderInfoView()
		{
			// Named elements from the XAML exist only after this call.
			this.InitializeComponent();
        }
	}
}
