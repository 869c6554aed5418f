/*
 * Code-behind deriving from CWindow instead of UserControl, with layout defined in the paired
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// SpecialGirdAddView.xaml 的交互逻辑
    /// </summary>
    public partial class SpecialGirdAddView : Bribebex.WPF.Controls.CWindow
    {
        public SpecialGirdAddView()
        {
            // Loads the XAML declared for this class.
            InitializeComponent();
        }
    }
}
