/*
 * User control code-behind with no logic beyond loading its XAML.
 */
using System.Windows.Controls;
using System.Runtime.CompilerServices;
namespace Bribebex.PTrade.SystemSetting.Views
{
	/// <summary>
	/// 交易商维护
	/// </summary>
	public partial class AgencyInfoSettingView : UserControl
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public AgencyInfoSettingView()
		{
			// Instantiates the controls declared in the XAML.
			this.InitializeComponent();
		}
	}
}
