/*
 * Code-behind for a WPF user control with no logic beyond loading its XAML in the constructor.
 */
using System.Windows.Controls;
namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// AlgoT0QuerySchemeView.xaml 的交互逻辑
    /// </summary>
    public partial class AlgoT0QuerySchemeView : UserControl
    {
        public AlgoT0QuerySchemeView()
        {
            InitializeComponent();
        }

    }
}
