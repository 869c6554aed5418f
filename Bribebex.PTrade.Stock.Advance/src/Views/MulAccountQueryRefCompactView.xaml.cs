/*
 * Code-behind for the MulAccountQueryRefCompactView user control, whose content, grid included, is
 * declared in XAML and loaded when constructed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DevExpress.Xpf.Grid;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// MulAccountQueryRefCompactView.xaml 的交互逻辑
    /// </summary>
    public partial class MulAccountQueryRefCompactView : UserControl
    {
        /// <summary>
        /// A public parameterless constructor lets XAML create this control.
        /// </summary>
        public MulAccountQueryRefCompactView()
        {
            // Loads the XAML content before any named element is used.
            InitializeComponent();
        }
    }
}
