/*
 * A UserControl whose layout comes from its XAML; the constructor only loads that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// MulRefApplySloEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class MulRefApplySloEntrustView : UserControl
    {
        public MulRefApplySloEntrustView()
        {
            // Must run before any named element is used.
            InitializeComponent();
        }
    }
}
