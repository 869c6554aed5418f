/*
 * Code-behind for a UserControl; its constructor only loads the paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// MajorShareholderSZReductionQryView.xaml 的交互逻辑
    /// </summary>
    public partial class MajorShareholderSZReductionQryView : UserControl
    {
        public MajorShareholderSZReductionQryView()
        {
            // Instantiates the elements declared in XAML.
            this.InitializeComponent();
        }
    }
}
