/*
 * Code-behind for a WPF user control defined entirely by its XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// AlgoSchemeView.xaml 的交互逻辑
    /// </summary>
    public partial class AlgoSchemeView : UserControl
    {
        public AlgoSchemeView()
        {
            // Creates the controls that the XAML declares.
            InitializeComponent();
        }
    }
}
