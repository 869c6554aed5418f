/*
 * Code-behind for a CWindow-based window. Its content comes from XAML, which the constructor
 * loads, and it adds nothing else.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// SwerveAlterView.xaml 的交互逻辑
    /// </summary>
    public partial class SwerveAlterView : Bribebex.WPF.Controls.CWindow
    {
        public SwerveAlterView()
        {
            InitializeComponent();
        }
    }
}
