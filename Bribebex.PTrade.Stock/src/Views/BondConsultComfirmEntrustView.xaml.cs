/*
 * WPF user control code-behind that adds nothing beyond loading its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// BondConsultComfirmEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class BondConsultComfirmEntrustView : UserControl
    {
        public BondConsultComfirmEntrustView()
        {
            // Builds the XAML-declared elements; without it the control stays empty.
            InitializeComponent();
        }
    }
}
