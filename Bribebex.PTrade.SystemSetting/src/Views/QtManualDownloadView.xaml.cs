/*
 * UserControl code-behind with no logic beyond loading its paired XAML markup.
 */
namespace Bribebex.PTrade.SystemSetting.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// QtManualDownloadView.xaml 的交互逻辑
    /// </summary>
    public partial class QtManualDownloadView : UserControl
    {
        public QtManualDownloadView()
        {
            // Named XAML elements exist only after this call.
            InitializeComponent();
        }
    }
}
