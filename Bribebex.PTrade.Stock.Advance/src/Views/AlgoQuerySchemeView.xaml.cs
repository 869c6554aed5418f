/*
 * User control code-behind; layout and behaviour come entirely from its XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// AlgoQuerySchemeView.xaml 的交互逻辑
    /// </summary>
    public partial class AlgoQuerySchemeView : UserControl
    {
        public AlgoQuerySchemeView()
        {
            // Must run first, or the control renders empty.
            InitializeComponent();
        }
    }
}
