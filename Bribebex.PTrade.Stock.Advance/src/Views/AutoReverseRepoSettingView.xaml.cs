/*
 * Code-behind for a WPF user control built from its paired XAML during construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// AutoReverseRepoSettingView.xaml 的交互逻辑
    /// </summary> 
    public partial class AutoReverseRepoSettingView : System.Windows.Controls.UserControl
    {
        public AutoReverseRepoSettingView()
        {
            // Named XAML elements become usable only after this call assigns them to their fields.
            InitializeComponent();
        }

        private void cmbReverseRepoType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
