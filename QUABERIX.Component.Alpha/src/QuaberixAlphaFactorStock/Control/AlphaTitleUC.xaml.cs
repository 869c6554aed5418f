/*
 * Title bar control whose settings button creates a SysSettingUC and shows it through
 * WindowHelper.ShowDialog, titled 参数设置, using the window from this control's own AlphaContext.
 */
using QUABERIX.Component.Alpha.Common.Helper;
using System.Windows.Controls;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Control
{
    /// <summary>
    /// AlphaTitleUC.xaml 的交互逻辑
    /// </summary>
    public partial class AlphaTitleUC : UserControl
    {
        private AlphaContext _alphaContext=null;
        public AlphaTitleUC()
        {
            InitializeComponent();
            _alphaContext = new AlphaContext();
        }

        private void QuaberixSvgButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SysSettingUC settingSysUc = new SysSettingUC();
            // The SysSettingUC constructor has already called LoadData once, so this loads the
            // view model a second time before it is shown.
            settingSysUc.vm.LoadData(settingSysUc);
            WindowHelper.ShowDialog(_alphaContext.Window, settingSysUc, "参数设置", "", System.Windows.Visibility.Collapsed);
        }
    }
}
