/*
 * Code-behind for a CWindow subclass whose constructor only calls InitializeComponent to load the
 * paired XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// ShowQRCoderView.xaml 的交互逻辑
    /// </summary>
    public partial class ShowQRCoderView : CWindow
    {
        public ShowQRCoderView()
        {
            InitializeComponent();
        }
    }
}
