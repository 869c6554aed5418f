/*
 * Code-behind for FastTradePanelView, a CWindow subclass whose only code loads its XAML.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// FastTradePanelView.xaml 的交互逻辑
    /// </summary>
    public partial class FastTradePanelView : CWindow
    {
        public FastTradePanelView()
        {
            // Named elements in the markup are null until this call returns.
            InitializeComponent();
        }
    }
}
