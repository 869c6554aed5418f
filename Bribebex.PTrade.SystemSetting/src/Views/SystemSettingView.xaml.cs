/*
 * Code-behind for a CWindow whose constructor does nothing but load the paired XAML, so what the
 * window shows is declared there.
 */
using System.Windows;

namespace Bribebex.PTrade.SystemSetting.Views
{
    /// <summary>
    /// SystemSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class SystemSettingView : Bribebex.WPF.Controls.CWindow
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public SystemSettingView()
        {
            // Must stay first so elements declared in XAML exist before use.
            InitializeComponent();
        }

        #endregion
    }
}
