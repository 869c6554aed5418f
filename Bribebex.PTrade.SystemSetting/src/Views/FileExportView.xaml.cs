/*
 * User control code-behind whose constructor just builds its XAML content.
 */
using System.Windows.Controls;
using System.Runtime.CompilerServices;
namespace Bribebex.PTrade.SystemSetting.Views
{
	/// <summary>
	/// 文件导出配置
	/// </summary>
	public partial class FileExportView : UserControl
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FileExportView()
		{
			// Loads and instantiates the XAML markup.
			this.InitializeComponent();
		}
	}
}
