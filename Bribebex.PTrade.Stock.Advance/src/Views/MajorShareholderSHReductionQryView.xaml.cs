/*
 * Code-behind for a UserControl that contributes nothing but the XAML load in its constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// MajorShareholderSHReductionQryView.xaml 的交互逻辑
    /// </summary>
    public partial class MajorShareholderSHReductionQryView : UserControl
    {
        public MajorShareholderSHReductionQryView()
        {
            // Creates the child elements declared in XAML.
            this.InitializeComponent();
        }

    }
}
