/*
 * Code-behind for the GridTradePlusWarnPopView window, which derives from CWindow; its layout is
 * declared in XAML and the constructor only loads it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// GridTradePlusWarnPopView.xaml 的交互逻辑
    /// </summary>
    public partial class GridTradePlusWarnPopView : Bribebex.WPF.Controls.CWindow
    {
        /// <summary>
        /// .ctor
        /// </summary>
        public GridTradePlusWarnPopView()
        {
            // Loads the window's XAML content; without it the window would open with nothing in
            // it.
            InitializeComponent();
        }
    }
}
