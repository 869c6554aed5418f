/*
 * Code-behind for a WPF user control. Its constructor only loads the content defined in the XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interactivity;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// WQuantStockPoolView.xaml 的交互逻辑
    /// </summary>
    public partial class WQuantStockPoolView : UserControl
    {
        public WQuantStockPoolView()
        {
            InitializeComponent();
        }
    }
}
