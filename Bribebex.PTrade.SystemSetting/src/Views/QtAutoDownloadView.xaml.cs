/*
 * User control code-behind that contains nothing but the call loading its XAML.
 */
using System.Windows.Controls;
using System.Runtime.CompilerServices;
namespace Bribebex.PTrade.SystemSetting.Views
{
	/// <summary>
	/// QtAutoDownloadView.xaml 的交互逻辑
	/// </summary>
	public partial class QtAutoDownloadView : UserControl
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public QtAutoDownloadView()
		{
			// Creates the elements declared in the markup.
			this.InitializeComponent();
		}
	}
}
