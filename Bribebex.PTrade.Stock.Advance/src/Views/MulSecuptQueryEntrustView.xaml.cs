/*
 * WPF user control code-behind that adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// MulSecuptQueryEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class MulSecuptQueryEntrustView : UserControl
    {
        public MulSecuptQueryEntrustView()
        {
            // The generated method parses the paired XAML into this control.
            InitializeComponent();
        }
    }
}
