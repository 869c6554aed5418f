/*
 * Code-behind for a CWindow subclass; the constructor only loads its XAML.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// ExtfinCbsSetView.xaml 的交互逻辑
    /// </summary>
    public partial class ExtfinCbsSetView : CWindow
    {
        public ExtfinCbsSetView()
        {
            // Builds the markup's elements and assigns their named fields.
            InitializeComponent();
        }        
    }
}
