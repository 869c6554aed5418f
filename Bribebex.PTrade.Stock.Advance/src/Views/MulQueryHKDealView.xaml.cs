/*
 * Code-behind for a user control that adds no behaviour beyond loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// MulQueryHKDealView.xaml 的交互逻辑
    /// </summary>
    public partial class MulQueryHKDealView : UserControl
    {
        public MulQueryHKDealView()
        {
            // Without this call the markup is never loaded and the control shows nothing.
            InitializeComponent();
        }
    }
}
